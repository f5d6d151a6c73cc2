using System.Drawing;
using System.Runtime.InteropServices;
using Recar2.Algorithms;
using Mallenom;
using Mallenom.Verify;
using Mallenom.Imaging;
using Recar2.UI;
using Recar2.Controls;
using System.Windows.Forms;
using Bmp = System.Drawing.Bitmap;
using Recar2.Protection;
using Mallenom.Diagnostics.Logs;

namespace Recar2
{
    /// <summary>
    /// Дополнительные методы для ядра системы.
    /// </summary>
    [ComVisible(false)]
    public static class ImageCoreExtensions
    {
        /// <summary>
        /// Отображает форму настройки зоны захвата и размера номера для заданного видеоканала.
        /// </summary>
        /// <param name="owner">
        /// любой класс, реализующий интерфейс <see cref="IWin32Window"/>,
        /// который представляет окно верхнего уровня, имеющее отношение к диалоговому окну.
        /// </param>
        /// <param name="channel">Канал, для которого настраивается алгоритм.</param>
        /// <param name="matrix">Изображение, на основе которого выполняется настройка.</param>
        /// <returns>Одно из значений перечисления <see cref="DialogResult"/>.</returns>
        public static DialogResult ShowCaptureAreaAndPlateSizeSetupForm(this VideoChannel channel, IImageMatrix matrix, IWin32Window owner)
        {
            // Only the channel is checked: the matrix is handed to the source factory as it is.
            Argument.IsNotNull(channel, "channel");

            // Starts from the channel's default context and replaces its image sources, so the
            // form shows only the given matrix.
            var context = channel.CreateDefaultCaptureAreaAndPlateSizeSetupContext();
            context.ImageSourceFactories = new IImageSourceFactory[] { new ImageMatrixAsImageSourceFactory(matrix) };

            return channel.SetupCaptureAreaAndPlateSize(context, owner);
        }
    }

}
