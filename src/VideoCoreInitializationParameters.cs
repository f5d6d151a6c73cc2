using System;
using System.Runtime.InteropServices;

namespace Recar2
{
    /// <summary>
    /// Параметры инициализации ядра для обработки видеоизображений.
    /// </summary>
    [ComVisible(false)]
    public class VideoCoreInitializationParameters : BaseCoreInitializationParameters
    {
        /// <summary>
        /// Возвращает или задает значение, определяющее возможное количество каналов
        /// обработки номеров в видеопоказе.
        /// </summary>
        public Int32 VideoProcessChannelCount { get; set; }

        /// <summary>
        /// Возвращает или задает значение, определяющее возможное количество каналов
        /// отображения в видеопоказе.
        /// </summary>
        public Int32 VideoOnlyViewChannelCount { get; set; }

        /// <summary>
        /// Defaults ask for 16 processing and 16 view channels; the caller can change both before
        /// the core is created.
        /// </summary>
        public VideoCoreInitializationParameters()
        {
            this.VideoProcessChannelCount = 16;
            this.VideoOnlyViewChannelCount = 16;
        }
    }
}
