/*
 * Drives the COM-facing wrappers the way a host would. VideoCoreCom must refuse core-bound calls
 * until Initialize succeeds, and Initialize fails at the licence check. The log form shown
 * afterwards must already hold that failure. The add-in reports loading and unloading through a
 * fake host connection and reaches the same licence failure through IVideoCore. ImageCoreCom gives
 * an empty plate list when nothing is recognised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Diagnostics.Logs;
using Recar2.AddIn;
using Recar2.Com;
using Recar2.UI;
using Xunit;

namespace Recar2.Tests
{
    public class ComTests
    {
        /// <summary>
        /// Fake host connection that records every status line and keeps the buffer depth, so the
        /// test can read what the add-in set during Init and Done.
        /// </summary>
        private sealed class Connection : IAsyncEvent, IStatusLine
        {
            public readonly List<string> StatusLines = new List<string>();
            public int Depth;

            public void SetEventBufferDepth(int lDepth) { Depth = lDepth; }
            public void GetEventBufferDepth(ref int plDepth) { plDepth = Depth; }
            public void ExternalEvent(string bstrSource, string bstrMessage, string bstrData) { }
            public void CleanBuffer() { }
            public void SetStatusLine(string bstrStatusLine) { StatusLines.Add(bstrStatusLine); }
            public void ResetStatusLine() { }
        }

        [Fact]
        public void VideoCoreComStopsAtTheLicenceAndStaysUninitialised()
        {
            using (var com = new VideoCoreCom { LogDirectory = CoreTests.TempDirectory(), VideoProcessChannelCount = 2 })
            {
                // Each of these calls needs an initialised core, so before Initialize all of them
                // must throw with the same message.
                var needCore = new Action[] { com.Start, com.Stop, () => com.GetVideoChannel(0), () => com.VideoChannelExists(0),
                    () => com.SetVideoSource(0), () => com.ShowSetupForm(), com.SaveSettings, com.LoadSettings, () => com.GetSettingSections(),
                    () => com.SetSettingValue("Kernel", "x", 1), () => com.MakeImageSnapshot(0, "x.jpg") };
                foreach (var call in needCore)
                    Assert.Equal("Core not initialized.", Assert.Throws<InvalidOperationException>(call).Message);

                com.SetVideoFormsVisible(false);
                // Initialize fails at the licence check, and the core still counts as
                // uninitialised afterwards, so Start keeps throwing.
                Assert.Equal(CoreTests.LicenceMessage, Assert.Throws<InvalidOperationException>(() => com.Initialize()).Message);
                Assert.Throws<InvalidOperationException>(() => com.Start());
                // Setting a channel count after the failed Initialize must not throw.
                com.VideoOnlyViewChannelCount = 3;

                // Showing the log form twice must leave a single open LogForm, and its view must
                // already hold the record of the failed Initialize.
                com.ShowLogForm();
                com.ShowLogForm();
                var logForms = Application.OpenForms.OfType<LogForm>().ToArray();
                var view = FormTests.Descendants(Assert.Single(logForms)).OfType<LogView>().Single();
                Assert.Contains(view.Items.Cast<string>(), line => line.EndsWith("Initialize core failed."));

                // Hiding the log form disposes it rather than only hiding it.
                com.HideLogForm();
                Assert.True(logForms[0].IsDisposed);
                // Dispose is called explicitly inside the using block, so the second Dispose made
                // by the using must be harmless.
                com.Dispose();
            }
        }

        [Fact]
        public void HostAddInLoadsStopsAtTheLicenceAndUnloads()
        {
            var connection = new Connection();
            var addIn = new RecarKernel1CInterop();
            // Init reports loading through the status line and sets the event buffer depth to 100.
            addIn.Init(connection);
            Assert.Equal("Внешняя компонента RecarKernel1CInterop загружена.", connection.StatusLines.Last());
            Assert.Equal(100, connection.Depth);

            var info = new object[1];
            // GetInfo writes into the caller's array by ref, and its first element must be the
            // string "2000".
            addIn.GetInfo(ref info);
            Assert.Equal("2000", info[0]);

            // The add-in also implements IVideoCore, so the same licence-bound Initialize can be
            // driven through it.
            var core = (IVideoCore)addIn;
            core.LogDirectory = CoreTests.TempDirectory();
            core.SetVideoFormsVisible(false);
            Assert.Equal(CoreTests.LicenceMessage, Assert.Throws<InvalidOperationException>(() => core.Initialize()).Message);

            // Done reports unloading through the same status line.
            addIn.Done();
            Assert.Equal("Внешняя компонента RecarKernel1CInterop выгружена.", connection.StatusLines.Last());
        }

        [Fact]
        public void ImageCoreComGivesAnEmptyListNeverNull()
        {
            IImageCore com = new ImageCoreCom();
            // With nothing recognised, the result is an empty list rather than null, and GetPlate
            // on an index past its end gives null instead of throwing.
            var plates = com.RecogOneImageFromCh(0);
            Assert.Equal(0, plates.Length);
            Assert.Null(plates.GetPlate(0));
        }
    }
}
