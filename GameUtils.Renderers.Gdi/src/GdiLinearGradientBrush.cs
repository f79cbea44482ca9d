/*
 * Keeps the gradient's settings in fields and derives a System.Drawing linear gradient brush from
 * them in CreateBrush. Changing the stops, the opacity or either end point disposes the brush and
 * builds a new one. The transform matrix is kept separately so that each rebuilt brush gets it
 * back.
 */
using GameUtils.Graphics;
using GameUtils.Math;
using GameUtils.Graphics.Data;
using G = System.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GameUtils.Renderers.Gdi
{
    class GdiLinearGradientBrush : LinearGradientBrushData, IGdiBrush
    {
        #region Private-Felder
        private System.Drawing.Drawing2D.LinearGradientBrush brush;
        private GradientStop[] stops;
        /// <summary>
        /// Clamped to 0..1 by the setter and multiplied into each stop's alpha when the brush is
        /// built.
        /// </summary>
        private float opacity;

        private Vector2 start;
        private Vector2 end;

        /// <summary>
        /// The last matrix passed to SetTransform, or null after ResetTransform. It is owned here
        /// and is disposed when it is replaced, when the transform is reset, or on Dispose.
        /// </summary>
        private G.Drawing2D.Matrix matrix;
        #endregion

        #region Eigenschaften
        public G.Brush Brush
        {
            get
            {
                return brush;
            }
        }

        protected override GradientStop[] GradientStops
        {
            get
            {
                return stops;
            }
            set
            {
                this.stops = value;
                brush.Dispose();
                brush = CreateBrush();
            }
        }

        protected override float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                // Clamps the value: 1.5 becomes 1, -0.2 becomes 0, and 0.7 is kept.
                if (value > 1)
                {
                    opacity = 1f;
                }
                else
                {
                    if (value < 0)
                    {
                        opacity = 0f;
                    }
                    else
                    {
                        opacity = value;
                    }
                }
                brush.Dispose();
                brush = CreateBrush();
            }
        }

        protected override Vector2 StartPoint
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
                brush.Dispose();
                brush = CreateBrush();
            }
        }

        protected override Vector2 EndPoint
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
                brush.Dispose();
                brush = CreateBrush();
            }
        }
        #endregion

        #region Methoden
        private System.Drawing.Drawing2D.LinearGradientBrush CreateBrush()
        {
            // The two transparent end colours are overridden, because the InterpolationColors set
            // below define every colour along the line.
            System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(
                GdiHelper.Vector2ToPointF(start), GdiHelper.Vector2ToPointF(end),
                G.Color.Transparent, G.Color.Transparent);
            G.Color[] colors = new G.Color[stops.Length];
            float[] positions = new float[stops.Length];
            for (int x = 0; x < stops.Length; x++)
            {
                Color4 col = stops[x].Color;
                // Scales alpha by opacity: a stop alpha of 0.8 at opacity 0.5 gives 0.4, which
                // ConvertColor turns into 102.
                col.A *= opacity;
                colors[x] = GdiHelper.ConvertColor(col);
                positions[x] = stops[x].Position;
            }
            ColorBlend blend = new ColorBlend();
            blend.Colors = colors;
            blend.Positions = positions;
            br.InterpolationColors = blend;
            // Reapplies the stored transform, so rebuilding after a property change keeps it.
            if (matrix != null)
            {
                br.Transform = matrix;
            }
            return br;
        }
        #endregion

        #region Konstruktoren
        internal GdiLinearGradientBrush(GradientStop[] stops, Vector2 start, Vector2 end)
        {
            this.stops = stops;
            this.opacity = 1;
            this.start = start;
            this.end = end;
            brush = CreateBrush();
        }
        #endregion

        protected override void SetTransform(Matrix2x3 matrix)
        {
            // The new matrix is kept after assignment so later rebuilds in CreateBrush can reapply
            // it, and the previously stored one is disposed.
            Matrix matr = new Matrix(matrix[0, 0], matrix[1, 0], matrix[0, 1], matrix[1, 1], matrix.OffsetX, matrix.OffsetY);
            brush.Transform = matr;
            if (this.matrix != null)
            {
                this.matrix.Dispose();
            }
            this.matrix = matr;
        }

        protected override void ResetTransform()
        {
            brush.ResetTransform();
            if (matrix != null)
            {
                matrix.Dispose();
            }
            matrix = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the brush and any stored matrix, whatever the disposing flag.
            brush.Dispose();
            if (matrix != null)
            {
                matrix.Dispose();
            }
        }
    }
}
