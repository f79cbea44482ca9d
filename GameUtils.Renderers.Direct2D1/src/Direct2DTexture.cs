/*
 * Loads an image through GDI+ from a file path or a stream and copies its pixels into a Direct2D
 * bitmap on the given render target. The GDI+ bitmap is disposed once the copy is made, so only
 * the Direct2D bitmap stays alive. That bitmap also supplies the reported width and height.
 */
using System;
using System.IO;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using SharpDX;
using SharpDX.Direct2D1;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DTexture : TextureData
    {
        private readonly Bitmap bmp;

        public Bitmap GetBitmap()
        {
            return bmp;
        }

        protected override int Width
        {
            get
            {
                return bmp.PixelSize.Width;
            }
        }

        protected override int Height
        {
            get
            {
                return bmp.PixelSize.Height;
            }
        }

        private unsafe static Bitmap ConvertBitmap(RenderTarget renderTarget, System.Drawing.Bitmap bitmap)
        {
            // Four bytes per pixel with no row padding, so the rows sit back to back in the
            // stream.
            int stride = bitmap.Width * 4;
            using (var s = new SharpDX.DataStream(bitmap.Height * stride, true, true))
            {
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
                // GDI+ converts to premultiplied 32-bit ARGB while locking. That format is stored
                // in memory as blue, green, red, alpha bytes.
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                uint* rawSource = (uint*)bitmapData.Scan0;
                // Walks all width times height pixels as one run from Scan0.
                for (int i = 0; i < bitmap.Width * bitmap.Height; i++)
                {
                    Byte* ptr = (Byte*)rawSource;
                    // The bytes are reordered from blue, green, red, alpha to red, green, blue,
                    // alpha to match the R8G8B8A8 format below.
                    s.Write(ptr[2]);
                    s.Write(ptr[1]);
                    s.Write(ptr[0]);
                    s.Write(ptr[3]);
                    rawSource++;
                }
                bitmap.UnlockBits(bitmapData);
                // Writing left the stream at its end; it is rewound to the first pixel before
                // Direct2D reads it.
                s.Position = 0;
                // Premultiplied alpha matches the locked GDI+ format, so the color values are
                // copied unchanged.
                BitmapProperties properties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied));
                return new Bitmap(renderTarget, new Size2(bitmap.Width, bitmap.Height), s, stride, properties);
            }
        }

        internal Direct2DTexture(RenderTarget target, string path)
        {
            // The GDI+ bitmap is needed only for the conversion and is disposed as soon as the
            // Direct2D copy exists.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(path))
            {
                this.bmp = ConvertBitmap(target, bmp);
            }
        }

        internal Direct2DTexture(RenderTarget target, System.IO.Stream stream)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream))
            {
                this.bmp = ConvertBitmap(target, bmp);
            }
        }

        protected override void Dispose(bool disposing)
        {
            bmp.Dispose();
        }
    }
}
