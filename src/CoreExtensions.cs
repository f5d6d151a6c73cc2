using System.Drawing;
using System.Runtime.InteropServices;
using Recar2.Controls;
using Mallenom;
using Mallenom.Verify;

namespace Recar2
{
    /// <summary>
    /// Методы расширения для ядра.
    /// </summary>
    [ComVisible(false)]
    public static class CoreExtensions
    {
        /// <summary>
        /// Возвращает экземпляр <see cref="Bitmap"/> с изображением эталона номера.
        /// </summary>
        /// <param name="stencil">Эталон.</param>
        /// <param name="width">Ширина картинки.</param>
        /// <param name="height">Высота картнки.</param>
        /// <param name="opacity">Коэффициент прозрачности цветов.</param>
        /// <param name="backColor">Цвет фона.</param>
        /// <returns>Возвращает экземпляр <see cref="Bitmap"/> с изображением эталона номера.</returns>
        public static Image GetSampleImage(this StencilInfo stencil, int width, int height, Color backColor = default(Color), float opacity = 1f)
        {
            // The sample text comes from the stencil's description. Automatic stencil choice is
            // turned off, so the given stencil is always drawn.
            Argument.IsNotNull(stencil, "stencil");

            var src = new PlateImage
            {
                IsAutoResolveStencil = false,
                StencilId = stencil.Id,
                Number = stencil.Description.Sample,
                BackColor = backColor == default(Color) ? Color.Transparent : backColor,
                Opacity = opacity,
            };

            // The caller owns the returned bitmap and must dispose it. The temporary plate image
            // is always disposed, even when drawing fails.
            try
            {
                Bitmap bmp = new Bitmap(width, height);
                using (var g = Graphics.FromImage(bmp))
                    src.Paint(g, new Rectangle(0, 0, bmp.Width, bmp.Height));

                return bmp;
            }
            finally
            {
                if (src != null)
                    src.Dispose();
            }
        }
    }
}
