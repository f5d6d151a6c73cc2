using System;
using System.Runtime.InteropServices;
using Mallenom.Verify;

namespace Recar2
{
    [ComVisible(false)]
    public sealed class VideoCoreInitializationParameters : BaseCoreInitializationParameters
    {
        private int _videoProcessChannelCount;
        private int _videoOnlyViewChannelCount;

        /// <summary>
        /// Both channel counts default to the upper limit of 16, and video source lookup is on
        /// unless turned off.
        /// </summary>
        public VideoCoreInitializationParameters()
        {
            _videoProcessChannelCount = 16;
            _videoOnlyViewChannelCount = 16;
            LookupVideoSources = true;
        }

        public int VideoProcessChannelCount
        {
            get { return _videoProcessChannelCount; }
            // Accepts 0 through 16; a value outside that range throws before the field changes.
            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _videoProcessChannelCount = value;
            }
        }

        public int VideoOnlyViewChannelCount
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
    }
}
