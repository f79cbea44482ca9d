/*
 * Backs a solid color brush with a Direct2D SolidColorBrush created on the given render target.
 * Color and Opacity read and write that Direct2D brush directly, converting colors through
 * Direct2DHelper, and brush transforms are ignored.
 */
using GameUtils.Graphics.Data;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DSolidColorBrush : SolidColorBrushData, IDirect2DBrush
    {
        /// <summary>
        /// Owned by this object and released in Dispose.
        /// </summary>
        private readonly SharpDX.Direct2D1.SolidColorBrush brush;

        public SharpDX.Direct2D1.Brush Brush
        {
            get { return brush; }
        }

        protected override GameUtils.Graphics.Color4 Color
        {
            get
            {
                return Direct2DHelper.D2DColorToGraphicsColor(brush.Color);
            }
            set
            {
                brush.Color = Direct2DHelper.GraphicsColorToD2DColor(value);
            }
        }
        protected override float Opacity
        {
            get
            {
                return brush.Opacity;
            }
            set
            {
                brush.Opacity = value;
            }
        }

        /// <summary>
        /// The Direct2D brush belongs to the given render target and is made with the converted
        /// starting color.
        /// </summary>
        internal Direct2DSolidColorBrush(SharpDX.Direct2D1.RenderTarget target, Graphics.Color4 color)
        {
            brush = new SharpDX.Direct2D1.SolidColorBrush(target, Direct2DHelper.GraphicsColorToD2DColor(color));
        }

        protected override void SetTransform(Math.Matrix2x3 matrix)
        {
            // does not support brush matrices
        }
        protected override void ResetTransform()
        {
            // does not support brush matrices
        }

        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
}
