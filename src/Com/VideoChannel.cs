/*
 * Exposes one internal channel to COM by forwarding each member to the wrapped channel. The owning
 * core is used where setup forms or the video manager are needed. Both references are checked for
 * null at construction and never change. The core wrapper creates a new instance on every
 * GetVideoChannel call, so several wrappers may point at one channel.
 */
namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;
    using Mallenom;
    using Verify = Mallenom.Verify;
    using Mallenom.Setup;
    using Mallenom.Video;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVideoChannel))]
    [Guid("67664CF1-A522-45b7-B8D1-C31817BBAD0C")]
    internal sealed class VideoChannel : IVideoChannel
    {
        private readonly VideoCore _core;

        /// <summary>
        /// Fully qualified because this class shares the VideoChannel name with the wrapped type.
        /// </summary>
        private readonly Recar2.VideoChannel _channel;

        internal VideoChannel(VideoCore core, Recar2.VideoChannel channel)
        {
            Verify.Argument.IsNotNull(core, "core");
            Verify.Argument.IsNotNull(channel, "channel");
            this._core = core;
            this._channel = channel;
        }

        public string Name
        {
            get
            {
                return this._channel.ChannelName;
            }
        }

        public int Id
        {
            get
            {
                return this._channel.Id;
            }
        }

        public bool IsWorking
        {
            get
            {
                return this._channel.IsWorking;
            }
        }

        public bool IsProcess
        {
            get
            {
                return this._channel.IsProcess;
            }

            set
            {
                this._channel.IsProcess = value;
            }
        }

        public void Start()
        {
            this._channel.Start();
        }

        public void Stop()
        {
            this._channel.Stop();
        }

        public void SaveCurrentImage(string filename)
        {
            // Calls the snapshot's own Save instead of SaveMatrix. The extension-based compressor
            // choice and the error logging of SaveMatrix therefore do not apply here.
            this._channel.GetCurrentMatrixSnapshot().Save(filename);
        }

        public void SetMotionState(bool state)
        {
            this._channel.SetMotionState(state);
        }

        public void SetVideoSource()
        {
            // Binds the channel to the video manager's provider of type VideoSourceProvider, which
            // the core wrapper registers in Initialize.
            this._channel.SetVideoSource(this._core.VideoManager.GetVideoSourceProvider<VideoSourceProvider>());
        }

        /// <summary>
        /// Frames are dropped silently when the channel's source is not a DispatchVideoSource. The
        /// core wrapper's DispatchVideoFrame throws in that case instead.
        /// </summary>
        public void DispatchVideoFrame(int format, long data, int stride, int width, int height)
        {
            (this._channel.VideoSource as DispatchVideoSource)?.DispatchData(format, (IntPtr)data, stride, width, height);
        }

        public void SetupAlgs()
        {
            this._core.ShowAlgsSetupForm(null, this._channel);
        }

        public void SetupVideoSource()
        {
            // Every failure while creating or showing the setup dialog is swallowed. A provider
            // that returns no control opens nothing.
            try
            {
                ISetupControl control = this._channel.VideoSourceInfo.Provider.CreateSetupControl(this._channel.VideoSource);
                if (control == null)
                {
                    return;
                }

                using (SingleControlSetupForm form = new SingleControlSetupForm(control))
                {
                    form.ShowDialog();
                }
            }
            catch
            {
            }
        }

        public void SetupTransformation()
        {
            this._core.SetupTransformation(this._channel, null);
        }
    }
}
