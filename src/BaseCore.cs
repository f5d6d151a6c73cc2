using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Mallenom;
using Mallenom.AppServices;
using Mallenom.AppUtility;
using Mallenom.Diagnostics;
using Mallenom.Diagnostics.Logs;
using Mallenom.Storage;
using Mallenom.Verify;
using Recar2.Controls;
using Recar2.Protection;
using Recar2.UI;
using Bmp = System.Drawing.Bitmap;

namespace Recar2
{
    /// <summary>
    /// Представляет ядро системы.
    /// </summary>
    [ComVisible(false)]
    public abstract class BaseCore : IDisposable
    {
        /// <summary>
        /// Owned by this core and released in Dispose; the internal access lets the extension
        /// classes reach kernel settings.
        /// </summary>
        internal readonly Kernel _kernel;
        private readonly BaseCoreInitializationParameters _initializationParameters;
        private readonly IProtectionService _protectionService;
        
        /// <summary>
        /// Версия сборки Recar2.Core.dll.
        /// </summary>
        public String Version
        {
            get { return new AssemblyInfo(Assembly.GetExecutingAssembly()).GetApplicationVersion(); }
        }

        /// <summary>
        /// Полная версия сборки Recar2.Core.dll.
        /// </summary>
        public String FullVersion
        {
            get { return new AssemblyInfo(Assembly.GetExecutingAssembly()).GetApplicationFullVersion(); }
        }

        /// <summary>
        /// Настройки ядра.
        /// </summary>
        public Settings Settings { get; }

        /// <summary>
        /// Информация о лицензии.
        /// </summary>
        public LicenseInfo LicenseInfo { get; set; }

        /// <summary>
        /// Возвращает абстракцию, оперирующую параметрами ядра.
        /// <para>
        /// Имеет смысл переопределять этот метод, чтобы включать в сохранение параметров
        /// настройки привзянные к ядру, но не относящиеся к ядру внешние параметры.
        /// </para>
        /// </summary>
        protected virtual BaseCoreInitializationParameters InitializationParameters
        {
            get { return this._initializationParameters; }
        }

        /// <summary>
        /// Возвращает коллекцию видоканалов.
        /// </summary>
        public IEnumerable<VideoChannel> Channels
        {
            get { return this._kernel.VideoChannels; }
        }

        /// <summary>
        /// Количество видеоканалов.
        /// </summary>
        public int ChannelCount
        {
            // Counts by enumerating the kernel's channels each time, so repeated calls are not
            // free.
            get { return this.Channels.Count(); }
        }

        /// <summary>
        /// Возвращает видеоканал с заданным номером.
        /// </summary>
        /// <param name="num"></param>
        /// <returns>Видеоканал.</returns>
        public VideoChannel GetChannel(int num)
        {
            return this._kernel.GetChannel(num);
        }

        /// <summary>
        /// Возвращает значение, указывающее, существует ли видеоканал с заданным номером.
        /// </summary>
        /// <param name="num"></param>
        /// <returns>Значение, указывающее, что видеоканал существует.</returns>
        public bool ChannelExists(int num)
        {
            return this._kernel.ChannelExists(num);
        }

        /// <summary>
        /// Инициализирует систему.
        /// </summary>
        public virtual void Initialize()
        {
            // The kernel registers channels from the licence during initialization, so an empty
            // channel list right after it is reported as a licence problem.
            this._kernel.Initialize();

            if (!this._kernel.VideoChannels.Any())
                throw new InvalidOperationException("Не зарегистрировано ни одного канала. Возможно отсутствует или поврежден файл лицензии.");
        }

        /// <summary>
        /// Сохраняет параметры ядра в файле конфигурации.
        /// </summary>
        public void SaveSettings()
        {
            // Same path rule as in LoadSettings, so a save and a later load use the same file.
            var path = FileNameGenerator.FromAssemblyLocation(this._initializationParameters.ActualConfigFilename);

            var dir = Path.GetDirectoryName(path);
            
            try
            {
                // A directory failure is only logged. The write below then fails on its own if the
                // path really is unusable.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
            catch (Exception e)
                when (!e.IsCritical())
            {
                Log.Error(string.Format("Configuration: failed to create directory '{0}' for file '{1}'.", dir, path), e);   

                //Не бросаем, возможно опечатка в имени файла, записываемого в текущую директорию.
            }

            // Writing to a side file first means a failed serialization never leaves a
            // half-written configuration in place.
            var temp = path + ".temp";
            try
            {
                XmlDataFormat.SerializeTo(temp, this.SaveSettings);

                // File.Replace swaps the files and keeps the previous configuration as a .bak
                // file. File.Move is used when there is no target yet, because File.Replace needs
                // an existing destination.
                if (File.Exists(path))
                {
                    var backup = path + ".bak";
                    File.Replace(temp, path, backup);
                }
                else
                {
                    File.Move(temp, path);
                }
            }
            finally
            {
                // After a successful replace or move the temp file is gone, so this only removes
                // leftovers from a failed write. A cleanup failure is logged and does not hide the
                // original exception.
                try
                {
                    if (File.Exists(temp))
                        File.Delete(temp);
                }
                catch (Exception e)
                    when (!e.IsCritical())
                {
                    Log.Error(string.Format("Configuration: failed to remove temporary file '{0}'.", temp), e);
                }
            }
        }

        /// <summary>
        /// Загружает параметры из файла конфигурации.
        /// </summary>
        public void LoadSettings()
        {
            var path = FileNameGenerator.FromAssemblyLocation(this._initializationParameters.ActualConfigFilename);

            // A missing file is not an error: the kernel keeps its current settings.
            if (File.Exists(path))
                XmlDataFormat.DeserializeFrom(path, this.LoadSettings);
        }

        /// <summary>
        /// Отображает форму настроек алгоритмов для канала с заданным номером.
        /// </summary>
        /// <param name="owner">
        /// Любой класс, реализующий интерфейс <see cref="IWin32Window"/>,
        /// который представляет окно верхнего уровня, имеющее отношение к диалоговому окну.
        /// </param>
        /// <param name="channelNum">
        /// Номер отображаемого канала.
        /// </param>
        /// <returns>Одно из значений перечисления <see cref="DialogResult"/>.</returns>
        public DialogResult ShowAlgSetupForm(IWin32Window owner, int channelNum = 0)
        {
            // Throws whatever GetChannel throws when no channel has this number; the default opens
            // channel 0.
            return this.GetChannel(channelNum).ShowAlgsSetupForm(owner);
        }

        /// <summary>
        /// Отображает форму настройки трансформации для заданного видеоканала.
        /// </summary>
        /// <param name="owner">
        /// любой класс, реализующий интерфейс <see cref="IWin32Window"/>,
        /// который представляет окно верхнего уровня, имеющее отношение к диалоговому окну.
        /// </param>
        /// <param name="channel">Канал, для которого настраивается алгоритм.</param>
        public void SetupTransformation(IWin32Window owner, VideoChannel channel)
        {
            Argument.IsNotNull(channel, "channel");

            channel.SetupTransformation(owner);
        }

        /// <summary>
        /// Освобождает ресурсы, приведенные во владение классом.
        /// </summary>
        public void Dispose()
        {
            // Guarded by the kernel's state, so a second Dispose call does nothing and Disposing
            // runs at most once.
            if (this._kernel.IsDisposed)
                return;

            // Derived cleanup runs while the kernel is still alive.
            this.Disposing();

            this._kernel.Dispose();
        }

        internal BaseCore(BaseCoreInitializationParameters initializationParameters, KernelInitializationParameters kernelInitializationParameters)
        {
            // Checked before anything else, so a missing native runtime fails with a clear message
            // instead of a load error inside the kernel.
            CheckVCRedist();

            // SaveTo resolves the configuration and log paths, so those must be set before the
            // kernel is created below.
            this._initializationParameters = initializationParameters ?? new BaseCoreInitializationParameters();
            this._initializationParameters.SaveTo(kernelInitializationParameters);

            _protectionService = new ProtectionService(kernelInitializationParameters.ProgramKind, false, null);
            kernelInitializationParameters.ProtectionService = _protectionService;
            
            // Cyrillic output is kept unless the caller asks for upper-case Latin plates.
            kernelInitializationParameters.DenormalizeToCyrillic = !this._initializationParameters.ConvertPlateToCapsLatin;
            
            this._kernel = new Kernel(kernelInitializationParameters) { AdvancedMode = this._initializationParameters.Advanced };

            // Settings wraps the kernel, so it can only be created after the kernel exists.
            this.Settings = new Settings(this._kernel);

            this.LicenseInfo = new LicenseInfo(
                this._kernel.Owner,
                this._kernel.LicenseConstraints.VideoProcessChannelMaxCount,
                this._kernel.LicenseConstraints.VideoViewChannelMaxCount,
                this._kernel.LicenseConstraints.ImageProcessMinDuration,
                (this._kernel.LicenseConstraints.IsFpsLimitEnabled &&
                this._kernel.LicenseConstraints.FpsLimit < 10) ? ChannelSpeed.Full : ChannelSpeed.Tenfold);

            // Logged once at construction; assigning LicenseInfo later does not log it again.
            Log.Info(string.Format("License: {0}.", this.LicenseInfo));

            LogVersion();
        }

        protected int ImageProcessMinDuration => _protectionService.ImageProcessMinDuration;

        protected TimeSpan TimeInterval => _protectionService.TimeInterval;

        protected int ImageCountLimit => _protectionService.ImageCountLimit;

        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        /// <summary>
        /// Throws a plain Exception, so callers cannot tell it apart from other failures by type.
        /// </summary>
        private static void CheckVCRedist()
        {
            if (!Mallenom.AppUtility.Software.VCRedistChecker.IsInstalled(PlatformToolset.Vc14))
                throw new Exception("Visual C++ Redistributable for Visual Studio 2015 not installed.");
        }

        private static void LogVersion()
        {
            AssemblyInfo core = new AssemblyInfo(Assembly.GetExecutingAssembly());
            Log.Info(string.Format("Core version: {0}, {1}", core.GetApplicationFullVersion(), core.CommitDate));
            Log.Info(string.Format("Core assemblies location: {0}.", 
                FileNameGenerator.FromAssemblyLocation(core.Assembly, string.Empty, string.Empty)));

            AssemblyInfo kernel = new AssemblyInfo(Assembly.GetAssembly(typeof(Kernel)));

            Log.Debug(string.Format("Kernel version: {0}.", kernel.GetApplicationFullVersion()));
        }

        /// <summary>
        /// Kernel settings are nested under a "Kernel" child node. LoadSettings reads the same
        /// name, so the two must stay in step.
        /// </summary>
        internal void SaveSettings(IObjectStorageWriter writer)
        {
            Argument.IsNotNull(writer, "writer");

            var kernelCfg = writer.BeginChildObject("Kernel");
            this._kernel.SaveConfiguration(kernelCfg);
            writer.EndChildObject(kernelCfg);
        }

        internal void LoadSettings(IObjectStorageReader reader)
        {
            Argument.IsNotNull(reader, "reader");

            // Without a "Kernel" node the kernel keeps its settings. When the node is there,
            // settings are registered again only after the kernel has loaded them.
            var kernelCfg = reader.TryGetChildStorage("Kernel");
            if (kernelCfg != null)
            {
                this._kernel.LoadConfiguration(kernelCfg);
                this.Settings.RegisterSettings();
            }
        }

        /// <summary>
        /// Выполняет задачи, определяемые приложением, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        protected virtual void Disposing()
        {
        }
    }
}
