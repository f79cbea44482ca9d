/*
 * Backs a radial gradient brush with a Direct2D RadialGradientBrush on the render target given at
 * construction. Centre, both radii, gradient origin offset and opacity exist only on the native
 * brush and are read and written there. New gradient stops require a new brush, so the setter
 * rebuilds it from the old brush's values. It then reapplies the transform held in the matrix
 * field, which SetTransform and ResetTransform keep equal to the brush transform. Brush exposes
 * the current native brush through IDirect2DBrush.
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
using RadialGradientBrush = SharpDX.Direct2D1.RadialGradientBrush;

namespace GameUtils.Renderers.Direct2D1_1
{
    internal class Direct2DRadialGradientBrush : RadialGradientBrushData, IDirect2DBrush
    {
        private RadialGradientBrush brush;
        /// <summary>
        /// Holds the caller's array itself, and the getter returns that same reference.
        /// </summary>
        private GradientStop[] stops;
        /// <summary>
        /// Copy of the last transform set, needed because a rebuilt brush starts at identity.
        /// </summary>
        private Matrix3x2 matrix;

        /// <summary>
        /// Replaced when the stops change, after which a reference kept by a caller points to a
        /// disposed brush.
        /// </summary>
        public Brush Brush { get { return brush; } }

        private readonly SharpDX.Direct2D1.RenderTarget target;

        protected override GradientStop[] GradientStops
        {
            get
            {
                return stops;
            }
            set
            {
                // The same checks the factory makes: null throws ArgumentNullException, and fewer
                // than two stops throw ArgumentException. In both cases the current brush and
                // stops stay unchanged.
                if (value == null)
                    throw new ArgumentNullException("value");

                if (value.Length < 2)
                    throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "value");

                stops = value;
                RadialGradientBrushProperties properties = new RadialGradientBrushProperties();
                // The centre, radii, origin offset and opacity are carried over from the old brush.
                properties.Center = brush.Center;
                properties.RadiusX = brush.RadiusX;
                properties.RadiusY = brush.RadiusY;
                properties.GradientOriginOffset = brush.GradientOriginOffset;
                float opacity = brush.Opacity;
                
                // Disposed only after its values have been read. The new brush is created on the
                // same target as the old one.
                brush.Dispose();
                using (GradientStopCollection collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                    brush = new SharpDX.Direct2D1.RadialGradientBrush(target, properties, collection);
                brush.Transform = matrix;
                brush.Opacity = opacity;
            }
        }

        protected override GameUtils.Math.Vector2 Center
        {
            get
            {
                return Direct2DHelper.PointFToVector2(brush.Center);
            }
            set
            {
                brush.Center = Direct2DHelper.Vector2ToPointF(value);
            }
        }

        protected override float RadiusX
        {
            get
            {
                return brush.RadiusX;
            }
            set
            {
                brush.RadiusX = value;
            }
        }

        protected override float RadiusY
        {
            get
            {
                return brush.RadiusY;
            }
            set
            {
                brush.RadiusY = value;
            }
        }

        protected override Vector2 OriginOffset
        {
            get
            {
                return Direct2DHelper.PointFToVector2(brush.GradientOriginOffset);
            }
            set
            {
                // The offset moves the gradient's origin relative to the centre, so the origin
                // follows Center when the centre moves.
                brush.GradientOriginOffset = Direct2DHelper.Vector2ToPointF(value);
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

        internal Direct2DRadialGradientBrush(SharpDX.Direct2D1.RenderTarget target, GameUtils.Graphics.GradientStop[] stops, Vector2 center, float radiusX, float radiusY)
        {
            matrix = Matrix3x2.Identity;
            this.target = target;
            this.stops = stops;
            // A new properties struct is all zero, so the origin offset is (0,0) and the gradient
            // starts at the centre until OriginOffset is set.
            RadialGradientBrushProperties properties = new RadialGradientBrushProperties();
            properties.Center = Direct2DHelper.Vector2ToPointF(center);
            properties.RadiusX = radiusX;
            properties.RadiusY = radiusY;

            using (GradientStopCollection collection = new SharpDX.Direct2D1.GradientStopCollection(target, Direct2DHelper.ConvertStops(stops)))
                brush = new SharpDX.Direct2D1.RadialGradientBrush(target, properties, collection);
        }
        
        protected override void SetTransform(GameUtils.Math.Matrix2x3 matrix)
        {
            // Same mapping as the linear brush: the offsets go to the translation row, [0,0] and
            // [1,1] to M11 and M22, [1,0] to M12 and [0,1] to M21. Every element of the zeroed
            // matrix is set.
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
            // Resets both the native brush and the stored copy, so a later stop change does not
            // bring back an old transform.
            brush.Transform = Matrix3x2.Identity;
            matrix = Matrix3x2.Identity;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the native brush whatever the disposing flag says.
            brush.Dispose();
        }
    }
}
