// Stand-in for the kernel's licence and dongle protection (Recar2.Protection). It always refuses:
// it reads no file, accepts no key, has no owner and licenses nothing.
using System;
using System.IO;

namespace Recar2.Protection
{
    public enum ProgramKind
    {
        Core2x32,
    }

    public interface ITrialController
    {
        Stream License { get; }
        Stream Grdvd { get; }
        byte ProductNumber { get; }
        byte ProductVersion { get; }
    }

    /// <summary>
    /// What a licence allows.
    /// </summary>
    public sealed class LicenseConstraints
    {
        public int ImageProcessChannelMaxCount { get; internal set; }
        public int VideoProcessChannelMaxCount { get; internal set; }
        public int VideoViewChannelMaxCount { get; internal set; }
        public int ImageProcessMinDuration { get; internal set; }
        public bool IsFpsLimitEnabled { get; internal set; }
        public int FpsLimit { get; internal set; }
    }

    public interface IProtectionService
    {
        string Owner { get; }
        LicenseConstraints LicenseConstraints { get; }
        int ImageProcessMinDuration { get; }
        TimeSpan TimeInterval { get; }
        int ImageCountLimit { get; }
    }

    /// <summary>
    /// Finds no licence, whatever it is given: no owner, no channel of any kind, no fps limit, no
    /// minimum duration, no image count.
    /// </summary>
    public sealed class ProtectionService : IProtectionService
    {
        public ProtectionService(ProgramKind programKind, bool useDongle, ITrialController trialController)
        {
            LicenseConstraints = new LicenseConstraints();
        }

        public string Owner
        {
            get { return null; }
        }

        public LicenseConstraints LicenseConstraints { get; }

        public int ImageProcessMinDuration
        {
            get { return 0; }
        }

        public TimeSpan TimeInterval
        {
            get { return TimeSpan.Zero; }
        }

        public int ImageCountLimit
        {
            get { return 0; }
        }
    }
}
