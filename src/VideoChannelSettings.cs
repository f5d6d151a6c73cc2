/*
 * Keeps an editable copy of one video channel's recognition settings and moves it to and from the
 * channel's live processing unit. The constructor clones or creates the configuration objects,
 * registers their settings in the shared repository under a per-channel namespace, and builds
 * wrappers that read and write the cloned configuration. Reload() pulls the unit's current values
 * into the settings. Apply() pushes them back to the unit. SetDefaults() resets only the copies,
 * so the unit sees defaults only after a later Apply(). For a stencil-plate channel the
 * constructor creates nothing, and all three methods return at once.
 */
using Recar2.Algorithms;
using System;
using System.Drawing;
using System.Globalization;
using Mallenom.Setup.Settings;
using Recar2.RFM;


namespace Recar2
{
    public sealed class VideoChannelSettings
    {
        /// <summary>
        /// Channel whose ProcessUnit is read by Reload() and written by Apply().
        /// </summary>
        readonly VideoChannel _channel;
        readonly SettingRepository _repository;
        /// <summary>
        /// Working clone of the unit's matrix-preparation configuration; the plate-size,
        /// process-area and repository settings edit this copy, not the running one.
        /// </summary>
        readonly ConvenientMatrixPreparationConfiguration _convenientAlgSettings;
        readonly MotionDetectionAlgSettings _motionSettings;
        readonly DecisionAlgSettings _decisionAlgSettings;
        /// <summary>
        /// Created with a null second argument; its setting objects are what the pass-through
        /// properties below return.
        /// </summary>
        readonly ProcessRfmUnitConfiguration _processUnitConfiguration;

        #region Properties

        /// <summary>
        /// For a stencil-plate channel these four stay null, as do the fields and the
        /// ZoneSearchMethod and AlgorithmVersion fields.
        /// </summary>
        public Setting<SizeF> MinPlateSize { get; }
        public Setting<SizeF> MaxPlateSize { get; }
        public Setting<Cropping> ProcessArea { get; }
        public Setting<bool> IsProcessAllMatrixes { get; }

        /// <summary>
        /// Each property below stores nothing itself and returns a setting object owned by one of
        /// the configuration fields, so the same instance may also be registered in the repository;
        /// on a stencil-plate channel those fields are null and the getters throw
        /// NullReferenceException.
        /// </summary>
        public EnumSetting<MotionDetectMethod> MotionDetectMethod
        {
            get { return _processUnitConfiguration.MotionDetectMethod; }
        }

        public IntegerSetting<int> FrameQueueSize
        {
            get { return _processUnitConfiguration.FrameQueueSize; }
        }

        public DoubleSetting CoefMinThreshold
        {
            get { return _motionSettings.CoefMinThreshold; }
        }

        public DoubleSetting CoefMaxThreshold
        {
            get { return _motionSettings.CoefMaxThreshold; }
        }

        public EnumSetting<BlockByPrevDecisionMode> BlockByPrevDecisionMode
        {
            get { return _processUnitConfiguration.BlockByPrevDecisionMode; }
        }

        public TimeSpanSetting DecisionKeepTimeout
        {
            get { return _processUnitConfiguration.DecisionKeepTimeout; }
        }

        public TimeSpanSetting DecisionTimeout
        {
            get { return _decisionAlgSettings.DecisionTimeout; }
        }

        public IntegerSetting MinDecisionFrames
        {
            get { return _decisionAlgSettings.MinDecisionFrames; }
        }

        public IntegerSetting MaxAllowedUnrecognizedChars
        {
            get { return _decisionAlgSettings.MaxAllowedUnrecognizedChars; }
        }

        public BooleanSetting BlockDirectionUp
        {
            get { return _processUnitConfiguration.BlockUp; }
        }

        public BooleanSetting BlockDirectionDown
        {
            get { return _processUnitConfiguration.BlockDown; }
        }

        public BooleanSetting BlockDirectionUndefined
        {
            get { return _processUnitConfiguration.BlockUndefined; }
        }

        public BooleanSetting MakeUnrecogDecisionByMotion
        {
            get { return _decisionAlgSettings.MakeUnrecogDecisionByMotion; }
        }

        public IntegerSetting MinUnrecogDecisionFrames
        {
            get { return _decisionAlgSettings.MinUnrecogDecisionFrames; }
        }

        public IntegerSetting FrameNumberFromDetectMotion
        {
            get
            {
                return _decisionAlgSettings.FrameNumberFromDetectMotion;
            }
        }

        /// <summary>
        /// Public fields rather than properties; they are created in the constructor but not
        /// registered in the repository here.
        /// </summary>
        public EnumSetting<ZoneSearchMethod> ZoneSearchMethod;
        public EnumSetting<AlgorithmVersion> AlgorithmVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is registered or initialized for a stencil-plate channel, so such an instance
        /// has only its two reference fields set.
        /// </summary>
        internal VideoChannelSettings(VideoChannel channel, SettingRepository repository)
        {
            _channel = channel;
            _repository = repository;

            #region Initialize Settings

            if (channel.Intended != ChannelIntend.StencilPlateChannel)
            {
                // Cloning keeps edits from reaching the running algorithm until Apply() installs a
                // fresh clone.
                _convenientAlgSettings = _channel.ProcessUnit.ConvenientMatrixPreparation.Configuration.Clone();
                _motionSettings = new MotionDetectionAlgSettings(channel.Mode);
                _decisionAlgSettings = new DecisionAlgSettings(channel.Mode);
                _processUnitConfiguration = new ProcessRfmUnitConfiguration(channel.Mode, null);

                // For channel Id 3 this gives "Kernel.VideoChannel3.ProcessUnit"; the invariant
                // culture keeps the key stable regardless of regional settings.
                var nameSpace = string.Format(CultureInfo.InvariantCulture, "Kernel.VideoChannel{0}.ProcessUnit",
                    channel.Id);
                // Registration must follow creation of the configuration objects, because the
                // registered settings are bound to them.
                RegisterProcessUnitSettings(nameSpace);
                RegisterConvenientSettings(nameSpace, _convenientAlgSettings);
                RegisterDecisionSettings(nameSpace, _decisionAlgSettings);

                // RealZone1's X and Y are kept; only its size is exposed here.
                MinPlateSize = new Setting<SizeF>("MinPlateSize", new SizeF(0, 0),
                    new SizeF(1, 1), ConvenientMatrixPreparationConfiguration.Defaults.RealZone1.Size, () =>
                    {
                        // Either dimension above 1 makes the getter report the default size
                        // instead of the stored one. For example, (0.05, 0.02) is returned as is,
                        // while (120, 30) gives the default. The repository's
                        // Plate1Width/Plate1Height settings allow up to 10000 on the same
                        // rectangle, so both cases can occur.
                        if (_convenientAlgSettings.RealZone1.Width > 1 || _convenientAlgSettings.RealZone1.Height > 1)
                            return ConvenientMatrixPreparationConfiguration.Defaults.RealZone1.Size;
                        else
                            return new SizeF(_convenientAlgSettings.RealZone1.Width,
                                _convenientAlgSettings.RealZone1.Height);
                    }, (v) =>
                    {
                        // RectangleF is a struct, so the whole rectangle is rebuilt and reassigned
                        // rather than changed in place.
                        _convenientAlgSettings.RealZone1 = new RectangleF(_convenientAlgSettings.RealZone1.X,
                            _convenientAlgSettings.RealZone1.Y, v.Width, v.Height);
                    });

                // Same scheme as MinPlateSize, applied to RealZone2.
                MaxPlateSize = new Setting<SizeF>("MaxPlateSize", new SizeF(0, 0),
                    new SizeF(1, 1), ConvenientMatrixPreparationConfiguration.Defaults.RealZone2.Size, () =>
                    {
                        if (_convenientAlgSettings.RealZone2.Width > 1 || _convenientAlgSettings.RealZone2.Height > 1)
                            return ConvenientMatrixPreparationConfiguration.Defaults.RealZone2.Size;
                        else
                            return new SizeF(_convenientAlgSettings.RealZone2.Width,
                                _convenientAlgSettings.RealZone2.Height);
                    }, (v) =>
                    {
                        _convenientAlgSettings.RealZone2 = new RectangleF(_convenientAlgSettings.RealZone2.X,
                            _convenientAlgSettings.RealZone2.Y, v.Width, v.Height);
                    });

                // Values are copied member by member between the configuration's
                // Recar2.Algorithms.Cropping and the setting's Cropping type, so the setting holds
                // no reference into the configuration.
                ProcessArea = new Setting<Cropping>("ProcessArea", Cropping.Zero, new Cropping(1, 1, 1, 1),
                    Cropping.FromAnotherCropping(ConvenientMatrixPreparationConfiguration.Defaults.Roi),
                    () =>
                    {
                        var area = _convenientAlgSettings.ProcessArea;
                        return new Cropping(area.Left, area.Top, area.Right, area.Bottom);
                    },
                    (Cropping value) =>
                    {
                        _convenientAlgSettings.ProcessArea = new Recar2.Algorithms.Cropping(value.Left,
                            value.Top, value.Right, value.Bottom);
                    });

                IsProcessAllMatrixes = new Setting<bool>("IsProcessAllMatrixes", false, true,
                    ConvenientMatrixPreparationConfiguration.Defaults.IsProcessAllMatrixes,
                    () => _convenientAlgSettings.IsProcessAllMatrixes,
                    (bool value) => _convenientAlgSettings.IsProcessAllMatrixes = value);

                // Default taken from a freshly built RecogStencilAlgSettings for the channel's
                // mode, not from the running algorithm.
                ZoneSearchMethod = new EnumSetting<ZoneSearchMethod>("ZoneSearchMethod", "ZoneSearchMethod",
                    new RecogStencilAlgSettings(channel.Mode).ZoneSearchMethod.Default);

                // The stencil algorithm's version default is converted with Convert() to this
                // setting's enum type; Apply() converts back.
                AlgorithmVersion = new EnumSetting<AlgorithmVersion>("AlgorithmVersion", "AlgorithmVersion",
                    new RecogStencilAlgSettings(channel.Mode).Version.Default.Convert());

                #endregion

                // Fills the remaining settings from the live unit so a new instance starts from
                // the channel's current state.
                Reload();
            }
        }

        #endregion

        /// <summary>
        /// Copies live values from the channel's ProcessUnit into the settings.
        /// IsProcessAllMatrixes comes from the clone, which Apply() keeps in step with the unit.
        /// </summary>
        internal void Reload()
        {
            if (_channel.Intended == ChannelIntend.StencilPlateChannel)
                return;

            IsProcessAllMatrixes.Value = _convenientAlgSettings.IsProcessAllMatrixes;
            MotionDetectMethod.Value = _channel.ProcessUnit.MotionDetectMethod;
            FrameQueueSize.Value = _channel.ProcessUnit.FrameQueueSize;
            // When the motion algorithm is not a MotionDetectionAlg, both thresholds become 0.
            CoefMinThreshold.Value = (_channel.ProcessUnit.MotionDetectAlg as MotionDetectionAlg)?.CoefMinThreshold
                                     ?? 0;
            CoefMaxThreshold.Value = (_channel.ProcessUnit.MotionDetectAlg as MotionDetectionAlg)?.CoefMaxThreshold
                                     ?? 0;
            DecisionKeepTimeout.Value = _channel.ProcessUnit.DecisionKeepTimeout;
            BlockByPrevDecisionMode.Value = _channel.ProcessUnit.DuplicateDecisionBlocker.BlockByPrevDecisionMode;
            BlockDirectionUp.Value = _channel.ProcessUnit.DirectionalDecisionBlocker.BlockUp;
            BlockDirectionDown.Value = _channel.ProcessUnit.DirectionalDecisionBlocker.BlockDown;
            BlockDirectionUndefined.Value = _channel.ProcessUnit.DirectionalDecisionBlocker.BlockUndefined;
            ZoneSearchMethod.Value = _channel.ProcessUnit.ZoneSearchMethod;

            // Hard cast: the unit's recognition algorithm must be a RecogStencilAlg, or this
            // throws InvalidCastException.
            AlgorithmVersion.Value = ((RecogStencilAlg) _channel.ProcessUnit.Algorithms.RecognitionAlgorithm).Version.Convert();
        }

        /// <summary>
        /// Pushes the edited values into the running ProcessUnit; on a stencil-plate channel it
        /// does nothing.
        /// </summary>
        public void Apply()
        {
            if (_channel.Intended == ChannelIntend.StencilPlateChannel)
                return;

            // A new clone is installed so later edits to _convenientAlgSettings stay out of the
            // unit until the next Apply().
            _channel.ProcessUnit.ConvenientMatrixPreparation.Algorithm.Configuration = _convenientAlgSettings.Clone();
            _channel.ProcessUnit.MotionDetectMethod = MotionDetectMethod.Value;
            _channel.ProcessUnit.FrameQueueSize = FrameQueueSize.Value;

            // Thresholds are written only to a MotionDetectionAlg; for other motion algorithms the
            // two values are silently kept here.
            var motionDetectAlg = _channel.ProcessUnit.MotionDetectAlg as MotionDetectionAlg;
            if (motionDetectAlg != null)
            {
                motionDetectAlg.CoefMinThreshold = CoefMinThreshold.Value;
                motionDetectAlg.CoefMaxThreshold = CoefMaxThreshold.Value;
            }

            _channel.ProcessUnit.DecisionKeepTimeout = DecisionKeepTimeout.Value;
            _channel.ProcessUnit.DuplicateDecisionBlocker.BlockByPrevDecisionMode = BlockByPrevDecisionMode.Value;

            // Decision settings reach the algorithm only when DecisionAlg is a DecisionAlgAdapter
            // with a non-null Algorithm; otherwise they are left unapplied.
            var recogStencilAlg = (_channel.ProcessUnit.DecisionAlg as DecisionAlgAdapter)?.Algorithm;

            if (recogStencilAlg != null)
                _decisionAlgSettings.Apply(recogStencilAlg);

            _channel.ProcessUnit.DirectionalDecisionBlocker.BlockUp = BlockDirectionUp.Value;
            _channel.ProcessUnit.DirectionalDecisionBlocker.BlockDown = BlockDirectionDown.Value;
            _channel.ProcessUnit.DirectionalDecisionBlocker.BlockUndefined = BlockDirectionUndefined.Value;
            // The statement that follows has the same RecogStencilAlg cast requirement as in
            // Reload().
            _channel.ProcessUnit.ZoneSearchMethod = ZoneSearchMethod.Value;

            ((RecogStencilAlg)_channel.ProcessUnit.Algorithms.RecognitionAlgorithm).Version = AlgorithmVersion.Value.Convert();
        }

        /// <summary>
        /// Resets only the in-memory copies; the channel keeps running with its old values until
        /// Apply() is called.
        /// </summary>
        public void SetDefaults()
        {
            if (_channel.Intended == ChannelIntend.StencilPlateChannel)
                return;

            // Resetting the clone also resets MinPlateSize, MaxPlateSize, ProcessArea and
            // IsProcessAllMatrixes, because their getters read it, and resets the Cut and Plate
            // settings registered against it.
            _convenientAlgSettings.SetDefaults();
            // Covers the decision-related settings returned by the pass-through properties, such
            // as DecisionTimeout and MinDecisionFrames.
            _decisionAlgSettings.SetDefaults();

            MotionDetectMethod.SetDefault();
            FrameQueueSize.SetDefault();
            CoefMinThreshold.SetDefault();
            CoefMaxThreshold.SetDefault();
            DecisionKeepTimeout.SetDefault();
            BlockByPrevDecisionMode.SetDefault();
            BlockDirectionUp.SetDefault();
            BlockDirectionDown.SetDefault();
            BlockDirectionUndefined.SetDefault();
            // AlgorithmVersion is not reset here and keeps its current value.
            ZoneSearchMethod.SetDefault();
        }

        /// <summary>
        /// Registers process-unit settings under the channel namespace; the first two are the same
        /// instances the properties return.
        /// </summary>
        void RegisterProcessUnitSettings(string nameSpace)
        {
            _repository.RegisterParameter(nameSpace, _processUnitConfiguration.MotionDetectMethod);
            _repository.RegisterParameter(nameSpace, _processUnitConfiguration.FrameQueueSize);
            // DecisionKeepTimeout is stored as whole seconds. The getter truncates TotalSeconds,
            // so 2.7 s is stored as 2, and the setter rebuilds the TimeSpan with
            // TimeSpan.FromSeconds.
            _repository.RegisterParameter(nameSpace, new IntegerSetting(
                SettingUtility.CreateStorage<int>(() => (int)_processUnitConfiguration.DecisionKeepTimeout.Value.TotalSeconds,
                    (int value) => _processUnitConfiguration.DecisionKeepTimeout.Value = TimeSpan.FromSeconds(value)),
                "DecisionKeepTimeout",
                "Интервал блокировки номера",
                SettingCategory.Default, false, "{0}", 0, 10000, 1, 0, true));
        }

        /// <summary>
        /// Every storage here is bound to the given configuration, which the constructor passes as
        /// the clone, so repository loads change the clone and reach the channel only through
        /// Apply().
        /// </summary>
        void RegisterConvenientSettings(string nameSpace, ConvenientMatrixPreparationConfiguration configuration)
        {
            _repository.RegisterParameter(nameSpace, new BooleanSetting(
                SettingUtility.CreateStorage(configuration, x => x.IsProcessAllMatrixes),
                "IsProcessAllMatrixes",
                "Обрабатывать все изображения",
                SettingCategory.Default, false, "{0}",
                ConvenientMatrixPreparationConfiguration.Defaults.IsProcessAllMatrixes)
            {
                Description = "Обрабатывать все изображения."
            });

            // Each Cut setting reads and writes one side of ProcessArea through its storage; the
            // four sides are registered separately.
            _repository.RegisterParameter(nameSpace, new DoubleSetting(
                SettingUtility.CreateStorageByCropping(configuration, x => x.ProcessArea, x => x.Left),
                "CutLeft",
                "CutLeft",
                SettingCategory.Default, false, "{0}", 0, 10000, 1, ConvenientMatrixPreparationConfiguration.Defaults.Roi.Left)
            {
                Description = "Отрезать слева."
            });

            _repository.RegisterParameter(nameSpace, new DoubleSetting(
                SettingUtility.CreateStorageByCropping(configuration, x => x.ProcessArea, x => x.Top),
                "CutTop",
                "CutTop",
                SettingCategory.Default, false, "{0}", 0, 10000, 1, ConvenientMatrixPreparationConfiguration.Defaults.Roi.Top)
            {
                Description = "Отрезать сверху."
            });

            _repository.RegisterParameter(nameSpace, new DoubleSetting(
                SettingUtility.CreateStorageByCropping(configuration, x => x.ProcessArea, x => x.Right),
                "CutRight",
                "CutRight",
                SettingCategory.Default, false, "{0}", 0, 10000, 1, ConvenientMatrixPreparationConfiguration.Defaults.Roi.Right)
            {
                Description = "Отрезать справа."
            });

            _repository.RegisterParameter(nameSpace, new DoubleSetting(
                SettingUtility.CreateStorageByCropping(configuration, x => x.ProcessArea, x => x.Bottom),
                "CutBottom",
                "CutBottom",
                SettingCategory.Default, false, "{0}", 0, 10000, 1, ConvenientMatrixPreparationConfiguration.Defaults.Roi.Bottom)
            {
                Description = "Отрезать снизу."
            });

            // CreateStorageByStruct targets one float inside the RectangleF property, since a
            // struct returned by a property cannot have a member set in place.
            _repository.RegisterParameter(nameSpace, new FloatSetting(
                SettingUtility.CreateStorageByStruct<ConvenientMatrixPreparationConfiguration, RectangleF, float>(
                    configuration, x => x.RealZone1, x => x.Width),
                "Plate1Width",
                "Минимальная ширина номера",
                SettingCategory.Default, false, "{0}", 0, 10000, 0.01f, 
                ConvenientMatrixPreparationConfiguration.Defaults.RealZone1.Width, true)
            {
                Description = "Минимальная ширина номера на изображении в процентах/пикселах."
            });

            // Minimum plate height, the Height of RealZone1.
            _repository.RegisterParameter(nameSpace, new FloatSetting(
                SettingUtility.CreateStorageByStruct<ConvenientMatrixPreparationConfiguration, RectangleF, float>(
                    configuration, x => x.RealZone1, x => x.Height),
                "Plate1Height",
                "Минимальная высота номера",
                SettingCategory.Default, false, "{0}", 0, 10000, 0.01f, ConvenientMatrixPreparationConfiguration.Defaults.RealZone1.Height, true)
            {
                Description = "Минимальная высота номера на изображении в процентах/пикселах."
            });

            // RealZone2 holds the maximum plate size and is registered like RealZone1.
            _repository.RegisterParameter(nameSpace, new FloatSetting(
                SettingUtility.CreateStorageByStruct<ConvenientMatrixPreparationConfiguration, RectangleF, float>(
                    configuration, x => x.RealZone2, x => x.Width),
                "Plate2Width",
                "Максимальная ширина номера",
                SettingCategory.Default, false, "{0}", 0, 10000, 0.01f, ConvenientMatrixPreparationConfiguration.Defaults.RealZone2.Width, true)
            {
                Description = "Максимальная ширина номера на изображении в процентах/пикселах."
            });

            _repository.RegisterParameter(nameSpace, new FloatSetting(
                SettingUtility.CreateStorageByStruct<ConvenientMatrixPreparationConfiguration, RectangleF, float>(
                    configuration, x => x.RealZone2, x => x.Height),
                "Plate2Height",
                "Максимальная высота номера",
                SettingCategory.Default, false, "{0}", 0, 10000, 0.01f, ConvenientMatrixPreparationConfiguration.Defaults.RealZone2.Height, true)
            {
                Description = "Максимальная высота номера на изображении в процентах/пикселах."
            });
        }

        /// <summary>
        /// Registers decision settings only when the unit's DecisionAlg is a DecisionAlgAdapter;
        /// otherwise nothing is registered.
        /// </summary>
        void RegisterDecisionSettings(string nameSpace, DecisionAlgSettings settings)
        {
            var decisionAlgAdapter = _channel.ProcessUnit.DecisionAlg as DecisionAlgAdapter;

            if (decisionAlgAdapter != null)
            {
                // Fetch fills the settings from the running algorithm before registration, so the
                // repository starts from live values.
                settings.Fetch(decisionAlgAdapter.Algorithm);
                // Nested namespace; for channel 3 it is
                // "Kernel.VideoChannel3.ProcessUnit.DecisionAlg".
                var newNameSpace = string.Format("{0}.{1}",nameSpace,"DecisionAlg");
                
                // Every item of settings.Settings is registered individually under the nested
                // namespace.
                foreach (var item in settings.Settings)
                {
                    _repository.RegisterParameter(newNameSpace, item);
                }
            }
        }
    }
}
