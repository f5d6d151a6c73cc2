// Stand-in for the kernel's controls (Recar2.Controls): a plate drawn with its number, and the
// setup control that chooses which plate models and stencils are in use.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Setup;

namespace Recar2.Controls
{
    /// <summary>
    /// Draws a plate: its background, a border and the number in dark text fitted to the rectangle.
    /// </summary>
    public sealed class PlateImage : Component
    {
        public string StencilId { get; set; }
        public bool IsAutoResolveStencil { get; set; } = true;
        public string Number { get; set; }
        public Color BackColor { get; set; } = Color.White;

        /// <summary>
        /// From 0, transparent, to 1, opaque.
        /// </summary>
        public float Opacity { get; set; } = 1f;

        public void Paint(Graphics graphics, Rectangle rectangle)
        {
            int alpha = (int)Math.Round(255 * Math.Max(0f, Math.Min(1f, Opacity)));
            using (var back = new SolidBrush(Color.FromArgb(alpha * BackColor.A / 255, BackColor)))
                graphics.FillRectangle(back, rectangle);

            float border = Math.Max(1f, rectangle.Height / 25f);
            var inner = RectangleF.Inflate(rectangle, -border, -border);
            using (var pen = new Pen(Color.FromArgb(alpha, Color.Black), border))
                graphics.DrawRectangle(pen, inner.X, inner.Y, inner.Width, inner.Height);

            if (string.IsNullOrEmpty(Number))
                return;
            using (var probe = new Font(FontFamily.GenericSansSerif, 100f, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                var size = graphics.MeasureString(Number, probe);
                float scale = Math.Min(inner.Width * 0.9f / size.Width, inner.Height * 0.8f / size.Height);
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, 100f * scale), FontStyle.Bold, GraphicsUnit.Pixel))
                using (var text = new SolidBrush(Color.FromArgb(alpha, 20, 20, 20)))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    graphics.DrawString(Number, font, text, inner, format);
            }
        }
    }

    /// <summary>
    /// Lists the models and their stencils with a check box each for "in use"; Apply writes the
    /// checks back to the models settings.
    /// </summary>
    public sealed class SetupModelsAndStencils : UserControl, ISetupControl
    {
        private readonly ModelsSettings _settings;
        private readonly TreeView _tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };

        public SetupModelsAndStencils(ModelsSettings settings)
        {
            _settings = settings;
            Text = "Модели и эталоны";
            foreach (var model in settings.Models)
            {
                var node = new TreeNode(model.Id) { Checked = model.IsUsed, Tag = model };
                foreach (var stencil in model.Stencils)
                    node.Nodes.Add(new TreeNode(string.Format("{0} ({1})", stencil.Id, stencil.Description.Sample)) { Checked = stencil.IsUsed, Tag = stencil });
                _tree.Nodes.Add(node);
            }
            _tree.ExpandAll();
            Controls.Add(_tree);
        }

        public void Apply()
        {
            foreach (TreeNode node in _tree.Nodes)
            {
                ((ModelInfo)node.Tag).IsUsed = node.Checked;
                foreach (TreeNode child in node.Nodes)
                    ((StencilInfo)child.Tag).IsUsed = child.Checked;
            }
        }
    }
}
