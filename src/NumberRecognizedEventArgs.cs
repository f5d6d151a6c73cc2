/*
 * Event data that pairs the video channel with the recognized number; both are required to be
 * non-null.
 */
using System;
using System.Runtime.InteropServices;
using Mallenom.Imaging;
using Recar2.Algorithms;

namespace Recar2
{
    [ComVisible(false)]
    public sealed class NumberRecognizedEventArgs : EventArgs
    {
        public NumberRecognizedEventArgs(IVideoChannel channel, ExtPlateNumber number)
        {
            Mallenom.Verify.Argument.IsNotNull(channel, "channel");
            Mallenom.Verify.Argument.IsNotNull(number, "number");

            Channel = channel;
            Number = number;
        }

        public IVideoChannel Channel { get; private set; }

        public ExtPlateNumber Number { get; private set; }

        public IImageMatrix Matrix
        {
            // Prefers the best frame's color matrix and falls back to the gray one, giving null
            // when there is no best frame. BestFrame is cast to FrameInfo, so any other frame type
            // throws InvalidCastException.
            get { return Number.BestFrame == null ? null : ((FrameInfo)Number.BestFrame).ColorMatrix ?? ((FrameInfo)Number.BestFrame).GrayMatrix; }
        }
    }
}
