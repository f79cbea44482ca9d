/*
 * Wraps a Direct2D linear gradient brush. Start point, end point and opacity are read from and
 * written to the live brush. The stops of a Direct2D brush are fixed when it is created. Setting
 * new stops therefore rebuilds the brush from a new stop collection and carries over the start,
 * end, opacity and transform of the old one. The transform is kept in a field for that reason, and
 * SetTransform and ResetTransform update the field and the brush together.
 */
using System;
using SharpDX.Direct2D1;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using Vector2 = GameUtils.Math.Vector2;
using GradientStop = GameUtils.Graphics.GradientStop;
using LinearGradientBrush = SharpDX.Direct2D1.LinearGradientBrush;
using Brush = SharpDX.Direct2D1.Brush;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DLinearGradientBrush : LinearGradientBrushData, IDirect2DBrush
    {
        private LinearGradientBrush brush;
        /// <summary>
        /// The array given by the caller, kept without copying. The brush was built from a
        /// converted copy, so later edits to the array reach the brush only when it is assigned
        /// again.
        /// </summary>
        private GradientStop[] stops;
        /// <summary>
        /// Copy of the brush transform, needed to restore it when GradientStops rebuilds the brush.
        /// </summary>
        private SharpDX.Matrix3x2 matrix;
        private readonly RenderTarget target;

        public Brush Brush
        {
            get
            {
                return this.brush;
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
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (value.Length < 2)
                {
                    throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "value");
                }
                // The old brush's points and opacity are read before it is disposed, and the
                // transform comes from the field.
                stops = value;
                var props = new LinearGradientBrushProperties();
                props.StartPoint = brush.StartPoint;
                props.EndPoint = brush.EndPoint;
                var opacity = brush.Opacity;
                brush.Dispose();
                // The stop collection is needed only to build the brush and is released right
                // after.
                using (var collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                    brush = new LinearGradientBrush(target, props, collection);
                brush.Transform = matrix;
                brush.Opacity = opacity;
            }
        }

        protected override Vector2 StartPoint
        {
            get
            {

                // There is no separate field for the points; they are read from the brush each
                // time.
                return Direct2DHelper.PointFToVector2(brush.StartPoint);
            }
            set
            {
                brush.StartPoint = Direct2DHelper.Vector2ToPointF(value);
            }
        }

        protected override Vector2 EndPoint
        {
            get
            {
                return Direct2DHelper.PointFToVector2(brush.EndPoint);
            }
            set
            {
                brush.EndPoint = Direct2DHelper.Vector2ToPointF(value);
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

        internal Direct2DLinearGradientBrush(RenderTarget target, GradientStop[] stops, Vector2 start, Vector2 end)
        {
            // Starts at identity so that a stops change made before any SetTransform restores no
            // transform.
            matrix = SharpDX.Matrix3x2.Identity;
            this.target = target;
            this.stops = stops;
            var props = new LinearGradientBrushProperties();
            props.StartPoint = Direct2DHelper.Vector2ToPointF(start);
            props.EndPoint = Direct2DHelper.Vector2ToPointF(end);
            using (var collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                this.brush = new LinearGradientBrush(target, props, collection);
        }

        protected override void SetTransform(Matrix2x3 matrix)
        {
            // Offsets become the translation and the diagonal entries the scale. The off-diagonal
            // entries go crosswise into M12 and M21, as in Direct2DGeometry.Transform.
            var transform = new SharpDX.Matrix3x2();
            transform.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            transform.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            transform.M12 = matrix[1, 0];
            transform.M21 = matrix[0, 1];
            brush.Transform = transform;
            // The field must change with the brush, or a later stops change would bring back an
            // old transform.
            this.matrix = transform;
        }

        protected override void ResetTransform()
        {
            this.brush.Transform = SharpDX.Matrix3x2.Identity;
            this.matrix = SharpDX.Matrix3x2.Identity;
        }

        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
}
