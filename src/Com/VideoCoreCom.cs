/*
 * Implements the COM-facing recognition core as a wrapper that owns a VideoCore, one window per
 * channel and an optional log window. Configuration set before Initialize is kept in
 * initialization parameters. Initialize builds the core, subscribes to its recognition event and
 * registers the dispatch source provider. It then opens channel windows unless they were hidden,
 * and loads saved settings when auto-save is on. Most other methods require Initialize first and
 * then forward to the core or a channel. Each recognized number is optionally stored as a JPEG,
 * then passed to registered native callbacks and the NumberRecognized event. Dispose saves
 * settings when auto-save is on and then tears everything down.
 */
namespace Recar2.Com
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Mallenom;
    using Verify = Mallenom.Verify;
    using Mallenom.Diagnostics;
    using Mallenom.Diagnostics.Logs;
    using Mallenom.Imaging;
    using Mallenom.Imaging.Compressors;
    using Mallenom.Setup;
    using Mallenom.Setup.Settings;
    using Mallenom.Storage;
    using Mallenom.Video;
    using Recar2.DVR.VideoCompression;
    using Recar2.UI;

    // ReSharper disable InconsistentNaming

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IVideoCore))]
    [ComSourceInterfaces(typeof(_IVideoCoreEvents))]
    [Guid("432CDABA-68B5-4b7c-AE61-F4485EB97A70")]
    public class VideoCoreCom : IVideoCore, IDisposable
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        #region Fields

        /// <summary>
        /// Collects configuration before the core exists, and is passed to the VideoCore
        /// constructor. For that reason its setters below are locked once _core is set.
        /// </summary>
        private readonly VideoCoreInitializationParameters _initializationParameters;

        /// <summary>
        /// Null until Initialize succeeds, and null again after Dispose or a failed Initialize.
        /// CheckInitialized tests it.
        /// </summary>
        private VideoCore _core;

        /// <summary>
        /// Channel windows in the core's channel order, added by Initialize or SetVideoFormsVisible
        /// and cleared only by Dispose.
        /// </summary>
        private readonly LinkedList<VideoChannelForm> _videoForms = null;

        /// <summary>
        /// Null when no log window has been opened, and after HideLogForm or Dispose.
        /// </summary>
        private LogForm _logForm = null;

        /// <summary>
        /// Set once windows exist, so later visibility changes toggle them instead of creating a
        /// second set.
        /// </summary>
        private bool _videoFormsIsCreated = false;

        /// <summary>
        /// Remembers the requested visibility even before Initialize. It starts as true, so windows
        /// open on Initialize unless they are hidden first.
        /// </summary>
        private bool _videoFormsIsVisibled;

        /// <summary>
        /// One provider instance per wrapper, registered with the video manager in Initialize.
        /// </summary>
        private readonly IVideoSourceProvider _videoProvider;

        #endregion

        public VideoCoreCom()
        {
            this._videoProvider = new VideoSourceProvider();
            this._initializationParameters = new VideoCoreInitializationParameters();
            this._videoFormsIsVisibled = true;
            this._videoForms = new LinkedList<VideoChannelForm>();
        }

        #region Public Members

        #region Events

        /// <summary>
        /// Native signature for registered callbacks: stdcall, with the result passed by reference
        /// so native code receives a pointer to the struct.
        /// </summary>
        [ComVisible(false)]
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void RecognizedCallback([In] ref CallbackRecarSolution number);

        /// <summary>
        /// Sequential Unicode layout keeps the fields in declared order for native readers, and the
        /// strings are marshaled as wide-character pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        [ComVisible(false)]
        private struct CallbackRecarSolution
        {
            /// <summary>
            /// Carries back the state value the client gave at registration.
            /// </summary>
            public IntPtr State;
            public int CameraId;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Number;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string NumberType;
            /// <summary>
            /// Whole seconds since the Unix epoch in UTC, taken from the best frame's time stamp.
            /// </summary>
            public long TimeStamp;
            public int MovementDirection;
        }

        /// <summary>
        /// Native callbacks in registration order. Duplicates are kept and each one is called, and
        /// no entry is ever removed.
        /// </summary>
        private readonly List<CallbackItem> _callbackItems = new List<CallbackItem>();

        private struct CallbackItem
        {
            public readonly RecognizedCallback Callback;
            public readonly long State;

            public CallbackItem(RecognizedCallback callback, long state)
            {
                this.Callback = callback;
                this.State = state;     
            }
        }

        /// <summary>
        /// Raised once per recognition after all native callbacks, with a new RecarSolution.
        /// </summary>
        [method: ComVisible(true)]
        public event NumberRecognizedHandler NumberRecognized;

        #endregion

        public bool UseIntegratedLogSubsystem
        {
            get
            {
                return this._initializationParameters.UseIntegratedLogSubsystem;
            }
            set
            {
                // This and the other initialization setters throw once the core has been created,
                // since the parameters have already been handed to it.
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.UseIntegratedLogSubsystem = value;
            }
        }

        public string LogDirectory
        {
            get
            {
                return this._initializationParameters.LogDirectory;
            }
            set
            {
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.LogDirectory = value;
            }
        }

        public string ConfigFilename
        {
            get
            {
                return this._initializationParameters.ConfigFilename;
            }
            set
            {
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.ConfigFilename = value;    
            }
        }

        public int VideoProcessChannelCount
        {
            get
            {
                return this._initializationParameters.VideoProcessChannelCount;
            }
            set
            {
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.VideoProcessChannelCount = value;
            }
        }

        public int VideoOnlyViewChannelCount
        {
            get
            {
                return this._initializationParameters.VideoOnlyViewChannelCount;
            }
            set
            {
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.VideoOnlyViewChannelCount = value;
            }
        }

        public bool ConvertPlateToCapsLatin
        {
            get
            {
                return this._initializationParameters.ConvertPlateToCapsLatin;
            }
            set
            {
                Verify.State.IsTrue(this._core == null, "Нельзя менять параметр после инициализации ядра.");
                this._initializationParameters.ConvertPlateToCapsLatin = value;
            }
        }

        /// <summary>
        /// Not locked after Initialize. The value is read at every recognition, and it is written
        /// to and read from the settings file.
        /// </summary>
        public bool ImageStorageEnabled { get; set; }

        public string ImageStoragePath { get; set; }

        public Settings Settings
        {
            get
            {
                return this._core.Settings;
            }
        }

        [ComVisible(true)]
        public void Dispose()
        {
            // Settings are saved before the windows are closed because each window writes its own
            // configuration into the file.
            if (this._core != null &&
                this._initializationParameters.AutoSaveConfiguration)
            {
                this.SaveSettings();
            }

            // Close and Dispose errors are swallowed per window, so one failing window does not
            // stop the rest or the core's disposal.
            foreach (var form in this._videoForms)
            {
                try
                {
                    form.Close();
                    form.Dispose();
                }
                catch
                {
                }
            }

            this._videoForms.Clear();
            if (this._logForm != null)
            {
                try
                {
                    this._logForm.Close();
                    this._logForm.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this._logForm = null;
                }
            }

            // The core is disposed last. A second Dispose finds _core null, an empty window list
            // and no log window, so it does nothing further.
            if (this._core != null)
            {
                this._core.Dispose();
                this._core = null;
            }
        }

        #region Registering callback

        [ComVisible(true)]
        public void RegisterNumberRecognizedCallback(long callback, long state)
        {
            // Turns the native address into a managed delegate, so the address must point to a
            // stdcall function matching RecognizedCallback.
            var d = (RecognizedCallback)Marshal.GetDelegateForFunctionPointer(new IntPtr(callback), typeof(RecognizedCallback));
            this._callbackItems.Add(new CallbackItem(d, state));
        }
        #endregion

        #region Methods

        [ComVisible(true)]
        public void Initialize()
        {
            try
            {
                this._core = new VideoCore(this._initializationParameters);
                this._core.NumberRecognized += this.CoreNumberRecognized;
                this._core.Initialize();
                // Registering the provider is what lets SetVideoSource and the channel wrapper's
                // SetVideoSource find a dispatch source.
                this._core.VideoManager.RegisterVideoSourceProvider(this._videoProvider);
                // If the windows were hidden before Initialize, none are created here; a later
                // SetVideoFormsVisible(true) creates them.
                if (this._videoFormsIsVisibled)
                {
                    foreach (var channel in this._core.Channels)
                    {
                        VideoChannelForm form = new VideoChannelForm(channel);
                        this._videoForms.AddLast(form);
                        form.Show();
                    }

                    this._videoFormsIsCreated = true;
                }
            }
            catch (Exception exception)
            {
                Log.Error("Initialize core failed.", exception);

                // A partly built core is disposed and cleared, so later calls fail in
                // CheckInitialized and Initialize can be tried again.
                if (this._core != null)
                {
                    this._core.Dispose();
                    this._core = null;
                }

                try
                {
                    // Show is modeless, and the form disposes itself when the user closes it; the
                    // error is still rethrown to the caller.
                    ExceptionForm errorForm = new ExceptionForm(exception);
                    errorForm.Show();
                }
                catch (Exception formException)
                {
                    Log.Error("Форма с ошибкой не может быть показана.", formException);
                }

                // A bare throw keeps the original exception and stack for the COM caller.
                throw;
            }

            // Loading runs after the windows exist so that each window can restore its own
            // configuration from the file.
            if (this._initializationParameters.AutoSaveConfiguration)
            {
                this.LoadSettings();
            }
        }

        [ComVisible(true)]
        public void Start()
        {
            this.CheckInitialized();
            this._core.Start();
        }

        [ComVisible(true)]
        public void Stop()
        {
            this.CheckInitialized();
            this._core.Stop();
        }

        [ComVisible(true)]
        public IVideoChannel GetVideoChannel(int channel)
        {
            this.CheckInitialized();

            // A new wrapper is created on every call, and GetChannel decides what happens for an
            // unknown number.
            return new VideoChannel(this._core, this._core.GetChannel(channel));
        }

        [ComVisible(true)]
        public bool VideoChannelExists(int channel)
        {
            this.CheckInitialized();

            return this._core.ChannelExists(channel);
        }

        [ComVisible(true)]
        public void SetVideoSource(int channel)
        {
            this.CheckInitialized();

            // Picks the first source whose provider is of the dispatch provider type. If there is
            // none, null is passed to the channel.
            var source = this._core.VideoManager.VideoSources.FirstOrDefault(vs => vs.Provider is VideoSourceProvider);

            this._core.GetChannel(channel).SetVideoSource(source);
        }

        [ComVisible(true)]
        public IManualVideoRecordInfo StartVideoRecord(int channel, string filename, int fps = 25)
        {
            this.CheckInitialized();
            Recar2.DVR.VideoCompression.ManualVideoRecordInfo recordInfo = this._core.StartVideoRecord(channel, filename, fps);
            // Returns null rather than throwing when the core starts no recording.
            return recordInfo != null ? new ManualVideoRecordInfo(this._core, recordInfo) : null;
        }

        [ComVisible(true)]
        public void SetMotionState(int channel, bool val)
        {
            this.CheckInitialized();
            this._core.GetChannel(channel).SetMotionState(val);
        }

        [ComVisible(true)]
        public void MakeImageSnapshot(int channel, string filename)
        {
            this.CheckInitialized();
            // Goes through SaveMatrix: an empty frame or a write error yields no file and no
            // exception, and the extension chooses BMP or JPEG.
            SaveMatrix(filename, this._core.GetChannel(channel).GetCurrentMatrixSnapshot());
        }

        [ComVisible(true)]
        public void DispatchVideoFrame(int channel, int format, long data, int stride, int width, int height)
        {
            this.CheckInitialized();

            var dispatchSource = this._core.GetChannel(channel).VideoSource as DispatchVideoSource;

            // Throws here, whereas the channel wrapper's DispatchVideoFrame ignores a missing
            // dispatch source.
            if (dispatchSource == null)
            {
                throw new InvalidOperationException("{0} not connected.".FormatWith("DispatchVideoSource"));
            }

            dispatchSource.DispatchData(format, (IntPtr)data, stride, width, height);
        }

        [ComVisible(true)]
        public DialogResult ShowSetupForm()
        {
            this.CheckInitialized();

            // The setup form is modal and is disposed after it closes; its dialog result is
            // returned to the caller.
            using (SetupForm setup = new SetupForm(this._core.GetSetupControls(new HelpProvider { HelpNamespace = "recarkernel.chm" }))
                                     {
                                         Text = "Настройки ядра распознавания"
                                     })
            {
                return setup.ShowDialog();
            }
        }

        [ComVisible(true)]
        public DialogResult ShowAlgSetupForm(int channel)
        {
            this.CheckInitialized();
            return this._core.ShowAlgsSetupForm(null, this._core.GetChannel(channel));
        }

        [ComVisible(true)]
        public void ShowDVRForm()
        {
            this.CheckInitialized();
            this._core.ShowDVRForm();
        }

        [ComVisible(true)]
        public void ShowLogForm()
        {
            // Only one log window at a time; a second call does nothing while it is open.
            if (this._logForm != null && !this._logForm.IsDisposed)
            {
                return;
            }

            this._logForm = new LogForm();
            this._logForm.Show();
        }

        [ComVisible(true)]
        public void HideLogForm()
        {
            // Does nothing when no log window exists. Otherwise it disposes the window so that the
            // next ShowLogForm creates a new one.
            if (this._logForm == null)
            {
                return;
            }

            this._logForm.Dispose();
            this._logForm = null;
        }

        [ComVisible(true)]
        public void SetVideoFormsVisible(bool isVisibled)
        {
            this._videoFormsIsVisibled = isVisibled;

            // Before Initialize, only the flag is stored, and Initialize reads it to decide
            // whether to create windows.
            if (this._core == null)
            {
                return;
            }    
            
            // Existing windows are only shown or hidden. If windows were never created, true
            // creates one per channel now and false does nothing.
            if (this._videoFormsIsCreated)
            {
                foreach (var form in this._videoForms)
                {
                    form.Visible = isVisibled;
                }
            }
            else if (this._videoFormsIsVisibled)
            {
                foreach (var channel in this._core.Channels)
                {
                    VideoChannelForm form = new VideoChannelForm(channel);
                    this._videoForms.AddLast(form);
                    form.Show();
                }

                this._videoFormsIsCreated = true;
            }
        }

        [ComVisible(true)]
        public void SetVideoFormsLocked(bool value)
        {
            // Applies only to windows that exist now; windows created later do not get this
            // setting, and neither does the topmost flag below.
            foreach (var form in this._videoForms)
            {
                form.SetWindowLocked(value);
            }
        }

        [ComVisible(true)]
        public void SetVideoFormsTopMost(bool value)
        {
            foreach (var form in this._videoForms)
            {
                form.TopMost = value;
            }
        }

        [ComVisible(true)]
        public void SaveSettings()
        {
            this.CheckInitialized();

            // Writes a VideoCoreCom object holding a Parameters child, which contains the storage
            // options and each window's configuration, followed by the core's own settings.
            XmlDataFormat.SerializeTo(
                FileNameGenerator.FromAssemblyLocation(this._initializationParameters.ActualConfigFilename),
                writer =>
                    {
                        var recarDeviceStorage = writer.BeginChildObject("VideoCoreCom");
                        var comParameters = recarDeviceStorage.BeginChildObject("Parameters");
                        comParameters.WriteParameter("ImageStorageEnabled", this.ImageStorageEnabled);
                        comParameters.WriteParameter("ImageStoragePath", this.ImageStoragePath);
                        foreach (var form in this._videoForms)
                        {
                            form.SaveConfiguration(comParameters);
                        }

                        recarDeviceStorage.EndChildObject(comParameters);

                        this._core.SaveSettings(recarDeviceStorage);

                        writer.EndChildObject(recarDeviceStorage);
                    });
        }

        [ComVisible(true)]
        public void LoadSettings()
        {
            this.CheckInitialized();

            string settingsFile = FileNameGenerator.FromAssemblyLocation(this._initializationParameters.ActualConfigFilename);
            // A missing file leaves all settings unchanged, and missing VideoCoreCom or Parameters
            // nodes are skipped individually.
            if (File.Exists(settingsFile))
            {
                XmlDataFormat.DeserializeFrom(
                    settingsFile,
                    reader =>
                        {
                            var recarDeviceStorage = reader.TryGetChildStorage("VideoCoreCom");
                            if (recarDeviceStorage != null)
                            {
                                var comStorage = recarDeviceStorage.TryGetChildStorage("Parameters");
                                if (comStorage != null)
                                {
                                    // Absent values fall back to storage off and an empty path.
                                    this.ImageStorageEnabled = comStorage.TryReadParameter("ImageStorageEnabled", false);
                                    this.ImageStoragePath = comStorage.TryReadParameter("ImageStoragePath", string.Empty);
                                    foreach (var form in this._videoForms)
                                    {
                                        form.LoadConfiguration(comStorage);
                                    }
                                }

                                // Core settings are loaded even when the Parameters child is
                                // absent.
                                this._core.LoadSettings(recarDeviceStorage);
                            }
                        });
            }
        }

        [ComVisible(true)]
        public string[] GetSettingSections()
        {
            this.CheckInitialized();
            return this._core.Settings.Repository.GetNamespaces().ToArray();
        }

        [ComVisible(true)]
        public string[] GetSettingNames(string section)
        {
            this.CheckInitialized();
            // Only parameters implementing IGeneralSetting are listed; other entries in the
            // section are skipped.
            return this._core.Settings.Repository.GetParameters(section).OfType<IGeneralSetting>().Select(p => p.Name).ToArray();
        }

        [ComVisible(true)]
        public string[] GetSettingDisplayNames(string section)
        {
            this.CheckInitialized();
            return this._core.Settings.Repository.GetParameters(section).OfType<IGeneralSetting>().Select(p => p.DisplayName).ToArray();
        }

        [ComVisible(true)]
        public string GetSettingDescription(string section, string name)
        {
            this.CheckInitialized();
            // The lookup result is cast to IGeneralSetting, so an entry of another type throws
            // InvalidCastException.
            return ((IGeneralSetting)this._core.Settings.Repository[section, name]).Description;
        }

        [ComVisible(true)]
        public object GetSettingValue(string section, string name)
        {
            this.CheckInitialized();
            return ((IGeneralSetting)this._core.Settings.Repository[section, name]).GetValue();
        }

        [ComVisible(true)]
        public void SetSettingValue(string section, string name, object value)
        {
            // Arguments are checked before the initialization check, so blank names fail even
            // before Initialize.
            Verify.Argument.IsNeitherNullNorWhitespace(section, "section");
            Verify.Argument.IsNeitherNullNorWhitespace(name, "name");

            this.CheckInitialized();
            try
            {
                ((IGeneralSetting)this._core.Settings.Repository[section, name]).SetValue(value);
                // Settings are applied after every single value change.
                this._core.Settings.Apply();
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                // Any non-critical failure in the lookup, the value conversion or Apply is
                // reported as an ArgumentException on name, with the original exception as the
                // inner one.
                throw new ArgumentException("Wrong name or type setting: {0}.".FormatWith(name), "name", ex);
            }
        }

        #endregion

        #endregion

        #region Private Members

        #region Methods

        /// <summary>
        /// Never throws: an empty matrix is silently skipped, and errors are only logged; returns
        /// whether the file was written.
        /// </summary>
        internal static bool SaveMatrix(string filename, IImageMatrix matrix)
        {
            // Resets the JPEG compressor to quality 90 and makes it the default before every call,
            // even when the matrix is empty.
            RefreshMatrixCompressor();
            try
            {
                if (matrix == null || matrix.IsEmpty || matrix.Height <= 0 || matrix.Width <= 0)
                {
                    return false;
                }

                // The extension chooses the compressor. A .bmp extension in any letter case
                // selects one whose name contains bmp; any other extension selects one whose name
                // contains jpeg. For example shot.BMP is written as BMP and shot.png still gets
                // JPEG data. If no match is found, the current default stays.
                if (string.Equals(Path.GetExtension(filename), ".bmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    IMatrixCompressor compres = CompressMatrix.Compressor.InnerCompressors
                        .FirstOrDefault(c => c.Info.Name.ToLower().Contains("bmp"));
                    if (compres != null)
                    {
                        CompressMatrix.Compressor.DefaultCompressor = compres;
                    }
                }
                else
                {
                    IMatrixCompressor compres = CompressMatrix.Compressor.InnerCompressors
                        .FirstOrDefault(c => c.Info.Name.ToLower().Contains("jpeg"));
                    if (compres != null)
                    {
                        CompressMatrix.Compressor.DefaultCompressor = compres;
                    }
                }

                if (CompressMatrix.Compressor != null)
                {
                    // The default set above is shared state and stays in place for later saves
                    // until the next RefreshMatrixCompressor.
                    CompressMatrix.Compressor.SaveToFile(filename, matrix);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Save image fail.", ex);
            }

            return false;
        }

        /// <summary>
        /// Guards each core-dependent member by throwing InvalidOperationException while _core is
        /// null.
        /// </summary>
        private void CheckInitialized()
        {
            if (this._core == null)
            {
                throw new InvalidOperationException("Core not initialized.");
            }
        }

        private void CoreNumberRecognized(object sender, NumberRecognizedEventArgs args)
        {
            Log.Info("{0}: number recognized: {1}.".FormatWith(args.Channel.ChannelName, args.Number.Text));

            // The file name uses the local time of handling, not the frame's time stamp.
            var timeMark = DateTime.Now;
            var imageFileName = string.Empty;
            if (this.ImageStorageEnabled)
            {
                try
                {
                    if (!Directory.Exists(this.ImageStoragePath))
                    {
                        Directory.CreateDirectory(this.ImageStoragePath);
                    }

                    // The name joins day, month, year, hour, minute, second, plate text and the
                    // one-based channel with hyphens, without zero padding. For example, channel 0
                    // gives a trailing -1.
                    imageFileName = Path.Combine(this.ImageStoragePath, "{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}.jpg".FormatWith(
                        timeMark.Day,
                        timeMark.Month,
                        timeMark.Year,
                        timeMark.Hour,
                        timeMark.Minute,
                        timeMark.Second,
                        args.Number.Text,
                        args.Channel.Id + 1));

                    // A failed save clears the name, so subscribers see an empty ImageFileName.
                    if (!SaveMatrix(imageFileName, args.Matrix))
                    {
                        imageFileName = string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // An image that fails to save still lets callers be notified, with no path.
                    Log.Error("Error saving image.", ex);
                    imageFileName = string.Empty;
                }
            }

            { // Call callbacks
                NumberRecognizedHandler del;
                try
                {
                    // A new struct is built per callback so each one receives its own state. An
                    // exception from any callback skips the remaining callbacks and the COM event,
                    // and is only logged.
                    foreach (var callbackItem in this._callbackItems)
                    {
                        var callbackParameter = new CallbackRecarSolution
                        {
                            State = new IntPtr(callbackItem.State), 
                            CameraId = args.Channel.Id, 
                            Number = args.Number.Text,
                            NumberType = args.Number.NumberType,
                            TimeStamp = (long)(args.Number.BestFrame.TimeStamp.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds,
                            MovementDirection = (byte)args.Number.MovementDirection
                        };
                        callbackItem.Callback?.Invoke(ref callbackParameter);
                    }
                    // The event is copied to a local before the null check, so an unsubscribe
                    // between the test and the call cannot leave it null.
                    del = this.NumberRecognized;

                    if (del != null)
                    {
                        del(new RecarSolution(args, imageFileName));
                    }
                    else if (!this._callbackItems.Any())
                    {
                        // Logged only when there is neither a COM subscriber nor a native
                        // callback.
                        Log.Debug("No NumberRecognized handler registered.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(
                        "Error invoking NumberRecognized(new RecarSolution({0}, {1}, {2})).".FormatWith(
                            args.Channel.Id,
                            args.Number.Text,
                            imageFileName),
                        ex);
                }
            }
        }

        /// <summary>
        /// Перенастройка компрессора. COM-Client может не вызывать методы библиотек, требующие установки этих параметров.
        /// </summary>
        private static void RefreshMatrixCompressor()
        {
            // Quality is set only when the first compressor whose name contains jpeg is a
            // JpegCompressor; otherwise the current compressor setup is left as it is.
            var compressor = CompressMatrix.Compressor.InnerCompressors.FirstOrDefault(c => c.Info.Name.ToLower().Contains("jpeg")) as JpegCompressor;

            if (compressor != null)
            {
                compressor.QualityLevel = 90;
                CompressMatrix.Compressor.DefaultCompressor = compressor;
            }
        }

        #endregion

        #endregion
    }
}
