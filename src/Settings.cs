/*
 * Builds a settings repository for a Kernel and gives callers access to it. RegisterSettings,
 * which the constructor runs, replaces the repository and registers the settings of the decision
 * helper and of every channel's algorithms under dotted namespaces. It then rebuilds one cached
 * VideoChannelSettings per channel against that repository. Channel returns the cached objects
 * reloaded, the indexer reads and writes single settings, and Apply pushes cached values back into
 * channels and their stencil recognition algorithms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mallenom.Imaging;
using Mallenom.Verify;
using Mallenom.Diagnostics.Logs;
using Mallenom.Setup.Settings;
using Recar2.Algorithms;
using Recar2.RFM;

namespace Recar2
{
    /// <summary>
    /// Представляет доступ к настройкам ядра.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings
    {
        private readonly Kernel _kernel;
        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        /// <summary>
        /// Cache of per-channel settings keyed by channel id; RegisterSettings clears and refills
        /// it.
        /// </summary>
        private readonly Dictionary<Int32, VideoChannelSettings> _channelSettings
             = new Dictionary<Int32, VideoChannelSettings>();

        /// <summary>
        /// Filled only for channels whose recognition algorithm was a RecogStencilAlg when
        /// RegisterSettings last ran. Apply reads it with the indexer, which throws
        /// KeyNotFoundException for a channel without an entry.
        /// </summary>
        private readonly Dictionary<VideoChannel, RecogStencilAlgSettings> _recogSettings
             = new Dictionary<VideoChannel, RecogStencilAlgSettings>();

        private double _motionThreshold;

        internal Settings(Kernel kernel)
        {
            Argument.IsNotNull(kernel, "kernel");
            _kernel = kernel;

            RegisterSettings();
        }

        public ModelCollection Models
        {
            get { return _kernel.ModelsSettings.Models;}
        }

        /// <summary>
        /// Получает параметры видеоканала.
        /// </summary>
        /// <param name="id">Идентификатор видеоканала.</param>
        /// <returns>Параметры видеоканала.</returns>
        public VideoChannelSettings Channel(Int32 id)
        {
            // The existence check comes before Single, which itself throws when no channel, or
            // more than one, has the id.
            Argument.IsTrue(_kernel.ChannelExists(id), "VideoChannel not found.");

            VideoChannelSettings settings;

            if (!_channelSettings.TryGetValue(id, out settings))
            {
                settings = new VideoChannelSettings(_kernel.VideoChannels.Single(c => c.Id == id), Repository);
                _channelSettings.Add(id, settings);
            }

            // Reload runs on every call, also right after creation, so the returned object carries
            // the current values each time.
            settings.Reload();
            return settings;
        }

        public void Apply()
        {
            foreach (var channel in _kernel.VideoChannels)
            {
                var alg = channel.ProcessUnit?.Algorithms?.RecognitionAlgorithm as RecogStencilAlg;

                if (alg != null)
                {
                    // Stencil recognition settings are applied before the per-channel settings
                    // below.
                    _recogSettings[channel].Apply(alg);
                }
            }

            foreach (var settings in _channelSettings.Values)
            {
                settings.Apply();
            }
        }

        public void SetDefaults()
        {
            foreach (var settings in _channelSettings.Values)
            {
                settings.SetDefaults();
            }
        }

        internal SettingRepository Repository { get; private set; }

        /// <summary>Получает индекстор, с помощью которого можно получать значения параметров.
        /// Если параметр не найден, генерируется исключение. Если параметр не был установлен,
        /// будет возвращено значение по умолчанию.</summary>
        /// <param name="nspace">Пространство имен параметра.</param>
        /// <param name="name">Имя параметра.</param>
        /// <returns>Возвращает значение параметра.</returns>
        /// <example>transform = configuration.Settings["Kernel", "Transformations.SlantCorrectionSettings"]</example>
        public object this[String nspace, String name]
        {
            // Each registered setting must implement IGeneralSetting, or the cast throws.
            get { return ((IGeneralSetting)Repository[nspace, name]).GetValue(); }
            set { ((IGeneralSetting)Repository[nspace, name]).SetValue(value); }
        }

        internal void RegisterSettings()
        {
            // A fresh repository replaces the old one whole, so earlier registrations are dropped
            // rather than unregistered one by one.
            Repository = new SettingRepository();

            if (_kernel.DecisionHelper != null)
            {
                RegisterAlgSettings(_kernel.DecisionHelper);
            }

            RegisterVideoChannels();

            // Cleared only after the new repository exists, because Channel hands the current
            // Repository to each new VideoChannelSettings; old entries would still use the
            // previous one.
            _channelSettings.Clear();

            foreach (var channel in _kernel.VideoChannels)
            {
                Channel(channel.Id);
            }
        }

        private void RegisterVideoChannels()
        {
            foreach (var channel in _kernel.VideoChannels)
            {
                RegisterChannelProcessUnitSettings(channel);
            }
        }

        /// <summary>
        /// Registers the settings of each algorithm of the channel's process unit and video
        /// processing, and keeps the recognition settings that Apply pushes into the channel's
        /// stencil algorithm.
        /// </summary>
        private void RegisterChannelProcessUnitSettings(VideoChannel channel)
        {
            if (channel.ProcessUnit?.Algorithms != null)
                foreach (var alg in channel.ProcessUnit.Algorithms)
                    RegisterAlgSettings(alg, channel.Id);

            foreach (var process in channel.VideoProcessAlgorithms)
                if (process?.Processor != null)
                    RegisterAlgSettings(process.Processor, channel.Id);

            // Only the type of the current recognition algorithm is checked; the settings object
            // is built from the channel mode.
            if (channel.ProcessUnit?.Algorithms?.RecognitionAlgorithm is RecogStencilAlg)
                _recogSettings[channel] = new RecogStencilAlgSettings(channel.Mode);
        }

        private void RegisterAlgSettings(object alg, Int32 channelId)
        {
            // An algorithm with no settings registers nothing and leaves any existing namespace
            // untouched.
            if (!SettingUtility.GetSettings(alg).Any())
            {
                return;
            }

            // Channel 2 with an algorithm of type Foo gives
            // Kernel.VideoChannel2.ProcessUnit.Algorithms.Foo, so two algorithms of one type on a
            // channel share a namespace.
            String nspace = String.Format("Kernel.VideoChannel{0}.ProcessUnit.Algorithms.{1}",
                channelId,
                alg.GetType().Name);

            try
            {
                // Parameters already under the namespace are removed first, so registering again
                // does not stack them; a failure is only logged and registration goes on.
                Repository.UnregisterParameters(nspace);
            }
            catch (Exception ex)
            {
                Log.Warn("UnregisterParameters fail.", ex);
            }

            foreach (IGeneralSetting setting in SettingUtility.GetSettings(alg))
            {
                Repository.RegisterParameter(nspace, (INamedParameter)setting);
            }
        }

        private void RegisterAlgSettings(object alg)
        {
            // Kernel-wide algorithms go under Kernel.Algorithms.<type name>, with no channel part
            // and without unregistering first.
            String nspace = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                              "Kernel.Algorithms.{0}",
                              alg.GetType().Name);

            foreach (IGeneralSetting setting in SettingUtility.GetSettings(alg))
            {
                Repository.RegisterParameter(nspace, (INamedParameter)setting);
            }
        }

        private void UnregisterVideoChannelProcessUnitSettings(VideoChannel channel)
        {
            ProcessRfmUnit unit = channel.ProcessUnit;

            // Removes the process-unit namespace itself, then each algorithm namespace, built the
            // same way as in RegisterAlgSettings.
            Repository.UnregisterParameters(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Kernel.VideoChannel{0}.ProcessUnit",
                                channel.Id));

            if (unit.Algorithms != null)
            {
                foreach (var alg in unit.Algorithms)
                {
                    var algorithmType = alg.GetType();
                    var nspace = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Kernel.VideoChannel{0}.ProcessUnit.Algorithms.{1}",
                        channel.Id,
                        algorithmType.Name);

                    Repository.UnregisterParameters(nspace);
                }
            }

            foreach (var process in channel.VideoProcessAlgorithms)
            {
                // Failures are caught per video process algorithm so the rest are still removed;
                // failures in the process-unit loop above are not caught.
                try
                {
                    if (process?.Processor != null)
                    {
                        var type = process.Processor.GetType();
                        string nspace = String.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "Kernel.VideoChannel{0}.ProcessUnit.Algorithms.{1}",
                            channel.Id,
                            type.Name);

                        Repository.UnregisterParameters(nspace);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("VideoChannel.UnregisterProcessUnitSettings() failed.", ex);
                }
            }
        }

        private void UnregisterSettings()
        {
            // ToArray takes a snapshot because unregistering changes the namespace set; each
            // failure is logged and the next namespace is still tried.
            foreach (string nspace in Repository.GetNamespaces().ToArray())
            {
                try
                {
                    Repository.UnregisterParameters(nspace);
                }
                catch (Exception ex)
                {
                    Log.Warn($"SettingRepository.UnregisterParameters('{nspace}') failed.", ex);
                }
            }
        }
    }
}
