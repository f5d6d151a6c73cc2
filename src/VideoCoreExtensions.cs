/*
 * Extension helpers that show the video core's setup controls in a modal form and bind an image
 * display to a video channel.
 */
using System.Drawing;
using System.Windows.Forms;
using Recar2.Controls;
using Mallenom.Imaging;
using Mallenom.Setup;
using Mallenom.Verify;
using Recar2.Algorithms;
using Mallenom.Video;
using Recar2.UI;

namespace Recar2
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class VideoCoreExtensions
    {
        public static DialogResult ShowSetupForm(this VideoCore core, IWin32Window owner = null)
        {
            Argument.IsNotNull(core, "core");

            // A new HelpProvider goes to every control the core creates. The form is disposed once
            // the dialog closes, and a null owner is passed through to ShowDialog.
            var helpProvider = new HelpProvider();
            var controls = core.GetSetupControls(helpProvider);

            using (var form = new SetupForm(controls))
            {
                return form.ShowDialog(owner);
            }
        }

        public static ImageVideoDisplayController RegisterImage(this VideoChannel channel, Mallenom.Imaging.Image image)
        {
            Argument.IsNotNull(channel, "channel");
            Argument.IsNotNull(image, "image");

            // The controller gets the image through its constructor and the channel through its
            // property.
            return new ImageVideoDisplayController(image) { VideoChannel = channel };
        }
    }
}
