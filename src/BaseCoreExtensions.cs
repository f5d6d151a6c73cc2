using System.Collections.Generic;
using System.Windows.Forms;
using Mallenom.Setup;
using Mallenom.Verify;
using Recar2.Controls;

namespace Recar2
{
    /// <summary>
    /// Методы расширения для <see cref="BaseCore"/>.
    /// </summary>
    public static class BaseCoreExtensions
    {
        /// <summary>
        /// Отображает форму настроек ядра, позволяющую отредактировать набор эталонов и шаблонов номеров.
        /// Форма открывается в модальном режиме.
        /// </summary>
        /// <param name="core">Ядро системы.</param>
        /// <param name="owner">
        /// Любой класс, реализующий интерфейс <see cref="IWin32Window"/>,
        /// который представляет окно верхнего уровня, имеющее отношение к диалоговому окну.
        /// </param>
        /// <returns>Одно из значений перечисления <see cref="DialogResult"/>.</returns>
        public static DialogResult ShowSetupForm(this BaseCore core, IWin32Window owner = null)
        {
            // The setup form edits the kernel's model settings in place. The dialog result only
            // tells the caller how the form was closed.
            Argument.IsNotNull(core, "core");

            var controls = new List<ISetupControl> { 
                new SetupModelsAndStencils(core._kernel.ModelsSettings),
            };

            // Modal: the call blocks until the form closes, and the form is disposed right after.
            using (var form = new SetupForm(controls))
                return form.ShowDialog(owner);
        }
    }
}
