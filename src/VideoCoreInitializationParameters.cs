using System;
using System.Runtime.InteropServices;
using Mallenom.Verify;

namespace Recar2
{
    /// <summary>
    /// Параметры инициализации ядра для обработки видеоизображений.
    /// </summary>
    [ComVisible(false)]
    public class VideoCoreInitializationParameters : BaseCoreInitializationParameters
    {
        private int _videoProcessChannelCount;
        private int _videoOnlyViewChannelCount;

        /// <summary>
        /// Возвращает или задает значение, определяющее возможное количество каналов
        /// обработки номеров в видеопоказе.
        /// </summary>
        public Int32 VideoProcessChannelCount
        {
            get { return _videoProcessChannelCount; }
            // Accepts 0 through 16; a value outside that range throws before the field changes.
            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _videoProcessChannelCount = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение, определяющее возможное количество каналов
        /// отображения в видеопоказе.
        /// </summary>
        public Int32 VideoOnlyViewChannelCount
        {
            get { return _videoOnlyViewChannelCount; }
            // Same range as the process channel count, 0 through 16.
            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _videoOnlyViewChannelCount = value;
            }
        }

        /// <summary>
        /// When true, VideoCore.Initialize scans for video source provider assemblies before base
        /// initialization.
        /// </summary>
        public Boolean LookupVideoSources { get; set; }

        /// <summary>
        /// Defaults ask for 16 processing and 16 view channels, and video source lookup is on; the
        /// caller can change them before the core is created.
        /// </summary>
        public VideoCoreInitializationParameters()
        {
            this.VideoProcessChannelCount = 16;
            this.VideoOnlyViewChannelCount = 16;
            this.LookupVideoSources = true;
        }
    }
}
