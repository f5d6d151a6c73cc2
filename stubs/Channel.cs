// Stand-in for the kernel's channel side: video channels, their process unit, algorithms and
// settings (Recar2, Recar2.Algorithms, Recar2.RFM), decisions and frames, DVR records, the display
// controllers (Recar2.UI) and the frame image control (Mallenom.Windows.Forms). Only a licensed
// channel reaches them, and the stand-in protection licenses none: they are plain members, abstract
// where a body would need the recognition engine.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Imaging;
using Mallenom.Setup.Settings;
using Mallenom.Video;
using Recar2.Algorithms;
using Recar2.RFM;
using Recar2.UI;

namespace Recar2
{
    public enum ChannelIntend
    {
        ImageProcessChannel,
        VideoProcessChannel,
        VideoViewChannel,
        StencilPlateChannel,
    }

    public enum ChannelMode
    {
        Image,
        Video,
    }

    public interface IVideoChannel
    {
        int Id { get; }
        string ChannelName { get; }
    }

    public abstract class VideoChannel : IVideoChannel
    {
        public int Id { get; protected set; }
        public string ChannelName { get; protected set; }
        public ChannelIntend Intended { get; protected set; }
        public ChannelMode Mode { get; protected set; }
        public ProcessRfmUnit ProcessUnit { get; protected set; }
        public IEnumerable<VideoProcessAlgorithm> VideoProcessAlgorithms { get; protected set; }
        public bool IsWorking { get; protected set; }
        public bool IsProcess { get; set; }
        public IVideoSource VideoSource { get; protected set; }
        public VideoSourceInfo VideoSourceInfo { get; protected set; }

        public abstract IEnumerable<Decision> ProcessImage(IImageMatrix matrix);
        public abstract void Start();
        public abstract void Stop();
        public abstract void SetMotionState(bool state);
        public abstract void SetVideoSource(VideoSourceInfo source);
        public abstract void SetVideoSource(IVideoSourceProvider provider);
        public abstract IImageMatrix GetCurrentMatrixSnapshot();
        public abstract DialogResult ShowAlgsSetupForm(IWin32Window owner);
        public abstract void SetupTransformation(IWin32Window owner);
        public abstract CaptureAreaAndPlateSizeSetupContext CreateDefaultCaptureAreaAndPlateSizeSetupContext();
        public abstract DialogResult SetupCaptureAreaAndPlateSize(CaptureAreaAndPlateSizeSetupContext context, IWin32Window owner);
    }

    public sealed class VideoProcessAlgorithm
    {
        public object Processor { get; set; }
    }
}

namespace Recar2.Algorithms
{
    public enum ZoneSearchMethod { Default }

    public enum MotionDetectMethod { Default }

    public enum BlockByPrevDecisionMode { Default }

    public sealed class Plate
    {
        public string Number { get; set; }
        public object Stencil { get; set; }
    }

    public interface IFrameInfo
    {
        DateTime TimeStamp { get; }
    }

    public sealed class FrameInfo : IFrameInfo
    {
        public DateTime TimeStamp { get; set; }
        public IImageMatrix ColorMatrix { get; set; }
        public IImageMatrix GrayMatrix { get; set; }
    }

    public sealed class Decision
    {
        public Plate Plate { get; set; }
        public Rectangle PlateZone { get; set; }
        public IFrameInfo BestFrame { get; set; }
        public IEnumerable<IFrameInfo> Frames { get; set; }
        public double Estimate { get; set; }
        public bool IsBlocked { get; set; }

        /// <summary>
        /// Of the library's own MovementDirection, which the kernel's assembly can't name.
        /// </summary>
        public dynamic MovementDirection { get; set; }
    }

    public sealed class RecognizedEventArgs : EventArgs
    {
        public IVideoChannel Channel { get; set; }
        public Decision Decision { get; set; }
    }

    public sealed class MotionDetectedEventArgs : EventArgs
    {
        public IVideoChannel Channel { get; set; }
    }

    public struct Cropping
    {
        public Cropping(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public sealed class ConvenientMatrixPreparationConfiguration
    {
        public static readonly ConvenientMatrixPreparationConfiguration Defaults = new ConvenientMatrixPreparationConfiguration();

        public RectangleF RealZone1 { get; set; }
        public RectangleF RealZone2 { get; set; }
        public Cropping ProcessArea { get; set; }
        public Cropping Roi { get; set; }
        public bool IsProcessAllMatrixes { get; set; }

        public ConvenientMatrixPreparationConfiguration Clone()
        {
            return (ConvenientMatrixPreparationConfiguration)MemberwiseClone();
        }

        public void SetDefaults()
        {
            RealZone1 = Defaults.RealZone1;
            RealZone2 = Defaults.RealZone2;
            ProcessArea = Defaults.Roi;
            IsProcessAllMatrixes = Defaults.IsProcessAllMatrixes;
        }
    }

    public sealed class ConvenientMatrixPreparationAlgorithm
    {
        public ConvenientMatrixPreparationConfiguration Configuration { get; set; }
    }

    public sealed class ConvenientMatrixPreparation
    {
        public ConvenientMatrixPreparationAlgorithm Algorithm { get; set; }

        public ConvenientMatrixPreparationConfiguration Configuration
        {
            get { return Algorithm.Configuration; }
        }
    }

    public sealed class RecogStencilAlg
    {
        public RecogStencilAlgSettings.AlgorithmVersion Version { get; set; }
        public ZoneSearchMethod ZoneSearchMethod { get; set; }
    }

    public sealed class MotionDetectionAlg
    {
        public double CoefMinThreshold { get; set; }
        public double CoefMaxThreshold { get; set; }
    }

    public sealed class DecisionAlg
    {
        public TimeSpan DecisionTimeout { get; set; }
        public int MinDecisionFrames { get; set; }
        public int MaxAllowedUnrecognizedChars { get; set; }
        public bool MakeUnrecogDecisionByMotion { get; set; }
        public int MinUnrecogDecisionFrames { get; set; }
        public int FrameNumberFromDetectMotion { get; set; }
    }

    public sealed class DecisionAlgAdapter
    {
        public DecisionAlg Algorithm { get; set; }
    }

    public sealed class DirectionalDecisionBlocker
    {
        public bool BlockUp { get; set; }
        public bool BlockDown { get; set; }
        public bool BlockUndefined { get; set; }
    }

    public sealed class DuplicateDecisionBlocker
    {
        public BlockByPrevDecisionMode BlockByPrevDecisionMode { get; set; }
    }

    public sealed class AlgorithmCollection : List<object>
    {
        public object RecognitionAlgorithm { get; set; }
    }
}

namespace Recar2.RFM
{
    public sealed class ProcessRfmUnit
    {
        public AlgorithmCollection Algorithms { get; set; }
        public ConvenientMatrixPreparation ConvenientMatrixPreparation { get; set; }
        public object DecisionAlg { get; set; }
        public object MotionDetectAlg { get; set; }
        public TimeSpan DecisionKeepTimeout { get; set; }
        public DirectionalDecisionBlocker DirectionalDecisionBlocker { get; set; }
        public DuplicateDecisionBlocker DuplicateDecisionBlocker { get; set; }
        public int FrameQueueSize { get; set; }
        public MotionDetectMethod MotionDetectMethod { get; set; }
        public ZoneSearchMethod ZoneSearchMethod { get; set; }
    }

    public sealed class ProcessRfmUnitConfiguration
    {
        public ProcessRfmUnitConfiguration(ChannelMode mode, object source)
        {
        }

        public EnumSetting<MotionDetectMethod> MotionDetectMethod { get; } = new EnumSetting<MotionDetectMethod>("MotionDetectMethod", "MotionDetectMethod", default(MotionDetectMethod));
        public IntegerSetting<int> FrameQueueSize { get; } = new IntegerSetting<int>(null, "FrameQueueSize", "FrameQueueSize", SettingCategory.Default, false, "{0}", 0, int.MaxValue, 1, 0);
        public EnumSetting<BlockByPrevDecisionMode> BlockByPrevDecisionMode { get; } = new EnumSetting<BlockByPrevDecisionMode>("BlockByPrevDecisionMode", "BlockByPrevDecisionMode", default(BlockByPrevDecisionMode));
        public TimeSpanSetting DecisionKeepTimeout { get; } = new TimeSpanSetting(null, "DecisionKeepTimeout", "DecisionKeepTimeout", SettingCategory.Default, false, TimeSpan.Zero);
        public BooleanSetting BlockUp { get; } = new BooleanSetting(null, "BlockUp", "BlockUp", SettingCategory.Default, false, "{0}", false);
        public BooleanSetting BlockDown { get; } = new BooleanSetting(null, "BlockDown", "BlockDown", SettingCategory.Default, false, "{0}", false);
        public BooleanSetting BlockUndefined { get; } = new BooleanSetting(null, "BlockUndefined", "BlockUndefined", SettingCategory.Default, false, "{0}", false);
    }

    public sealed class MotionDetectionAlgSettings
    {
        public MotionDetectionAlgSettings(ChannelMode mode)
        {
        }

        public DoubleSetting CoefMinThreshold { get; } = new DoubleSetting(null, "CoefMinThreshold", "CoefMinThreshold", SettingCategory.Default, false, "{0}", 0, 1, 0.01, 0);
        public DoubleSetting CoefMaxThreshold { get; } = new DoubleSetting(null, "CoefMaxThreshold", "CoefMaxThreshold", SettingCategory.Default, false, "{0}", 0, 1, 0.01, 0);
    }

    /// <summary>
    /// The decision algorithm's parameters as settings; Fetch reads them from an algorithm and Apply
    /// writes them to one.
    /// </summary>
    public sealed class DecisionAlgSettings
    {
        public DecisionAlgSettings(ChannelMode mode)
        {
        }

        public TimeSpanSetting DecisionTimeout { get; } = new TimeSpanSetting(null, "DecisionTimeout", "DecisionTimeout", SettingCategory.Default, false, TimeSpan.Zero);
        public IntegerSetting MinDecisionFrames { get; } = Integer("MinDecisionFrames");
        public IntegerSetting MaxAllowedUnrecognizedChars { get; } = Integer("MaxAllowedUnrecognizedChars");
        public BooleanSetting MakeUnrecogDecisionByMotion { get; } = new BooleanSetting(null, "MakeUnrecogDecisionByMotion", "MakeUnrecogDecisionByMotion", SettingCategory.Default, false, "{0}", false);
        public IntegerSetting MinUnrecogDecisionFrames { get; } = Integer("MinUnrecogDecisionFrames");
        public IntegerSetting FrameNumberFromDetectMotion { get; } = Integer("FrameNumberFromDetectMotion");

        public IEnumerable<INamedParameter> Settings
        {
            get
            {
                return new INamedParameter[] { DecisionTimeout, MinDecisionFrames, MaxAllowedUnrecognizedChars,
                    MakeUnrecogDecisionByMotion, MinUnrecogDecisionFrames, FrameNumberFromDetectMotion };
            }
        }

        public void Fetch(DecisionAlg algorithm)
        {
            DecisionTimeout.Value = algorithm.DecisionTimeout;
            MinDecisionFrames.Value = algorithm.MinDecisionFrames;
            MaxAllowedUnrecognizedChars.Value = algorithm.MaxAllowedUnrecognizedChars;
            MakeUnrecogDecisionByMotion.Value = algorithm.MakeUnrecogDecisionByMotion;
            MinUnrecogDecisionFrames.Value = algorithm.MinUnrecogDecisionFrames;
            FrameNumberFromDetectMotion.Value = algorithm.FrameNumberFromDetectMotion;
        }

        public void Apply(DecisionAlg algorithm)
        {
            algorithm.DecisionTimeout = DecisionTimeout.Value;
            algorithm.MinDecisionFrames = MinDecisionFrames.Value;
            algorithm.MaxAllowedUnrecognizedChars = MaxAllowedUnrecognizedChars.Value;
            algorithm.MakeUnrecogDecisionByMotion = MakeUnrecogDecisionByMotion.Value;
            algorithm.MinUnrecogDecisionFrames = MinUnrecogDecisionFrames.Value;
            algorithm.FrameNumberFromDetectMotion = FrameNumberFromDetectMotion.Value;
        }

        public void SetDefaults()
        {
            DecisionTimeout.SetDefault();
            MinDecisionFrames.SetDefault();
            MaxAllowedUnrecognizedChars.SetDefault();
            MakeUnrecogDecisionByMotion.SetDefault();
            MinUnrecogDecisionFrames.SetDefault();
            FrameNumberFromDetectMotion.SetDefault();
        }

        private static IntegerSetting Integer(string name)
        {
            return new IntegerSetting(null, name, name, SettingCategory.Default, false, "{0}", 0, int.MaxValue, 1, 0);
        }
    }

    public sealed class RecogStencilAlgSettings
    {
        public enum AlgorithmVersion
        {
            Base,
            PreLocalization,
            Lite,
        }

        public RecogStencilAlgSettings(ChannelMode mode)
        {
        }

        public EnumSetting<ZoneSearchMethod> ZoneSearchMethod { get; } = new EnumSetting<ZoneSearchMethod>("ZoneSearchMethod", "ZoneSearchMethod", default(ZoneSearchMethod));
        public EnumSetting<AlgorithmVersion> Version { get; } = new EnumSetting<AlgorithmVersion>("Version", "Version", AlgorithmVersion.Base);

        public void Apply(RecogStencilAlg algorithm)
        {
            algorithm.ZoneSearchMethod = ZoneSearchMethod.Value;
            algorithm.Version = Version.Value;
        }
    }
}

namespace Recar2.DVR.VideoCompression
{
    public sealed class ManualVideoRecordInfo
    {
        public int ChannelId { get; set; }
        public string FileName { get; set; }
        public bool Stopped { get; set; }
    }
}

namespace Recar2.UI
{
    public sealed class CaptureAreaAndPlateSizeSetupContext
    {
        public IImageSourceFactory[] ImageSourceFactories { get; set; }
    }

    public sealed class FrameImageVideoDisplayController : IDisposable
    {
        public FrameImageVideoDisplayController(Mallenom.Windows.Forms.FrameImage image)
        {
            Image = image;
        }

        public Mallenom.Windows.Forms.FrameImage Image { get; }
        public VideoChannel VideoChannel { get; set; }
        public bool ShowContextMenu { get; set; }
        public bool ShowVideoStream { get; set; }
        public bool ShowChannelName { get; set; }
        public bool ShowImageContrast { get; set; }
        public Rectangle ImageContrastBounds { get; set; }
        public bool ShowRecognitionStage { get; set; }
        public bool ShowMotionData { get; set; }
        public bool ShowRecognizedNumber { get; set; }
        public OverlayVisibility VideoSourceWidgetsVisibility { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class ImageVideoDisplayController
    {
        public ImageVideoDisplayController(Mallenom.Imaging.Image image)
        {
            Image = image;
        }

        public Mallenom.Imaging.Image Image { get; }
        public VideoChannel VideoChannel { get; set; }
    }
}

namespace Mallenom.Imaging
{
    public interface IImageSourceFactory
    {
    }

    public sealed class ImageMatrixAsImageSourceFactory : IImageSourceFactory
    {
        public ImageMatrixAsImageSourceFactory(IImageMatrix matrix)
        {
            Matrix = matrix;
        }

        public IImageMatrix Matrix { get; }
    }
}

namespace Mallenom.Windows.Forms
{
    public enum ImageSizeMode
    {
        Normal,
        ZoomToFit,
    }

    public class FrameImage : Control
    {
        public bool FastDraw { get; set; }
        public ImageSizeMode SizeMode { get; set; }
        public bool DoubleBuffer { get; set; }
        public bool FPSVisible { get; set; }
    }
}
