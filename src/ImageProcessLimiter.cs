/*
 * Limits how many images may be processed within a fixed time window; each CanProcessed call
 * spends one unit of the window's quota.
 */
using System;

namespace Recar2
{
    internal sealed class ImageProcessLimiter
    {
        private readonly TimeSpan _timeInterval;
        private readonly int _imageCount;

        private DateTime _beginInterval;
        private int _remainingImageCount;

        public ImageProcessLimiter(TimeSpan timeInterval, int imageCount)
        {
            _timeInterval = timeInterval;
            _imageCount = imageCount;
            _beginInterval = DateTime.MinValue;
        }

        public bool CanProcessed(DateTime now)
        {
            // An image count of zero turns the limit off.
            if (this._imageCount == 0)
            {
                return true;
            }
            
            if (_beginInterval == DateTime.MinValue || now >= _beginInterval + _timeInterval)
            {
                _beginInterval = now;
                _remainingImageCount = _imageCount;
            }

            // Example: with a count of 3 and an interval of 1 s, calls at 0.0, 0.1, 0.2 and 0.3 s
            // return true, true, true, false, and a call at 1.0 s starts a new full window.
            _remainingImageCount--;

            return _remainingImageCount >= 0;
        }
    }
}
