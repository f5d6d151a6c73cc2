/*
 * Wraps a DVR manual video record for COM callers. Channel, file name and stopped state are read
 * directly from the wrapped record, and stop requests go back through the VideoCore passed in
 * alongside it.
 */
using System;
using System.Runtime.InteropServices;
using Recar2.DVR.VideoCompression;

namespace Recar2.Com {
  [Guid("905522A0-2EAC-4020-88FD-9315AAABE7ED")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IManualVideoRecordInfo))]
  [ComVisible(false)]
  internal class ManualVideoRecordInfo : IManualVideoRecordInfo {
    private readonly Recar2.DVR.VideoCompression.ManualVideoRecordInfo _record;
    private readonly VideoCore _core;

    internal ManualVideoRecordInfo(VideoCore core, Recar2.DVR.VideoCompression.ManualVideoRecordInfo record) {
      _core = core;
      _record = record;
    }

    public int ChannelId {
      get { return _record.ChannelId; }
    }

    /// <summary>
    /// Any exception thrown while the core stops the record is swallowed here, so the COM caller
    /// never receives an error from this call.
    /// </summary>
    public void StopRecord() {
      try {
        _core.StopVideoRecord(_record);
      }
      catch {
      }
    }

    public string FileName {
      get { return _record.FileName; }
    }

    public int CurrentLength {
      get { throw new NotImplementedException(); }
    }

    public bool Stopped {
      get { return _record.Stopped; }
    }
  }
}
