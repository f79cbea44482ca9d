/*
 * Represents an elliptical gradient as a System.Drawing path gradient brush built over an ellipse
 * path. CreateBrush creates both the ellipse path and the brush from the current centre, radii,
 * stops, opacity, origin offset and stored matrix. The setters for these, except the origin
 * offset, dispose both objects and rebuild them, so the brush and the path are always replaced and
 * disposed together.
 */
using System;
using System.Drawing;
using GameUtils.Graphics;
using System.Drawing.Drawing2D;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using GameUtils.Renderers.Gdi;

namespace GameUtils.Renderers.Gdi
{
    class GdiRadialGradientBrush : RadialGradientBrushData, IGdiBrush
    {
        #region Private-Felder
        /// <summary>
        /// The ellipse the brush was built from. It is disposed and recreated together with the
        /// brush, never separately.
        /// </summary>
        private GraphicsPath path;
        private PathGradientBrush brush;
        private GradientStop[] stops;
        private Vector2 center;
        private float radiusX;
        private float radiusY;
        /// <summary>
        /// Shifts the gradient's centre point away from the ellipse centre. It stays zero until
        /// set, because the constructor leaves it at its default.
        /// </summary>
        private Vector2 originOffset;
        private float opacity;

        private System.Drawing.Drawing2D.Matrix matrix;
        #endregion

        #region Eigenschaften
        public System.Drawing.Brush Brush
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
                // Null stops are rejected here, before the old brush is disposed, so the current
                // brush stays usable.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                stops = value;
                brush.Dispose();
                path.Dispose();
                brush = CreateBrush(out path);
            }
        }

        protected override Vector2 Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
                brush.Dispose();
                path.Dispose();
                brush = CreateBrush(out path);
            }
        }

        protected override float RadiusX
        {
            get
            {
                return radiusX;
            }
            set
            {
                radiusX = value;
                brush.Dispose();
                path.Dispose();
                brush = CreateBrush(out path);
            }
        }

        protected override float RadiusY
        {
            get
            {
                return radiusY;
            }
            set
            {
                radiusY = value;
                brush.Dispose();
                path.Dispose();
                brush = CreateBrush(out path);
            }
        }

        protected override Vector2 OriginOffset
        {
            get
            {
                return originOffset;
            }
            set
            {
                originOffset = value;
                // Only moves the centre point of the existing brush, without a rebuild.
                // CreateBrush also applies the offset, so later rebuilds keep it.
                brush.CenterPoint = GdiHelper.Vector2ToPointF(center + originOffset);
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
                path.Dispose();
                brush = CreateBrush(out path);
            }
        }
        #endregion

        #region Methoden
        private PathGradientBrush CreateBrush(out GraphicsPath path)
        {
            path = new GraphicsPath();
            // Bounding box of the ellipse: a centre of (0, 0) with radii 4 and 2 gives the
            // rectangle from (-4, -2), 8 wide and 4 high.
            path.AddEllipse(new RectangleF(center.X - radiusX, center.Y - radiusY, 2 * radiusX, 2 * radiusY));

            PathGradientBrush br = new System.Drawing.Drawing2D.PathGradientBrush(path);
            br.CenterPoint = GdiHelper.Vector2ToPointF(center + originOffset);

            // Sized to the stop count so the reversed indices below fill every slot.
            ColorBlend blend = new ColorBlend(stops.Length);
            for (int x = 0; x < stops.Length; x++)
            {
                Color4 color = stops[x].Color;
                // Opacity scales alpha here as well: alpha 1 at opacity 0.25 gives 0.25, which is
                // converted to 63.
                color.A *= opacity;
                // For a path gradient, position 0 is the outer edge and 1 is the centre point, so
                // the stops, which start at the centre, are written in reverse from the end.
                blend.Colors[stops.Length - 1 - x] = GdiHelper.ConvertColor(color);
                // With stop positions 0, 0.4 and 1, slot 2 gets 1, slot 1 gets 0.6 and slot 0 gets
                // 0, so the positions rise from the edge inwards.
                blend.Positions[stops.Length - 1 - x] = 1 - stops[x].Position;
            }

            br.InterpolationColors = blend;
            // Reapplies the stored transform, so a rebuild after a property change keeps it.
            if (matrix != null)
            {
                br.Transform = matrix;
            }
            return br;
        }
        #endregion

        #region Konstruktoren
        internal GdiRadialGradientBrush(GradientStop[] stops, Vector2 center, float radiusX, float radiusY)
        {
            this.stops = stops;
            this.center = center;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.opacity = 1;
            brush = CreateBrush(out path);
        }
        #endregion

        protected override void SetTransform(Matrix2x3 matrix)
        {
            // The new matrix is kept after assignment for CreateBrush to reapply, and the
            // previously stored one is disposed.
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

        /// <summary>
        /// Releases the brush, the ellipse path and any stored matrix, whatever the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
            path.Dispose();
            if (matrix != null)
            {
                matrix.Dispose();
            }
        }
    }
}
