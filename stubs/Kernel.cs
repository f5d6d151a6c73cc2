// Stand-in for the recognition kernel (Recar2.Kernel) and its catalogue of plate models and
// stencils. It has no recognition engine: channels come only from the licence, and the stand-in
// protection licenses none.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Diagnostics.Logs;
using Mallenom.Imaging;
using Mallenom.Setup;
using Mallenom.Storage;
using Mallenom.Video;
using Recar2.Algorithms;
using Recar2.Controls;
using Recar2.Protection;

namespace Recar2
{
    public sealed class KernelInitializationParameters
    {
        public ProgramKind ProgramKind { get; set; }
        public string LicenseFileLocation { get; set; }
        public string LogDirectory { get; set; }
        public bool UseIntegratedLogSubsystem { get; set; }
        public IProtectionService ProtectionService { get; set; }
        public bool DenormalizeToCyrillic { get; set; }
        public int ImageProcessChannelCount { get; set; } = 1;
        public int VideoProcessChannelCount { get; set; } = 1;
        public int VideoOnlyViewChannelCount { get; set; } = 1;
    }

    public sealed class StencilDescription
    {
        public StencilDescription(string sample)
        {
            Sample = sample;
        }

        /// <summary>
        /// A sample number in the stencil's format.
        /// </summary>
        public string Sample { get; }
    }

    public sealed class StencilInfo
    {
        public StencilInfo(string id, string sample)
        {
            Id = id;
            Description = new StencilDescription(sample);
        }

        public string Id { get; }
        public StencilDescription Description { get; }
        public bool IsUsed { get; set; } = true;
    }

    public sealed class ModelInfo
    {
        public ModelInfo(string id, params StencilInfo[] stencils)
        {
            Id = id;
            Stencils = stencils;
        }

        public string Id { get; }
        public IReadOnlyList<StencilInfo> Stencils { get; }
        public bool IsUsed { get; set; } = true;
    }

    public sealed class ModelCollection : Collection<ModelInfo>
    {
    }

    public sealed class ModelsSettings
    {
        /// <summary>
        /// One model of Russian plates, a stencil for each format.
        /// </summary>
        public ModelsSettings()
        {
            Models = new ModelCollection
            {
                new ModelInfo("ru",
                    new StencilInfo("private", "А123ВС77"),
                    new StencilInfo("public", "АВ12377"),
                    new StencilInfo("transit", "АВ123А77"),
                    new StencilInfo("diplomatic", "001D00177")),
            };
        }

        public ModelCollection Models { get; }

        internal void Save(IObjectStorageWriter writer)
        {
            foreach (var model in Models)
            {
                var modelWriter = writer.BeginChildObject(model.Id);
                modelWriter.WriteAttribute("IsUsed", model.IsUsed);
                foreach (var stencil in model.Stencils)
                {
                    var stencilWriter = modelWriter.BeginChildObject(stencil.Id);
                    stencilWriter.WriteAttribute("IsUsed", stencil.IsUsed);
                    modelWriter.EndChildObject(stencilWriter);
                }
                writer.EndChildObject(modelWriter);
            }
        }

        internal void Load(IObjectStorageReader reader)
        {
            foreach (var model in Models)
            {
                var modelReader = reader.TryGetChildStorage(model.Id);
                if (modelReader == null)
                    continue;
                model.IsUsed = modelReader.TryReadAttribute("IsUsed", model.IsUsed);
                foreach (var stencil in model.Stencils)
                    stencil.IsUsed = modelReader.TryGetChildStorage(stencil.Id)?.TryReadAttribute("IsUsed", stencil.IsUsed) ?? stencil.IsUsed;
            }
        }
    }

    public sealed class Kernel : IDisposable
    {
        private readonly KernelInitializationParameters _parameters;
        private readonly IProtectionService _protection;
        private readonly Dictionary<int, VideoChannel> _channels = new Dictionary<int, VideoChannel>();

        public event EventHandler<RecognizedEventArgs> NumberRecognized;
        public event EventHandler<MotionDetectedEventArgs> MotionDetected;

        /// <summary>
        /// A kernel made without a protection service is unlicensed all the same.
        /// </summary>
        public Kernel(KernelInitializationParameters parameters)
        {
            _parameters = parameters;
            _protection = parameters.ProtectionService ?? new ProtectionService(parameters.ProgramKind, false, null);
            DenormalizeToCyrillic = parameters.DenormalizeToCyrillic;
            if (parameters.UseIntegratedLogSubsystem && !string.IsNullOrWhiteSpace(parameters.LogDirectory))
                LogManager.StartFileLog(parameters.LogDirectory);
        }

        public LicenseConstraints LicenseConstraints
        {
            get { return _protection.LicenseConstraints; }
        }

        public string Owner
        {
            get { return _protection.Owner; }
        }

        public ModelsSettings ModelsSettings { get; } = new ModelsSettings();

        public VideoSourceManager VideoManager { get; } = new VideoSourceManager();

        public IEnumerable<VideoChannel> VideoChannels
        {
            get { return _channels.Values; }
        }

        public bool AdvancedMode { get; set; }

        public bool DenormalizeToCyrillic { get; set; }

        /// <summary>
        /// The engine's decision helper is not rebuilt.
        /// </summary>
        public object DecisionHelper
        {
            get { return null; }
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Registers as many channels of each kind as are asked for and licensed.
        /// </summary>
        public void Initialize()
        {
            var constraints = LicenseConstraints;
            int count = Math.Min(_parameters.ImageProcessChannelCount, constraints.ImageProcessChannelMaxCount)
                        + Math.Min(_parameters.VideoProcessChannelCount, constraints.VideoProcessChannelMaxCount)
                        + Math.Min(_parameters.VideoOnlyViewChannelCount, constraints.VideoViewChannelMaxCount);
            if (count > 0)
                throw new NotSupportedException("The stand-in kernel has no recognition engine to run a channel on.");
        }

        public VideoChannel GetChannel(int num)
        {
            VideoChannel channel;
            if (!_channels.TryGetValue(num, out channel))
                throw new ArgumentOutOfRangeException("num", num, string.Format("Channel {0} is not registered.", num));
            return channel;
        }

        public bool ChannelExists(int num)
        {
            return _channels.ContainsKey(num);
        }

        public IEnumerable<Decision> ProcessImage(IImageMatrix matrix, int channelNum)
        {
            return GetChannel(channelNum).ProcessImage(matrix);
        }

        public void Start()
        {
            foreach (var channel in VideoChannels)
                channel.Start();
        }

        public void Stop()
        {
            foreach (var channel in VideoChannels)
                channel.Stop();
        }

        public Form CreateMultiVideoForm(int channelNum)
        {
            return new Form { Text = GetChannel(channelNum).ChannelName };
        }

        public IEnumerable<ISetupControl> GetSetupControls(HelpProvider helpProvider)
        {
            return new ISetupControl[] { new SetupModelsAndStencils(ModelsSettings) };
        }

        /// <summary>
        /// Keeps which models and stencils are in use.
        /// </summary>
        public void SaveConfiguration(IObjectStorageWriter writer)
        {
            var models = writer.BeginChildObject("Models");
            ModelsSettings.Save(models);
            writer.EndChildObject(models);
        }

        public void LoadConfiguration(IObjectStorageReader reader)
        {
            var models = reader.TryGetChildStorage("Models");
            if (models != null)
                ModelsSettings.Load(models);
        }

        public void Dispose()
        {
            Stop();
            IsDisposed = true;
        }
    }
}
