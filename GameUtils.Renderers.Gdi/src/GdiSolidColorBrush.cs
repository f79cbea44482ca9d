/*
 * Backs a solid-colour brush resource with a single System.Drawing SolidBrush, which the renderer
 * draws with directly. Colour and opacity are stored apart and combined on every change, so the
 * brush's alpha is the colour's alpha times the opacity: alpha 0.8 at opacity 0.5 gives 0.4.
 * Opacity is clamped to 0..1, and transforms do nothing for a solid fill.
 */
using System.Drawing;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;

namespace GameUtils.Renderers.Gdi
{
    internal class GdiSolidColorBrush : SolidColorBrushData, IGdiBrush
    {
        private readonly SolidBrush brush;
        private Color4 color;
        private float opacity;

        /// <summary>
        /// Opacity starts at 1, so the brush first shows the colour's own alpha.
        /// </summary>
        internal GdiSolidColorBrush(Color4 color)
        {
            opacity = 1;
            this.color = color;
            brush = new SolidBrush(GdiHelper.ConvertColor(color));
        }

        public Brush Brush
        {
            get { return brush; }
        }

        protected override Color4 Color
        {
            get { return color; }
            set
            {
                color = value;
                SetBrushColor(color, opacity);
            }
        }

        protected override float Opacity
        {
            get { return opacity; }
            set
            {
                if (value > 1)
                    opacity = 1;
                else if (value < 0)
                    opacity = 0;
                else
                    opacity = value;
                SetBrushColor(color, opacity);
            }
        }

        private void SetBrushColor(Color4 baseColor, float opacity)
        {
            baseColor.A *= opacity;
            brush.Color = GdiHelper.ConvertColor(baseColor);
        }

        protected override void SetTransform(Matrix2x3 matrix)
        {
        }

        protected override void ResetTransform()
        {
        }

        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
}
