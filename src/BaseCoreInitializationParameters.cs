using System;
using System.IO;
using System.Runtime.InteropServices;
using Mallenom.AppServices;
using Recar2.Protection;
using System.Linq;

namespace Recar2
{
    /// <summary>
    /// Параметры инициализации <see cref="BaseCore"/>.
    /// </summary>
    [ComVisible(false)]
    public class BaseCoreInitializationParameters
    {
        /// <summary>
        /// Каталог логов.
        /// </summary>
        public string LogDirectory { get; set; }

        /// <summary>
        /// Имя конфигурационного файла. Если задается относительный путь, то путь задается относительно расположения сборки.
        /// </summary>
        public String ConfigFilename { get; set; }

        /// <summary>
        /// Path actually used for the configuration, resolved by SaveTo; it stays null until SaveTo
        /// runs.
        /// </summary>
        internal String ActualConfigFilename { get; private set; }

        /// <summary>
        /// Имя файла дополнительных лицензий.
        /// </summary>
        public String LicenseFileLocation { get; set; }

        /// <summary>
        /// Возвращает или задает значение, определяющее режим работы ядра без ограничения по времени (только для локальной версии)
        /// </summary>
        public Boolean Advanced { get; set; }

        /// <summary>
        /// Возвращает или задает значение, определяющее необходимость преобразования номера в заглавные латинские символы
        /// </summary>
        public Boolean ConvertPlateToCapsLatin { get; set; }

        /// <summary>
        /// Определяет использовать ли интегрированную подсистему
        /// логгирования для записи логов.
        /// </summary>
        public bool UseIntegratedLogSubsystem { get; set; }= true;

        internal bool AutoSaveConfiguration { get; set;  } = true;

        /// <summary>
        /// Internal constructor, so outside code builds derived parameter types rather than this
        /// base type.
        /// </summary>
        internal BaseCoreInitializationParameters()
        {
        }

        internal void SaveTo(KernelInitializationParameters parameters)
        {
            // Registers the configs and logs directories of the application profile; both are used
            // below as fallbacks.
            IApplicationProfileRoot profile = new ApplicationProfileService("Mallenom", "Recar2.Core").GetRoot();
            profile.RegisterDirectory("configs", ApplicationProfileDirectoryUsage.Configs);
            profile.RegisterDirectory("logs", ApplicationProfileDirectoryUsage.Logs);

            // A null or blank name falls back to "recar2.cfg" in the profile's configs directory.
            this.ActualConfigFilename = this.ConfigFilename;
            if (string.IsNullOrWhiteSpace(this.ActualConfigFilename))
            {
                IApplicationProfileDirectory configsDir = profile.Directories
                    .First(d => d.Usage == ApplicationProfileDirectoryUsage.Configs);
                configsDir.EnsureExists();

                this.ActualConfigFilename = Path.Combine(configsDir.FullPath, "recar2.cfg");
            }

            // A relative name is resolved against the assembly location, not against the current
            // working directory.
            if (!Path.IsPathRooted(this.ActualConfigFilename))
                this.ActualConfigFilename = Mallenom.Diagnostics.FileNameGenerator.FromAssemblyLocation(this.ActualConfigFilename);

            // The program kind is fixed here and is not taken from the caller.
            parameters.ProgramKind = ProgramKind.Core2x32;
            parameters.LicenseFileLocation = this.LicenseFileLocation;

            parameters.UseIntegratedLogSubsystem = this.UseIntegratedLogSubsystem;
            parameters.LogDirectory = this.LogDirectory;
            // A null or blank log directory falls back to the profile's logs directory, which is
            // created if missing.
            if (string.IsNullOrWhiteSpace(parameters.LogDirectory))
            {
                IApplicationProfileDirectory logsDir = profile.Directories
                    .First(d => d.Usage == ApplicationProfileDirectoryUsage.Logs);
                logsDir.EnsureExists();

                parameters.LogDirectory = logsDir.FullPath;
            }
        }
    }
}
