/*
 * Feeds frames pushed in from outside into the video pipeline. VideoSourceProvider creates
 * DispatchVideoSource instances, and callers push raw frames into one through DispatchData. The
 * source tracks its own state: Open moves Closed to Stopped, and Start moves Stopped to Run. Stop
 * moves Run back to Stopped, and Close sets Closed from any state.
 */
using System;
using System.Collections.Generic;
using Mallenom.Video;

namespace Recar2.Com {
  internal sealed class DispatchVideoSource : VideoSource {
    
    private VideoSourceState _state;

    #region Overrides

    public override void Open() {
      if (_state != VideoSourceState.Closed)
        throw new InvalidOperationException("Видеоисточник уже открыт.");
      _state = VideoSourceState.Stopped;
      base.Open();
    }

    public override void Close() {
      _state = VideoSourceState.Closed;
      base.Close();
    }

    public override void Start() {
      if (_state != VideoSourceState.Stopped)
        throw new InvalidOperationException("Видеоисточник не открыт.");
      base.Start();
      // State becomes Run only after base.Start returns, so a start that throws leaves the source
      // Stopped.
      _state = VideoSourceState.Run;
    }

    public override void Stop() {
      // Stopping a source that is not running silently does nothing, whereas Open and Start throw
      // on a wrong state.
      if (_state != VideoSourceState.Run)
        return;
      _state = VideoSourceState.Stopped;
      base.Stop();
    }

    public override VideoSourceState State {
      get { return _state; }
    }

    private static readonly Type[] _supportedMatrixTypes = new Type[] { typeof(Mallenom.Imaging.Matrix), typeof(Mallenom.Imaging.ColorMatrix) };

    public override IEnumerable<Type> SupportedMatrixTypes {
      get { return _supportedMatrixTypes; }
    }

    #endregion

    /// <summary>
    /// Format 1 maps to RGB24, and 0 or any other value maps to Y8, so format 7 is read as 8-bit
    /// grey. The timestamp is taken before waiting for the lock.
    /// </summary>
    public void DispatchData(int format, IntPtr data, int stride, int width, int height) {
      DateTime dateTime = DateTime.Now;
      lock (SyncMatrices) {
        Mallenom.Imaging.ImageDataFormat dataFormat;
        switch (format) {
          case 0: dataFormat = Mallenom.Imaging.ImageDataFormat.Y8; break;
          case 1: dataFormat = Mallenom.Imaging.ImageDataFormat.RGB24; break;
          default: dataFormat = Mallenom.Imaging.ImageDataFormat.Y8; break;
        }
        DistributeData(dataFormat, data, stride, width, height);
        RaiseMatrixUpdated(new MatrixUpdatedEventArgs(dateTime));
      }
    }

  }

  internal sealed class VideoSourceProvider : IVideoSourceProvider {

    #region IVideoSourceProvider Members

    public Mallenom.Setup.ISetupControl CreateSetupControl(IVideoSource source) {
      throw new NotImplementedException();
    }

    public IVideoSource CreateVideoSource() {
      return new DispatchVideoSource();
    }

    public string Description {
      get { return "Видеоисточник импорта из COM"; }
    }

    public string Name {
      get { return "COM-объект"; }
    }

    public Type SourceType {
      get { return typeof(DispatchVideoSource); }
    }

    #endregion
  }
}
