// Stand-in for the framework's video sources (Mallenom.Video): the base of a video source that
// hands out frames, source providers and their manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Mallenom.Imaging;

namespace Mallenom.Video
{
    public enum VideoSourceState
    {
        Closed,
        Stopped,
        Run,
    }

    public sealed class MatrixUpdatedEventArgs : EventArgs
    {
        public MatrixUpdatedEventArgs(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; }
    }

    public interface IVideoSource
    {
        VideoSourceState State { get; }
    }

    public interface IVideoSourceProvider
    {
        string Name { get; }
        string Description { get; }
        Type SourceType { get; }
        IVideoSource CreateVideoSource();
        Mallenom.Setup.ISetupControl CreateSetupControl(IVideoSource source);
    }

    /// <summary>
    /// Holds the last frame handed to it and tells of each new one.
    /// </summary>
    public abstract class VideoSource : IVideoSource
    {
        public event EventHandler<MatrixUpdatedEventArgs> MatrixUpdated;

        /// <summary>
        /// Locks the frame while it is replaced or read.
        /// </summary>
        protected readonly object SyncMatrices = new object();

        public abstract VideoSourceState State { get; }

        public abstract IEnumerable<Type> SupportedMatrixTypes { get; }

        public IImageMatrix CurrentMatrix { get; private set; }

        public virtual void Open() { }
        public virtual void Close() { }
        public virtual void Start() { }
        public virtual void Stop() { }

        /// <summary>
        /// Copies the frame at the address into a matrix of the format, which becomes the current frame.
        /// </summary>
        protected void DistributeData(ImageDataFormat format, IntPtr data, int stride, int width, int height)
        {
            lock (SyncMatrices)
                CurrentMatrix = format == ImageDataFormat.RGB24
                    ? (IImageMatrix)new ColorMatrix(data, stride, width, height)
                    : new Matrix(data, stride, width, height);
        }

        protected void RaiseMatrixUpdated(MatrixUpdatedEventArgs args)
        {
            MatrixUpdated?.Invoke(this, args);
        }
    }

    public sealed class VideoSourceInfo
    {
        public VideoSourceInfo(IVideoSourceProvider provider, object settings)
        {
            Provider = provider;
            Settings = settings;
        }

        public IVideoSourceProvider Provider { get; }

        public object Settings { get; }
    }

    public sealed class VideoSourceManager
    {
        private readonly List<VideoSourceInfo> _sources = new List<VideoSourceInfo>();

        public IEnumerable<VideoSourceInfo> VideoSources
        {
            get { return _sources; }
        }

        public void RegisterVideoSourceProvider(IVideoSourceProvider provider, object settings = null)
        {
            _sources.Add(new VideoSourceInfo(provider, settings));
        }

        public T GetVideoSourceProvider<T>() where T : IVideoSourceProvider
        {
            return _sources.Select(s => s.Provider).OfType<T>().FirstOrDefault();
        }
    }
}
