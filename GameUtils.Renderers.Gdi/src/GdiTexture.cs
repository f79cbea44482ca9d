/*
 * Wraps a System.Drawing Bitmap loaded once from a file path or a stream. Width and height are
 * read from it, and it is disposed with the texture whatever the disposing flag.
 */
using System;
using GameUtils.Graphics.Data;
using G = System.Drawing;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GameUtils.Renderers.Gdi
{
    class GdiTexture : TextureData
    {
        readonly Bitmap bmp;
        internal Bitmap GetBitmap()
        {
            return bmp;
        }

        protected override int Width { get { return bmp.Width; } }
        protected override int Height { get { return bmp.Height; } }

        public GdiTexture(String path)
        {
            bmp = new G.Bitmap(path);
        }

        public GdiTexture(Stream stream)
        {
            bmp = new Bitmap(stream);
        }

        protected override void Dispose(bool disposing)
        {
            bmp.Dispose();
        }
    }
}
