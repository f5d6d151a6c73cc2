namespace Recar2.Com
{
    using System;
    using System.Runtime.InteropServices;
    using Mallenom;
    using Verify = Mallenom.Verify;
    using Mallenom.Setup;
    using Mallenom.Video;

    /// <summary>
    /// Thin COM wrapper; each GetVideoChannel call returns a new one around the same core channel.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVideoChannel))]
    [Guid("67664CF1-A522-45b7-B8D1-C31817BBAD0C")]
    internal sealed class VideoChannel : IVideoChannel
    {
        private readonly VideoCore _core;

        /// <summary>
        /// The identifier starts with a non-Latin letter "с"; keep the spelling when you edit it.
        /// </summary>
        private readonly Recar2.VideoChannel _сhannel;

        internal VideoChannel(VideoCore core, Recar2.VideoChannel сhannel)
        {
            Verify.Argument.IsNotNull(core, "core");
            Verify.Argument.IsNotNull(сhannel, "channel");
            this._core = core;
            this._сhannel = сhannel;
        }

        public string Name
        {
            get
            {
                return this._сhannel.ChannelName;
            }
        }

        public int Id
        {
            get
            {
                return this._сhannel.Id;
            }
        }

        public bool IsWorking
        {
            get
            {
                return this._сhannel.IsWorking;
            }
        }

        public bool IsProcess
        {
            get
            {
                return this._сhannel.IsProcess;
            }

            set
            {
                this._сhannel.IsProcess = value;
            }
        }

        public void Start()
        {
            this._сhannel.Start();
        }

        public void Stop()
        {
            this._сhannel.Stop();
        }

        public void SaveCurrentImage(string filename)
        {
            // Unlike MakeImageSnapshot, this uses the matrix's own Save, so errors reach the
            // caller.
            this._сhannel.GetCurrentMatrixSnapshot().Save(filename);
        }

        public void SetMotionState(bool state)
        {
            this._сhannel.SetMotionState(state);
        }

        public void SetVideoSource()
        {
            this._сhannel.SetVideoSource(this._core.VideoManager.GetVideoSourceProvider<VideoSourceProvider>());
        }

        public void DispatchVideoFrame(int format, long data, int stride, int width, int height)
        {
            (this._сhannel.VideoSource as DispatchVideoSource)?.DispatchData(format, (IntPtr)data, stride, width, height);
        }

        public void SetupAlgs()
        {
            this._core.ShowAlgsSetupForm(null, this._сhannel);
        }

        public void SetupVideoSource()
        {
            // Any failure, including a missing provider, is swallowed and no form is shown.
            try
            {
                ISetupControl control = this._сhannel.VideoSourceInfo.Provider.CreateSetupControl(this._сhannel.VideoSource);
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
            this._core.SetupTransformation(this._сhannel, null);
        }
    }
}
