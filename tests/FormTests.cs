/*
 * Drives the WinForms setup dialog the way a user would and checks what it writes back into the
 * core settings. Descendants flattens a control tree. WhileShown reaches into a modal form,
 * because the call that shows it only returns once the form closes; ComTests uses these helpers
 * too. The stencil tests check that a sample image has a drawn stencil in it and that SaveImages
 * writes a file for every stencil of every model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Setup;
using Recar2.Utility;
using Xunit;

namespace Recar2.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Depth-first, with each control listed before its own children; the control passed in is
        /// not included.
        /// </summary>
        internal static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// Runs the action on the first open form of type T once the modal loop of show is running.
        /// </summary>
        internal static DialogResult WhileShown<T>(Func<DialogResult> show, Action<T> action) where T : Form
        {
            // A WinForms timer ticks on the UI thread, so its Tick handler runs inside the modal
            // loop that show starts, checking every 50 ms until a form of type T is open.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (form == null)
                        return;
                    // Stopped before the action runs, so the action runs only once even if the
                    // form stays open across later ticks.
                    timer.Stop();
                    action(form);
                };
                timer.Start();
                // The modal show returns only after the action closes the form, by a button or
                // Close; otherwise the test hangs here.
                return show();
            }
        }

        [Fact]
        public void SetupFormAppliesTheModelsAndStencilsEditedThere()
        {
            using (var core = new ImageCore(new ImageCoreInitializationParameters { LogDirectory = CoreTests.TempDirectory() }))
            {
                var result = WhileShown<SetupForm>(() => core.ShowSetupForm(), form =>
                {
                    // Node 0 is the first model and its children are its stencils; unchecking
                    // stencil 2 and accepting must write IsUsed back to the settings.
                    var tree = Descendants(form).OfType<TreeView>().Single();
                    tree.Nodes[0].Nodes[2].Checked = false;
                    ((Button)form.AcceptButton).PerformClick();
                });

                Assert.Equal(DialogResult.OK, result);
                Assert.False(core.Settings.Models[0].Stencils[2].IsUsed);
                // Only the unchecked stencil changes.
                Assert.True(core.Settings.Models[0].Stencils[1].IsUsed);

                // Cancel drops the edit, so stencil 1 stays in use.
                result = WhileShown<SetupForm>(() => core.ShowSetupForm(), form =>
                {
                    Descendants(form).OfType<TreeView>().Single().Nodes[0].Nodes[1].Checked = false;
                    ((Button)form.CancelButton).PerformClick();
                });

                Assert.Equal(DialogResult.Cancel, result);
                Assert.True(core.Settings.Models[0].Stencils[1].IsUsed);
            }

            using (var core = new VideoCore(new VideoCoreInitializationParameters { LogDirectory = CoreTests.TempDirectory() }))
            {
                TreeView tree = null;
                // The tree is captured while the form is open and checked after it closes: its
                // first node is labelled with the first model's Id.
                WhileShown<SetupForm>(() => core.ShowSetupForm(), form =>
                {
                    tree = Descendants(form).OfType<TreeView>().Single();
                    form.Close();
                });

                Assert.Equal(core.Settings.Models[0].Id, tree.Nodes[0].Text);
            }
        }

        [Fact]
        public void StencilSamplesAreDrawnAndSavedForEveryStencil()
        {
            using (var core = new ImageCore(new ImageCoreInitializationParameters { LogDirectory = CoreTests.TempDirectory() }))
            {
                var stencil = core.Settings.Models[0].Stencils[0];
                // A 200 x 100 sample on white. Between 10 and 150 of the 200 pixels in the middle
                // row must be dark (brightness below 0.3), so the row is neither blank nor filled.
                using (var image = (Bitmap)stencil.GetSampleImage(200, 100, Color.White))
                {
                    Assert.Equal(new Size(200, 100), image.Size);
                    var dark = Enumerable.Range(0, 200).Count(x => image.GetPixel(x, 50).GetBrightness() < 0.3f);
                    Assert.InRange(dark, 10, 150);
                }

                var folder = CoreTests.TempDirectory();
                // SaveImages writes one PNG per stencil, in a subfolder for each model, named by
                // the model and stencil Ids.
                new StencilsImagesCreater().SaveImages(folder);
                foreach (var model in core.Settings.Models)
                    foreach (var s in model.Stencils)
                        Assert.True(File.Exists(Path.Combine(folder, model.Id, s.Id + ".png")));
            }
        }
    }
}
