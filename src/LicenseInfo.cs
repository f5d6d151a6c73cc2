using System;
using Mallenom;
using Mallenom.Verify;

namespace Recar2
{
    /// <summary>
    /// Информация о лицензии.
    /// </summary>
    public sealed class LicenseInfo
    {
        /// <summary>
        /// Принадлежность плагина.
        /// </summary>
        public string Owner { get; }

        /// <summary>
        /// Количество каналов с возможностью распознавания.
        /// </summary>
        public int VideoProcessChannelCount { get; }

        /// <summary>
        /// Количество каналов только для просмотра («просмотровых» каналов).
        /// </summary>
        public int VideoOnlyViewChannelCount { get; }

        /// <summary>
        /// Количество каналов распознавания изображений.
        /// </summary>
        public int ImageProcessChannelCount { get; }

        /// <summary>
        /// Скорость канала.
        /// </summary>
        /// <remarks>
        /// Распространяется только на видоканалы, не применяется к картиночным каналам.
        /// </remarks>
        public ChannelSpeed Speed { get; }

        /// <summary>
        /// Filled once by the core from the kernel's licence constraints; the values are not
        /// checked here.
        /// </summary>
        internal LicenseInfo(
            string owner,
            int videoProcessChannelCount,
            int videoOnlyViewChannelCount,
            int imageProcessChannelCount,
            ChannelSpeed speed)
        {
            this.Owner = owner;
            this.VideoProcessChannelCount = videoProcessChannelCount;
            this.VideoOnlyViewChannelCount = videoOnlyViewChannelCount;
            this.ImageProcessChannelCount = imageProcessChannelCount;
            this.Speed = speed;
        }

        /// <summary>
        /// Возвращает строковое представление информации о лицензии.
        /// </summary>
        /// <returns>Строковое представление информации о лицензии.</returns>
        public override string ToString()
        {
            // The order in the text differs from the constructor order: image channels come before
            // view channels.
            return String.Format("owner: {0}, video process channels: {1}, image process channels: {2}, view channels: {3}, speed: {4}",
                this.Owner, this.VideoProcessChannelCount, this.ImageProcessChannelCount, this.VideoOnlyViewChannelCount, this.Speed);
        }
    }
}
