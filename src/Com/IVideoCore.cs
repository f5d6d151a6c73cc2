namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Mallenom;
    using Recar2.DVR.VideoCompression;

    #region Delegates

    /// <summary>
    /// Event delegate for COM clients; the IRecarSolution it passes stays usable after the call.
    /// </summary>
    [ComVisible(true)]
    public delegate void NumberRecognizedHandler(IRecarSolution solution);

    #endregion

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("10EA29A5-2650-467D-9A80-4DC8CC50B2F0")]
    public interface IManualVideoRecordInfo
    {
        /// <summary>
        /// Read-only view of a recording that was started with StartVideoRecord.
        /// </summary>
        int ChannelId { get; }

        string FileName { get; }

        int CurrentLength { get; }

        void StopRecord();

        bool Stopped { get; }
    }
}
