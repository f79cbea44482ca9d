/*
 * Wraps Direct2D brushes, bitmaps and text settings behind the engine's graphics data base
 * classes, so drawing code can get the native brush through IDirect2DBrush. Solid color brushes
 * convert colors through Direct2DHelper on every get and set. Texture brushes look up the
 * Direct2DTexture behind a Graphics.Texture and bind its bitmap. Direct2DTexture loads an image
 * with System.Drawing, reorders each pixel's bytes into a stream and creates a Direct2D bitmap on
 * the given device context. The text format only stores alignment and wrapping values in plain
 * properties.
 */
using System;
using System.Drawing.Imaging;

using Color4 = GameUtils.Graphics.Color4;

using GameUtils.Math;

using D2D1 = SharpDX.Direct2D1;

using GameUtils.Graphics.Data;

using SharpDX.Direct2D1;

namespace GameUtils.Renderers.Direct2D1_1
{
    /// <summary>
    /// Lets drawing code get the native brush without knowing which kind of brush it is.
    /// </summary>
    interface IDirect2DBrush
    {
        D2D1.Brush Brush
        {
            get;
        }
    }
    class Direct2DSolidColorBrush : SolidColorBrushData, IDirect2DBrush
    {
        private readonly D2D1.SolidColorBrush brush;

        public D2D1.Brush Brush
        {
            get { return brush; }
        }

        protected override Color4 Color
        {
            // Nothing is cached here, so reads return whatever the native brush currently holds,
            // converted back to the engine color type.
            get { return Direct2DHelper.D2DColorToGraphicsColor(brush.Color); }
            set { brush.Color = Direct2DHelper.GraphicsColorToD2DColor(value); }
        }

        protected override float Opacity
        {
            get { return brush.Opacity; }
            set { brush.Opacity = value; }
        }

        internal Direct2DSolidColorBrush(D2D1.RenderTarget target, Color4 color)
        {
            this.brush = new D2D1.SolidColorBrush(target, Direct2DHelper.GraphicsColorToD2DColor(color));
        }

        /// <summary>
        /// Left empty, since a solid color looks the same under any transform.
        /// </summary>
        protected override void SetTransform(Matrix2x3 matrix)
        {
            
        }

        protected override void ResetTransform()
        {

        }

        /// <summary>
        /// Releases the native brush whatever the value of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
    class Direct2DTextureBrush : TextureBrushData, IDirect2DBrush
    {
        private readonly D2D1.BitmapBrush brush;
        private Graphics.Texture texture;

        public D2D1.Brush Brush
        {
            get { return brush; }
        }

        protected override Graphics.Texture Texture
        {
            get
            { return texture; }
            set
            {
                // The texture's backend data must be a Direct2DTexture. A failed cast becomes an
                // ArgumentException, and both the field and the bound bitmap are left unchanged.
                Direct2DTexture d2dTexture;
                try
                { d2dTexture = (Direct2DTexture)GetResourceData<TextureData>(value); }
                catch (InvalidCastException e)
                {
                    throw new ArgumentException("Diese Texture ist nicht kompatibel.", e);
                }
                this.texture = value;
                brush.Bitmap = d2dTexture.GetBitmap();
            }
        }

        protected override Graphics.TextureWrapMode WrapMode
        {
            // Only the X mode is read back, because the setter always writes the same mode to X
            // and Y. The casts rely on TextureWrapMode and ExtendMode sharing numeric values.
            get { return (Graphics.TextureWrapMode)brush.ExtendModeX; }
            set {
                brush.ExtendModeX = (ExtendMode)value;
                brush.ExtendModeY = (ExtendMode)value;
            }
        }

        protected override float Opacity
        {
            get { return brush.Opacity; }
            set { brush.Opacity = value; }
        }

        internal Direct2DTextureBrush(D2D1.RenderTarget target, Graphics.Texture texture)
        {
            // Same compatibility check as the Texture setter, so the brush is never created from a
            // bitmap that belongs to another backend.
            Direct2DTexture d2dTexture;
            try
            { d2dTexture = (Direct2DTexture)GetResourceData<TextureData>(texture); }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("Diese Texture ist nicht kompatibel.", e);
            }
            this.texture = texture;
            this.brush = new D2D1.BitmapBrush(target, d2dTexture.GetBitmap());
        }

        /// <summary>
        /// Offsets become the translation and the [0,0] and [1,1] entries become the scale. The
        /// off-diagonal entries are swapped: matrix[1,0] goes to M12 and matrix[0,1] goes to M21.
        /// For example, a matrix with [0,1] = 0.5 gives M21 = 0.5.
        /// </summary>
        protected override void SetTransform(Matrix2x3 matrix)
        {
            SharpDX.Matrix3x2 m = new SharpDX.Matrix3x2();
            m.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            m.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            m.M12 = matrix[1, 0];
            m.M21 = matrix[0, 1];

            brush.Transform = m;
        }

        protected override void ResetTransform()
        {
            // The identity transform maps the bitmap back onto drawing space without any offset or
            // scale.
            this.brush.Transform = SharpDX.Matrix3x2.Identity;
        }

        protected override void Dispose(bool disposing)
        {
            brush.Dispose();
        }
    }
    class Direct2DTexture : TextureData
    {
        private readonly D2D1.Bitmap1 bmp;

        public D2D1.Bitmap1 GetBitmap()
        {
            return bmp;
        }

        protected override int Width
        {
            get { return bmp.PixelSize.Width; }
        }

        protected override int Height
        {
            get { return bmp.PixelSize.Height; }
        }

        private static SharpDX.Direct2D1.Bitmap1 ConvertBitmap(SharpDX.Direct2D1.DeviceContext deviceContext, System.Drawing.Bitmap bitmap)
        {
            // Four bytes per pixel with no row padding. A width of 100 gives a stride of 400 and a
            // stream of 400 × height bytes.
            int stride = bitmap.Width * 4;
            using (var tempStream = new SharpDX.DataStream(bitmap.Height * stride, true, true))
            {
                // Lock System.Drawing.Bitmap
                var bitmapRectangle = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
                // 32bpp premultiplied ARGB is stored little-endian, so each pixel sits in memory
                // as the bytes B, G, R, A.
                var bitmapData = bitmap.LockBits(bitmapRectangle, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                // Convert all pixels 
                unsafe
                {
                    uint* bits = (uint*)bitmapData.Scan0;
                    // At 32 bits per pixel each row is exactly width × 4 bytes, so one flat index
                    // walks every row.
                    for (int index = 0; index < bitmap.Width * bitmap.Height; index++)
                    {
                        // Writes bytes 2, 1, 0, 3 (R, G, B, A) to match R8G8B8A8. A pixel stored
                        // as B=10, G=20, R=30, A=255 is written as 30, 20, 10, 255.
                        var b = (byte*)&bits[index];
                        tempStream.Write<byte>(*(b + 2));
                        tempStream.Write<byte>(*(b + 1));
                        tempStream.Write<byte>(*b);
                        tempStream.Write<byte>(*(b + 3));
                    }
                }
                // Release System.Drawing.Bitmap
                bitmap.UnlockBits(bitmapData);

                // Create a D2D bitmap
                tempStream.Position = 0;

                // Premultiplied alpha matches the PArgb format used for the lock, so the color
                // values pass through unscaled.
                var bitmapProperties = new SharpDX.Direct2D1.BitmapProperties1(new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied));
                var size = new SharpDX.Size2(bitmap.Width, bitmap.Height);

                return new SharpDX.Direct2D1.Bitmap1(deviceContext, size, tempStream, stride, bitmapProperties);
            }
        }

        internal Direct2DTexture(SharpDX.Direct2D1.DeviceContext deviceContext, string path)
        {
            // The System.Drawing bitmap is only needed during conversion and is disposed as soon
            // as it is done.
            using (var bitmap = new System.Drawing.Bitmap(path))
            {
                this.bmp = ConvertBitmap(deviceContext, bitmap);
            }
        }
        internal Direct2DTexture(SharpDX.Direct2D1.DeviceContext deviceContext, System.IO.Stream stream)
        {
            using (var bitmap = new System.Drawing.Bitmap(stream))
            {
                this.bmp = ConvertBitmap(deviceContext, bitmap);
            }
        }

        /// <summary>
        /// Releases the native bitmap whatever the value of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bmp.Dispose();
        }
    }
    /// <summary>
    /// Holds its settings in auto-properties only and wraps no native object.
    /// </summary>
    class Direct2DTextFormat : TextFormatData
    {
        protected override Graphics.HorizontalAlignment HorizontalAlignment { get; set; }

        protected override Graphics.VerticalAlignment VerticalAlignment { get; set; }

        protected override Graphics.WordWrapping WordWrapping { get; set; }
    }
}
