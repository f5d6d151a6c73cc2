namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Mallenom;
    using Recar2.DVR.VideoCompression;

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
