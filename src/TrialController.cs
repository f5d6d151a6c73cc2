using System.IO;
using Recar2.Protection;

namespace Recar2
{
    /// <summary>
    /// Реализует класс протекции для демонстрационной версии (без номера)
    /// </summary>
    sealed partial class TrialController : ITrialController
    {
        #region ITrialController Members

        /// <summary>
        /// Getter-only with no initializer, so every member of this part stays null or 0.
        /// </summary>
        public Stream License { get; }

        public Stream Grdvd { get; }

        public byte ProductNumber { get; }

        public byte ProductVersion { get; }

        #endregion
    }
}
