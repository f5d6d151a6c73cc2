/*
 * Exercises the cores end to end without a licence. ImageCore and VideoCore both fail Initialize
 * at the licence check. The image kernel then refuses images, and the video core still lists its
 * video-source providers but creates no channels. Settings saved to a config file keep a backup of
 * the previous save and load into a fresh core. The tests also check that licence info, version
 * strings and the integrated log reflect the refused licence. TempDirectory is shared with the
 * other test classes, so that each test works in its own folder.
 */
using System;
using System.IO;
using System.Linq;
using Mallenom.Diagnostics;
using Recar2.Utility;
using Xunit;

// The jobs open windows and share the process-wide log, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Recar2.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Message expected from every Initialize in these tests; ComTests compares against it too.
        /// </summary>
        internal const string LicenceMessage = "Не зарегистрировано ни одного канала. Возможно отсутствует или поврежден файл лицензии.";

        /// <summary>
        /// Each call returns a newly created folder under the system temp path, named by a new
        /// GUID, so tests don't share files or logs.
        /// </summary>
        internal static string TempDirectory()
        {
            var path = Path.Combine(Path.GetTempPath(), "recar2-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void ImageCoreStopsAtTheLicenceAndTheKernelRefusesEveryImage()
        {
            var folder = TempDirectory();
            // The saved stencil images serve as real image files for ProcessImage, and any one of
            // the PNGs will do.
            new StencilsImagesCreater().SaveImages(folder);
            var sample = Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories).First();

            using (var core = new ImageCore(new ImageCoreInitializationParameters { LogDirectory = folder }))
            {
                Assert.Equal(LicenceMessage, Assert.Throws<InvalidOperationException>(() => core.Initialize()).Message);

                // After the failed Initialize the kernel refuses the image with
                // ArgumentOutOfRangeException, and a repeat call fails the same way with the same
                // message.
                var first = Assert.Throws<ArgumentOutOfRangeException>(() => core.ProcessImage(sample));
                var second = Assert.Throws<ArgumentOutOfRangeException>(() => core.ProcessImage(sample));
                Assert.Equal(first.Message, second.Message);
            }
        }

        [Fact]
        public void VideoCoreLooksUpVideoSourcesBesideTheAssemblyThenStopsAtTheLicence()
        {
            // A copy of the core assembly is placed beside the running assembly under a file name
            // the video-source lookup picks up, and it is overwritten if left from an earlier run.
            var copy = Path.Combine(DirectoryNameGenerator.FromAssemblyLocation(), "mallenom.video.tests.dll");
            File.Copy(typeof(BaseCore).Assembly.Location, copy, true);
            try
            {
                using (var core = new VideoCore(new VideoCoreInitializationParameters { LogDirectory = TempDirectory() }))
                {
                    Assert.Equal(LicenceMessage, Assert.Throws<InvalidOperationException>(() => core.Initialize()).Message);

                    // The provider found in that copy must appear in VideoManager even though
                    // Initialize then fails.
                    Assert.Contains(core.VideoManager.VideoSources, s => s.Provider.Name == "COM-объект");
                    // Without a licence no channel is created, so channel 0 does not exist.
                    Assert.Empty(core.Channels);
                    Assert.False(core.ChannelExists(0));
                }
            }
            finally
            {
                // Deleted in finally so the copy does not stay behind for later lookups, even when
                // an assertion fails.
                File.Delete(copy);
            }
        }

        [Fact]
        public void SavedSettingsKeepABackupAndLoadIntoAnotherCore()
        {
            // The config name is relative, and FileNameGenerator resolves it against the assembly
            // location, which is where SaveSettings writes.
            var name = Path.Combine("test-configs", Guid.NewGuid().ToString("N") + ".cfg");
            var path = FileNameGenerator.FromAssemblyLocation(name);
            var parameters = new ImageCoreInitializationParameters { ConfigFilename = name, LogDirectory = TempDirectory() };

            using (var core = new ImageCore(parameters))
            {
                core.Settings.Models[0].Stencils[1].IsUsed = false;
                // The first save writes a Kernel element, and with no earlier file it makes no
                // backup.
                core.SaveSettings();
                Assert.Contains("<Kernel>", File.ReadAllText(path));
                Assert.False(File.Exists(path + ".bak"));

                core.Settings.Models[0].IsUsed = false;
                // A second save over an existing file keeps the previous contents as the path with
                // .bak appended.
                core.SaveSettings();
                Assert.True(File.Exists(path + ".bak"));
            }

            // Loading a config file that does not exist leaves the defaults, in which the first
            // model is in use.
            using (var core = new ImageCore(new ImageCoreInitializationParameters { ConfigFilename = name + ".missing", LogDirectory = TempDirectory() }))
            {
                core.LoadSettings();
                Assert.True(core.Settings.Models[0].IsUsed);
            }

            // A fresh core over the same file gets both changes back, while stencil 0, never
            // touched, stays in use.
            using (var core = new ImageCore(parameters))
            {
                core.LoadSettings();
                Assert.False(core.Settings.Models[0].IsUsed);
                Assert.False(core.Settings.Models[0].Stencils[1].IsUsed);
                Assert.True(core.Settings.Models[0].Stencils[0].IsUsed);
            }
        }

        [Fact]
        public void LicenceInfoShowsTheRefusedLicenceAndVersionsAreRevs()
        {
            using (var core = new ImageCore(new ImageCoreInitializationParameters { LogDirectory = TempDirectory() }))
            {
                // With the licence refused, the licence info has no owner and zero channels of
                // each kind.
                Assert.Null(core.LicenseInfo.Owner);
                Assert.Equal(0, core.LicenseInfo.VideoProcessChannelCount + core.LicenseInfo.VideoOnlyViewChannelCount + core.LicenseInfo.ImageProcessChannelCount);

                // Version is the four Rev parts joined by dots, and FullVersion appends "-"
                // Configuration "+" Hash. For example, Rev parts 1, 2, 3 and 4 would give 1.2.3.4.
                var version = string.Join(".", Rev.Major, Rev.Minor, Rev.Build, Rev.Revision);
                Assert.Equal(version, core.Version);
                Assert.Equal(version + "-" + Rev.Configuration + "+" + Rev.Hash, core.FullVersion);
            }
        }

        [Fact]
        public void IntegratedLogWritesTheCoreRecordsToTheLogDirectory()
        {
            var logs = TempDirectory();
            // Creating and disposing the core is enough for it to write its licence and version
            // records.
            using (new ImageCore(new ImageCoreInitializationParameters { LogDirectory = logs }))
            {
            }

            // The text of all files in the folder is joined, since the test does not fix the log
            // file name.
            var text = string.Concat(Directory.GetFiles(logs).Select(File.ReadAllText));
            Assert.Contains("License: ", text);
            Assert.Contains("Core version: ", text);
        }
    }
}
