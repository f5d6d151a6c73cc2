/*
 * Builds kernel initialization parameters for an image-only or a video-only core from its public
 * parameters. The channel counts of the other kind are zeroed, and a null argument still yields
 * parameters instead of throwing.
 */
using Mallenom;
using Mallenom.Verify;

namespace Recar2
{
    internal static class Extensions
    {
        public static KernelInitializationParameters ForKernel(this ImageCoreInitializationParameters parameters)
        {
            // Without image parameters, the image channel count keeps the kernel parameters'
            // default, and only the video counts are forced to 0.
            if (parameters == null)
                return new KernelInitializationParameters { VideoProcessChannelCount = 0, VideoOnlyViewChannelCount = 0 };
            
            return new KernelInitializationParameters
            {
                ImageProcessChannelCount = parameters.ImageProcessChannelCount,
                VideoProcessChannelCount = 0,
                VideoOnlyViewChannelCount = 0,
            };
        }

        public static KernelInitializationParameters ForKernel(this VideoCoreInitializationParameters parameters)
        {
            // Null video parameters zero only the image channels, so the video counts keep
            // whatever default the kernel parameters set.
            if (parameters == null)
                return new KernelInitializationParameters { ImageProcessChannelCount = 0 };
            
            return new KernelInitializationParameters
            {
                ImageProcessChannelCount = 0,
                VideoProcessChannelCount = parameters.VideoProcessChannelCount,
                VideoOnlyViewChannelCount = parameters.VideoOnlyViewChannelCount,
            };
        }
    }
}
