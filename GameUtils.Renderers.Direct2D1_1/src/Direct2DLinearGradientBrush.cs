/*
 * Backs a linear gradient brush with a Direct2D LinearGradientBrush on the render target given at
 * construction. Start point, end point and opacity are read and written directly on the native
 * brush. A Direct2D brush's gradient stops are fixed once it exists, so replacing them creates a
 * new brush. The transform is kept in the matrix field so it can be applied again to that new
 * brush.
 */
using System;

using GameUtils.Math;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

using SharpDX;
using SharpDX.Direct2D1;

using Vector2 = GameUtils.Math.Vector2;
using GradientStop = GameUtils.Graphics.GradientStop;
using Brush = SharpDX.Direct2D1.Brush;
using LinearGradientBrush = SharpDX.Direct2D1.LinearGradientBrush;

namespace GameUtils.Renderers.Direct2D1_1
{
    internal class Direct2DLinearGradientBrush : LinearGradientBrushData, IDirect2DBrush
    {
        private LinearGradientBrush brush;
        /// <summary>
        /// Holds the caller's array itself, and the getter returns that same reference.
        /// </summary>
        private GradientStop[] stops;
        /// <summary>
        /// Mirrors the brush transform. It is identity after construction and after ResetTransform.
        /// </summary>
        private Matrix3x2 matrix;

        private readonly SharpDX.Direct2D1.RenderTarget target;

        /// <summary>
        /// A different object after the stops are replaced, so a reference kept from before points
        /// to a disposed brush.
        /// </summary>
        public Brush Brush { get { return brush; } }

        protected override GradientStop[] GradientStops
        {
            get
            {
                return stops;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (value.Length < 2)
                    throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "value");

                stops = value;
                LinearGradientBrushProperties properties = new LinearGradientBrushProperties();
                // Start point, end point and opacity exist only on the native brush, so they are
                // read before the old brush is disposed.
                properties.StartPoint = brush.StartPoint;
                properties.EndPoint = brush.EndPoint;
                float opacity = brush.Opacity;

                brush.Dispose();
                // The brush keeps its own reference to the stop collection, which is released here.
                using (GradientStopCollection collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                    brush = new SharpDX.Direct2D1.LinearGradientBrush(target, properties, collection);
                // The new brush starts with the identity transform, so the stored matrix is
                // applied again.
                brush.Transform = matrix;
                brush.Opacity = opacity;
            }
        }

        protected override GameUtils.Math.Vector2 StartPoint
        {
            get
            {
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

        internal Direct2DLinearGradientBrush(SharpDX.Direct2D1.RenderTarget target, GameUtils.Graphics.GradientStop[] stops, Vector2 start, Vector2 end)
        {
            // The factory validates the stops before calling this constructor. A new Direct2D
            // brush has the identity transform, which matches the stored matrix.
            matrix = Matrix3x2.Identity;
            this.target = target;
            this.stops = stops;
            LinearGradientBrushProperties properties = new LinearGradientBrushProperties();
            properties.StartPoint = Direct2DHelper.Vector2ToPointF(start);
            properties.EndPoint = Direct2DHelper.Vector2ToPointF(end);

            using (GradientStopCollection collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                brush = new SharpDX.Direct2D1.LinearGradientBrush(target, properties, collection);
        }

        protected override void SetTransform(GameUtils.Math.Matrix2x3 matrix)
        {
            // Same conversion as the geometry transform: the zeroed matrix gets the offsets as
            // translation, [0,0] and [1,1] as scale, [1,0] as M12 and [0,1] as M21.
            Matrix3x2 transform = new Matrix3x2();
            transform.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            transform.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            transform.M12 = matrix[1, 0];
            transform.M21 = matrix[0, 1];

            brush.Transform = transform;
            this.matrix = transform;
        }

        protected override void ResetTransform()
        {
            brush.Transform = Matrix3x2.Identity;
            matrix = Matrix3x2.Identity;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the native brush is released. The stop collection was released right after the
            // brush was created.
            brush.Dispose();
        }
    }
}
