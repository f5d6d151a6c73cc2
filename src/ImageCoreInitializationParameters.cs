/*
 * Image-core parameters that add a per-core channel count, which is 16 unless set.
 */
using System.Runtime.InteropServices;
using Mallenom.Verify;

namespace Recar2
{
    [ComVisible(false)]
    public sealed class ImageCoreInitializationParameters : BaseCoreInitializationParameters
    {
        private int _imageProcessChannelCount;

        public ImageCoreInitializationParameters()
        {
            _imageProcessChannelCount = 16;
        }

        public int ImageProcessChannelCount
        {
            get { return _imageProcessChannelCount; }
            set
            {
                // The value is checked against the bounds 0 and 16 before it is stored, so a
                // default-constructed object starts at the upper bound.
                Argument.IsInRange(0, value, 16, "value");
                _imageProcessChannelCount = value;
            }
        }
    }
}
