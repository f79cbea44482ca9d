/*
 * Wraps a Direct2D bitmap brush so that renderer-neutral texture brush data can drive it. The
 * constructor and the Texture setter both look up the texture's renderer data, require it to be a
 * Direct2D texture, and give its bitmap to the brush. The brush is created once. After that, only
 * its bitmap, extend modes, opacity and transform change. SetTransform converts the library's 2x3
 * matrix into a SharpDX Matrix3x2.
 */
using System;
using SharpDX.Direct2D1;
using GameUtils.Math;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DTextureBrush : TextureBrushData, IDirect2DBrush
    {
        /// <summary>
        /// Built in the constructor and changed in place by every setter. Brush hands it to the
        /// renderer, and Dispose releases it.
        /// </summary>
        private readonly BitmapBrush brush;
        private Texture texture;

        public SharpDX.Direct2D1.Brush Brush
        {
            get { return brush; }
        }

        protected override Texture Texture
        {
            get
            {
                return texture;
            }
            set
            {
                Direct2DTexture d2dTexture;
                try
                {
                    // A texture from another renderer fails the cast as InvalidCastException,
                    // which is rethrown as ArgumentException.
                    d2dTexture = (Direct2DTexture)GetResourceData<TextureData>(value);
                }
                catch (InvalidCastException e)
                {
                    throw new ArgumentException("Diese Texture ist nicht kompatibel.", e);
                }
                // The field is assigned only after the cast succeeds, so a rejected texture leaves
                // the previous texture and bitmap in place.
                texture = value;
                brush.Bitmap = d2dTexture.GetBitmap();
            }
        }

        protected override TextureWrapMode WrapMode
        {
            get
            {
                // Only the X mode is read back, because the setter always writes the same value to
                // X and Y. The enum casts map by numeric value.
                return (TextureWrapMode)brush.ExtendModeX;
            }
            set
            {
                brush.ExtendModeX = (ExtendMode)value;
                brush.ExtendModeY = (ExtendMode)value;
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

        internal Direct2DTextureBrush(RenderTarget target, Texture texture)
        {
            Direct2DTexture d2dTexture;
            try
            {
                d2dTexture = (Direct2DTexture)GetResourceData<TextureData>(texture);
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("Diese Texture ist nicht kompatibel.", e);
            }
            this.texture = texture;
            brush = new BitmapBrush(target, d2dTexture.GetBitmap());
        }

        protected override void SetTransform(Matrix2x3 matrix)
        {
            global::SharpDX.Matrix3x2 transform = new global::SharpDX.Matrix3x2();
            transform.TranslationVector = new global::SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            // ScaleVector fills M11 and M22 from the diagonal, and the shear terms are copied
            // after it. For example, scale 2 by 3 with offset (10, 5) gives M11 = 2, M22 = 3, M31
            // = 10, M32 = 5.
            transform.ScaleVector = new global::SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            transform.M12 = matrix[1, 0];
            transform.M21 = matrix[0, 1];
            brush.Transform = transform;
        }

        protected override void ResetTransform()
        {
            // Identity discards any earlier SetTransform, so the bitmap maps one-to-one again.
            brush.Transform = global::SharpDX.Matrix3x2.Identity;
        }

        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
}
