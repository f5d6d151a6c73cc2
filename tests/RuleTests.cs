/*
 * Checks smaller rules one by one. These are the fixed-window image limiter, the states and frames
 * of the dispatch video source, and a display configuration that stores only what differs from its
 * defaults. The file also covers the settings built by reflection from Setting and AlgParam
 * attributes, storages that change one member of a struct or cropping, and a read-only setting.
 * The last tests check how the config and log paths are resolved and how SaveMatrix chooses a
 * format and logs a failure. SaveToXml and the stub XmlDataFormat carry the configuration round
 * trips through a temp file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using log4net.Appender;
using Mallenom.Algorithms;
using Mallenom.Diagnostics;
using Mallenom.Imaging;
using Mallenom.Setup.Settings;
using Mallenom.Storage;
using Mallenom.Video;
using Recar2.Com;
using Recar2.UI;
using Xunit;

namespace Recar2.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ImageProcessLimiterCountsCallsInFixedWindows()
        {
            var start = new DateTime(2026, 1, 1);
            // A limit of 0 means no limit, so five calls in the same instant all pass.
            var off = new ImageProcessLimiter(TimeSpan.FromMinutes(1), 0);
            Assert.All(Enumerable.Range(0, 5), i => Assert.True(off.CanProcessed(start)));

            // A limit of 2 per one-minute window. In the window from 0 to 59 s, the calls at 0 and
            // 10 pass and those at 20 and 30 are refused. At 60 a new window starts, so 60 and 70
            // pass and 80, the third call in that window, is refused.
            var limiter = new ImageProcessLimiter(TimeSpan.FromMinutes(1), 2);
            var seconds = new[] { 0, 10, 20, 30, 60, 70, 80 };
            var passed = seconds.Select(s => limiter.CanProcessed(start.AddSeconds(s))).ToArray();
            Assert.Equal(new[] { true, true, false, false, true, true, false }, passed);
        }

        [Fact]
        public void DispatchVideoSourceStatesAndFrames()
        {
            // Start on a closed source throws, while Stop on it is ignored and the source stays
            // Closed.
            var source = new DispatchVideoSource();
            Assert.Throws<InvalidOperationException>(() => source.Start());
            source.Stop();
            Assert.Equal(VideoSourceState.Closed, source.State);
            // Open is allowed only once. After Open, Start gives Run, and Close from Run goes
            // straight back to Closed.
            source.Open();
            Assert.Throws<InvalidOperationException>(() => source.Open());
            source.Start();
            Assert.Equal(VideoSourceState.Run, source.State);
            source.Close();
            Assert.Equal(VideoSourceState.Closed, source.State);

            var times = new System.Collections.Generic.List<DateTime>();
            source.MatrixUpdated += (s, e) => times.Add(e.Time);
            // A 4 x 2 frame at 3 bytes a pixel, so 24 bytes with a stride of 12 (4 * 3). It is
            // pinned so its address stays fixed while DispatchData reads it.
            var pixels = GCHandle.Alloc(new byte[4 * 2 * 3], GCHandleType.Pinned);
            try
            {
                var before = DateTime.Now;
                // Code 1 gives a ColorMatrix, while 0 and an unlisted code such as 7 give a
                // Matrix.
                source.DispatchData(1, pixels.AddrOfPinnedObject(), 12, 4, 2);
                Assert.IsType<ColorMatrix>(source.CurrentMatrix);
                source.DispatchData(0, pixels.AddrOfPinnedObject(), 12, 4, 2);
                Assert.IsType<Matrix>(source.CurrentMatrix);
                source.DispatchData(7, pixels.AddrOfPinnedObject(), 12, 4, 2);
                Assert.IsType<Matrix>(source.CurrentMatrix);
                // Each dispatch raises MatrixUpdated once, stamped with the local time taken
                // during the call.
                Assert.Equal(3, times.Count);
                Assert.All(times, t => Assert.InRange(t, before, DateTime.Now));
            }
            finally
            {
                // Freed in finally so the pinned buffer is released even when an assertion fails.
                pixels.Free();
            }
        }

        /// <summary>
        /// Writes through XmlDataFormat into a new temp folder and returns the file path for
        /// reading back or loading.
        /// </summary>
        private static string SaveToXml(Action<IObjectStorageWriter> write)
        {
            var path = Path.Combine(CoreTests.TempDirectory(), "storage.xml");
            XmlDataFormat.SerializeTo(path, write);
            return path;
        }

        [Fact]
        public void DisplayConfigurationSavesOnlyWhatDiffersFromTheDefaults()
        {
            // The defaults write no Parameter element at all.
            var defaults = new FrameImageVideoDisplayControllerConfiguration();
            Assert.DoesNotContain("Parameter", File.ReadAllText(SaveToXml(defaults.Save)));

            // ShowImageContrast set without bounds is left out, while ShowFps turned off is
            // written.
            var noBounds = new FrameImageVideoDisplayControllerConfiguration { ShowFps = false, ShowImageContrast = true };
            var path = SaveToXml(noBounds.Save);
            Assert.DoesNotContain("ShowImageContrast", File.ReadAllText(path));
            Assert.Contains("ShowFps", File.ReadAllText(path));

            // With bounds set, the contrast flag round-trips together with its rectangle and the
            // overlay visibility, and ShowFps, never changed, loads as true.
            var changed = new FrameImageVideoDisplayControllerConfiguration
            {
                ShowMotionData = true,
                ShowImageContrast = true,
                ImageContrastBounds = new Rectangle(1, 2, 30, 40),
                VideoSourceWidgetsVisibility = OverlayVisibility.Always,
            };
            var loaded = new FrameImageVideoDisplayControllerConfiguration();
            XmlDataFormat.DeserializeFrom(SaveToXml(changed.Save), loaded.Load);
            Assert.True(loaded.ShowMotionData && loaded.ShowImageContrast && loaded.ShowFps);
            Assert.Equal(changed.ImageContrastBounds, loaded.ImageContrastBounds);
            Assert.Equal(OverlayVisibility.Always, loaded.VideoSourceWidgetsVisibility);

            // Loading the contrast flag with no bounds parameter resets the earlier bounds to
            // Rectangle.Empty instead of keeping them.
            loaded.ImageContrastBounds = new Rectangle(5, 5, 5, 5);
            XmlDataFormat.DeserializeFrom(SaveToXml(w => w.WriteParameter("ShowImageContrast", true)), loaded.Load);
            Assert.Equal(Rectangle.Empty, loaded.ImageContrastBounds);
        }

        /// <summary>
        /// Target of the reflection helpers: members marked with Setting or AlgParam become
        /// settings and plain members do not, while Zone and Area serve the struct and cropping
        /// storages.
        /// </summary>
        private sealed class Target
        {
            public int Field;
            public int Property { get; set; }
            public RectangleF Zone { get; set; } = new RectangleF(1, 2, 3, 4);
            /// <summary>
            /// Area and PublicArea use two different Cropping types; CroppingSettingValueStorage
            /// accepts Area's type and refuses PublicArea's.
            /// </summary>
            public Algorithms.Cropping Area { get; set; } = new Algorithms.Cropping(0.1, 0.2, 0.3, 0.4);
            public Cropping PublicArea { get; set; }

            /// <summary>
            /// When both attributes are present, the Setting display name wins over the AlgParam
            /// one.
            /// </summary>
            [Setting("From setting"), AlgParam(DisplayName = "From alg param")] public int Both { get; set; }
            [AlgParam(DisplayName = "Day", DefaultValue = DayOfWeek.Friday)] public DayOfWeek Day { get; set; }
            /// <summary>
            /// Bounds and default given as int, long and int still become the int values 1, 5 and
            /// 2.
            /// </summary>
            [AlgParam(MinValue = 1, MaxValue = 5L, DefaultValue = 2)] public int Int { get; set; }
            /// <summary>
            /// A non-numeric MaxValue is dropped, so the setting gets the full short range.
            /// </summary>
            [AlgParam(MaxValue = "abc")] public short Short { get; set; }
            /// <summary>
            /// 300 does not fit a byte, and the maximum ends at 255.
            /// </summary>
            [AlgParam(MaxValue = 300)] public byte Byte { get; set; }
            [AlgParam] public float Float { get; set; }
            [AlgParam] public double Double { get; set; }
            [AlgParam(DefaultValue = true)] public bool Bool { get; set; }
            /// <summary>
            /// A string AlgParam maps to no setting type, so it gives no setting.
            /// </summary>
            [AlgParam] public string Unhandled { get; set; }
            public int Plain { get; set; }
        }

        [Fact]
        public void SettingUtilityBuildsStoragesAndSettings()
        {
            var target = new Target();
            // CreateStorage takes a plain member-access lambda on a field or property. An
            // expression that is not one, such as t.Field + 1, throws InvalidCastException.
            SettingUtility.CreateStorage(target, t => t.Property).SetValue(3);
            SettingUtility.CreateStorage(target, t => t.Field).SetValue(4);
            Assert.Equal(3, target.Property);
            Assert.Equal(4, target.Field);
            Assert.Throws<InvalidCastException>(() => SettingUtility.CreateStorage(target, t => t.Field + 1));

            var settings = SettingUtility.GetSettings(target).ToDictionary(s => s.Name);
            // The settings follow declaration order, and Unhandled and Plain give none.
            Assert.Equal(new[] { "Both", "Day", "Int", "Short", "Byte", "Float", "Double", "Bool" }, settings.Keys);
            Assert.Equal("From setting", settings["Both"].DisplayName);
            Assert.Equal(DayOfWeek.Friday, Assert.IsType<EnumSetting<DayOfWeek>>(settings["Day"]).Default);
            var integer = Assert.IsType<IntegerSetting>(settings["Int"]);
            Assert.Equal(new[] { 1, 5, 2 }, new[] { integer.Minimum, integer.Maximum, integer.Default });
            var small = Assert.IsType<ShortSetting>(settings["Short"]);
            Assert.Equal(new[] { short.MinValue, short.MaxValue }, new[] { small.Minimum, small.Maximum });
            Assert.Equal(255, Assert.IsType<ByteSetting>(settings["Byte"]).Maximum);
            // Without bounds, float and double settings take their type's full range.
            Assert.Equal(float.MaxValue, Assert.IsType<FloatSetting>(settings["Float"]).Maximum);
            Assert.Equal(double.MinValue, Assert.IsType<DoubleSetting>(settings["Double"]).Minimum);
            Assert.True(Assert.IsType<BooleanSetting>(settings["Bool"]).Default);

            // SetValue accepts a long and converts it to the property's int.
            settings["Int"].SetValue(4L);
            Assert.Equal(4, target.Int);
        }

        [Fact]
        public void StructStoragesChangeOneMemberAndRefuseAnotherType()
        {
            var target = new Target();
            // Only Width of the RectangleF property changes, and X, Y and Height stay. Type
            // arguments that don't match the property's type are refused at construction.
            new StructSettingValueStorage<RectangleF, float>(target, "Zone", "Width").SetValue(10f);
            Assert.Equal(new RectangleF(1, 2, 10, 4), target.Zone);
            Assert.Throws<ArgumentException>(() => new StructSettingValueStorage<Rectangle, int>(target, "Zone", "Width"));

            // Only Top of Area changes to 0.9; the other three parts keep their values.
            var cropping = SettingUtility.CreateStorageByCropping(target, t => t.Area, c => c.Top);
            cropping.SetValue(0.9);
            Assert.Equal(0.9, cropping.GetValue());
            Assert.Equal(new Algorithms.Cropping(0.1, 0.9, 0.3, 0.4), target.Area);
            Assert.Throws<ArgumentException>(() => new CroppingSettingValueStorage(target, "PublicArea", "Top"));
        }

        [Fact]
        public void ReadOnlySettingRefusesANewValue()
        {
            var stored = 5;
            // ReadOnly blocks the assignment before the setter runs, so the stored value stays 5.
            var setting = new Setting<int>("Limit", 0, 10, 1, () => stored, v => stored = v) { ReadOnly = true };
            Assert.Throws<InvalidOperationException>(() => setting.Value = 7);
            Assert.Equal(5, setting.Value);
        }

        [Fact]
        public void InitializationParametersResolveConfigAndLogPaths()
        {
            var kernel = new KernelInitializationParameters();
            // A relative config name resolves beside the assembly, and a given log directory
            // reaches the kernel parameters unchanged.
            var relative = new ImageCoreInitializationParameters { ConfigFilename = "relative.cfg", LogDirectory = "/var/tmp" };
            relative.SaveTo(kernel);
            Assert.Equal(FileNameGenerator.FromAssemblyLocation("relative.cfg"), relative.ActualConfigFilename);
            Assert.Equal("/var/tmp", kernel.LogDirectory);

            var profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mallenom", "Recar2.Core");
            // A blank config name falls back to configs/recar2.cfg in the local application data
            // folder. With no log directory, the logs go to its logs folder, which must exist
            // afterwards.
            var blank = new ImageCoreInitializationParameters { ConfigFilename = " " };
            blank.SaveTo(kernel);
            Assert.Equal(Path.Combine(profile, "configs", "recar2.cfg"), blank.ActualConfigFilename);
            Assert.Equal(Path.Combine(profile, "logs"), kernel.LogDirectory);
            Assert.True(Directory.Exists(kernel.LogDirectory));
        }

        [Fact]
        public void SaveMatrixPicksTheFormatByExtensionAndOnlyLogsFailures()
        {
            var folder = CoreTests.TempDirectory();
            // The upper-case .BMP extension is still recognised, and the two files must start with
            // the different signatures asserted below.
            var matrix = new Matrix(new Bitmap(8, 8));
            VideoCoreCom.SaveMatrix(Path.Combine(folder, "a.BMP"), matrix);
            VideoCoreCom.SaveMatrix(Path.Combine(folder, "a.png"), matrix);
            Assert.Equal(new byte[] { 0x42, 0x4D }, File.ReadAllBytes(Path.Combine(folder, "a.BMP")).Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(folder, "a.png")).Take(2));

            // An empty 0 x 0 matrix writes no file and throws nothing.
            VideoCoreCom.SaveMatrix(Path.Combine(folder, "empty.jpg"), new Matrix(IntPtr.Zero, 0, 0, 0));
            Assert.False(File.Exists(Path.Combine(folder, "empty.jpg")));

            // The root MemoryAppender of the logging library's repository collects the events, and
            // it is cleared so that only the next call counts.
            var memory = (MemoryAppender)log4net.LogManager.GetRepository(typeof(Mallenom.Diagnostics.Logs.LogManager).Assembly)
                .GetAppenders().Single(a => a.Name == "root");
            memory.Clear();
            // Saving into a folder that does not exist must log "Save image fail." with the
            // exception instead of throwing.
            VideoCoreCom.SaveMatrix(Path.Combine(folder, "missing", "a.jpg"), matrix);
            Assert.Contains(memory.GetEvents(), e => e.RenderedMessage == "Save image fail." && e.ExceptionObject != null);
        }
    }
}
