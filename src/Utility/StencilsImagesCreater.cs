/*
 * Renders a sample plate image for every stencil of every model that a default-initialized Kernel
 * loads, and saves them in one subdirectory per model. The kernel lives only for the SaveImages
 * call. Size, background, opacity and format come from the properties, which default to 400 by 200
 * pixels, transparent, fully opaque and PNG.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Recar2.Controls;

namespace Recar2.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class StencilsImagesCreater
    {
        private ImageFormat _imageFormat = ImageFormat.Png;
        private int _imageWidth = 400;
        private int _imageHeight = 200;
        private Color _backColor = Color.Transparent;
        private float _opacity = 1;

        public void SaveImages(string destDirectory)
        {
            Mallenom.Verify.Argument.IsNeitherNullNorEmpty(destDirectory, "destDirectory");

            using(var kernel = new Kernel(new KernelInitializationParameters()))
            {
                foreach(ModelInfo model in kernel.ModelsSettings.Models)
                    foreach(StencilInfo desc in model.Stencils)
                    {
                        // Model "A" with stencil "B" in PNG format yields destDirectory/A/B.png;
                        // the extension is the lowercased ImageFormat name.
                        string modelDirectory = Path.Combine(destDirectory, model.Id);

                        // Checked for each stencil, so the directory exists before the first image
                        // of a model is saved.
                        if(!Directory.Exists(modelDirectory))
                            Directory.CreateDirectory(modelDirectory);

                        using(var image = new PlateImage())
                        {
                            image.StencilId = desc.Id;
                            // The stencil's sample number is drawn as the plate text.
                            image.Number = desc.Description.Sample;
                            image.BackColor = BackColor;
                            image.Opacity = Opacity;

                            using(var bmp = new Bitmap(ImageWidth, ImageHeight))
                            {
                                // Paint fills the whole bitmap, and the Graphics is disposed
                                // before the bitmap is saved.
                                using(Graphics g = Graphics.FromImage(bmp))
                                    image.Paint(g, new Rectangle(0, 0, bmp.Width, bmp.Height));

                                string filename = Path.Combine(modelDirectory, string.Format("{0}.{1}", desc.Id, ImageFormat.ToString().ToLower()));

                                bmp.Save(filename, ImageFormat);
                            }
                        }
                    }
            }
        }

        public ImageFormat ImageFormat { get { return _imageFormat; } set { _imageFormat = value; } }

        public int ImageWidth { get { return _imageWidth; } set { _imageWidth = value; } }

        public int ImageHeight { get { return _imageHeight; } set { _imageHeight = value; } }

        public Color BackColor { get { return _backColor; } set { _backColor = value; } }

        public float Opacity { get { return _opacity; } set { _opacity = value; } }
    }
}
