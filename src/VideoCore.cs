/*
 * Wraps the kernel for live video. It starts and stops the kernel, exposes its video manager,
 * setup controls and video forms, and re-raises kernel recognition results as its own
 * NumberRecognized event. Motion handlers are not re-raised but attached to the kernel's event
 * directly. Initialize can first load video source providers from assemblies in the directory
 * given by DirectoryNameGenerator, then hands over to base.Initialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Recar2.Com;
using Mallenom.Setup;
using Recar2.UI;
using Mallenom.Video;
using Mallenom.Imaging;
using Mallenom.Diagnostics;
using Mallenom.Algorithms;
using Recar2.Algorithms;

namespace Recar2
{
	[ComVisible(false)]
	public sealed class VideoCore : BaseCore
	{
        private static readonly Mallenom.Diagnostics.Logs.ILog Log = Mallenom.Diagnostics.Logs.LogManager.GetCurrentClassLog();

		public event EventHandler<MotionDetectedEventArgs> MotionDetected
		{
			// Handlers are added to and removed from the kernel's event directly; this class keeps
			// no list of its own.
			add { _kernel.MotionDetected += value; }
			remove { _kernel.MotionDetected -= value; }
		}

		public event EventHandler<NumberRecognizedEventArgs> NumberRecognized;

	    public VideoCore(VideoCoreInitializationParameters parameters = null)
	        : base(parameters, parameters.ForKernel())
	    {
			// Unsubscribed again in Disposing.
			_kernel.NumberRecognized += KernelOnNumberRecognized;
		}

	    private VideoCoreInitializationParameters InitializationParameters
	    { get { return base.InitializationParameters as VideoCoreInitializationParameters ?? new VideoCoreInitializationParameters(); }}

        public VideoSourceManager VideoManager { get { return _kernel.VideoManager; } }

	    protected override void Disposing()
	    {
	        _kernel.NumberRecognized -= KernelOnNumberRecognized;
	    }

        public override void Initialize()
        {
            // Providers are registered before base.Initialize runs.
            if(InitializationParameters.LookupVideoSources)
                foreach(var provider in LookupVideoSourceProviders())
                    _kernel.VideoManager.RegisterVideoSourceProvider(provider, null);

            base.Initialize();
        }

        public void Start()
        {
            _kernel.Start();
        }

		public void Stop()
		{
			_kernel.Stop();
		}

		public IEnumerable<ExtPlateNumber> ProcessFrame(Int32 channelId, String filename = null, String imgType = "jpg", Int32 quality = 85)
		{
            throw new NotSupportedException();
		}
# region DVR

        public Recar2.DVR.VideoCompression.ManualVideoRecordInfo StartVideoRecord(int channelNum, string filename, int fps = 25)
        {
            throw new NotSupportedException();
        }

        public void StopVideoRecord(Recar2.DVR.VideoCompression.ManualVideoRecordInfo recordInfo)
        {
            throw new NotSupportedException();
        }

#endregion

        public IEnumerable<ISetupControl> GetSetupControls(HelpProvider helpProvider)
        {
            return _kernel.GetSetupControls(helpProvider);
        }

        [Obsolete("Non supported.")]
		public void ShowDVRForm()
		{
		    throw new NotSupportedException();
		}

	    public Form CreateMultiVideoForm(int channelNum)
	    {
	        return _kernel.CreateMultiVideoForm(channelNum);
	    }

	    public DialogResult ShowAlgsSetupForm(IWin32Window owner, VideoChannel channel)
	    {
            Mallenom.Verify.Argument.IsNotNull(channel, "channel");

            return channel.ShowAlgsSetupForm(owner);
        }

	    public void SetupTransformation(VideoChannel channel, IWin32Window owner)
	    {
            Mallenom.Verify.Argument.IsNotNull(channel, "channel");

            channel.SetupTransformation(owner);
        }

		#region Private Methods

		private void KernelOnNumberRecognized(Object sender, RecognizedEventArgs args)
		{
			Decision number = args.Decision;

			// Blocked decisions are dropped without any log entry.
			if (number.IsBlocked)
				return;

			// Copied to a local so that a concurrent unsubscribe between the null check and the
			// call cannot leave it null.
			var handler = NumberRecognized;

			if (handler != null)
			{
			    // Subscriber exceptions are logged and swallowed unless IsCritical holds for them,
			    // so they do not reach the kernel that raised the event; critical ones propagate.
			    try
			    {
			        handler(this, new NumberRecognizedEventArgs(args.Channel, new ExtPlateNumber(number)));
			        Log.Info(string.Format("{0}: event {1} processed [{2}].", args.Channel.ChannelName, "NumberRecognized", args.Decision));
			    }
			    catch (Exception ex) when (!ex.IsCritical())
			    {
			        Log.Error(string.Format("{0}: event {1} processed fail [{2}].", args.Channel.ChannelName, "NumberRecognized", args.Decision), ex);
			    }
			}
			else
			{
			    Log.Warn(string.Format("{0}: event {1} not contained subscribers.", args.Channel.ChannelName, "NumberRecognized"));
			}
		    
        }

		private IEnumerable<IVideoSourceProvider> LookupVideoSourceProviders()
		{
			var list = new LinkedList<IVideoSourceProvider>();

            foreach (string file in Directory.GetFiles(DirectoryNameGenerator.FromAssemblyLocation(), "mallenom.video*.dll"))
			{
			    try
			    {
                    Assembly assembly = Assembly.LoadFrom(file);

                    foreach (Type type in assembly.GetTypes())
                    {
                        // Matches the interface by simple name only, so an interface of that name
                        // from another namespace also counts; IsAbstract also skips interfaces
                        // themselves.
                        if (type.GetInterface(typeof(IVideoSourceProvider).Name) == null || type.IsAbstract)
                        {
                            continue;
                        }

                        // Needs a public parameterless constructor. If one type fails, the
                        // remaining types of that assembly are skipped, while providers already
                        // added from it stay in the list.
                        var provider = (IVideoSourceProvider)Activator.CreateInstance(type);
                        Log.DebugFormat("Загружен видеоисточник: {0} ({1}).", provider.Name, provider.Description);
                        list.AddLast(provider);
                    }
                }
			    catch (Exception ex) when (!ex.IsCritical())
			    {
			        Log.Error(string.Format("Не удалось загрузить сборку с видеоисточником ({0}).", file), ex);
			    }
			}

			return list;
		}

        #endregion
    }
}
