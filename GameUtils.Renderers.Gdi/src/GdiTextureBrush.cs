/*
 * Wraps a GDI+ texture's bitmap in a texture brush whose opacity is baked into a private copy of
 * that bitmap. Setting the texture or the opacity redraws the copy through an alpha color matrix
 * and rebuilds the brush. The wrap mode and transform live in fields, so every rebuilt brush gets
 * them back. This object owns the brush, the bitmap copy and the transform matrix, and releases
 * all three on dispose.
 */
using System;
using System.Drawing;
using GameUtils.Math;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using TextureBrush = System.Drawing.TextureBrush;

namespace GameUtils.Renderers.Gdi {
    internal class GdiTextureBrush : TextureBrushData, IGdiBrush {
        private TextureBrush brush;
        private Texture texture;
        private Bitmap bmp;
        private float opacity;
        /// <summary>
        /// Remembered so CreateBrush can apply it to each new brush; starts as Tile.
        /// </summary>
        private System.Drawing.Drawing2D.WrapMode wrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
        /// <summary>
        /// Null means no transform; otherwise it is reapplied on every rebuild.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix matrix;

        public Brush Brush {
            get { return this.brush; }
        }

        protected override Texture Texture {
            get { return this.texture; }
            set {
                if (value == null) { throw new ArgumentNullException("value"); }
                GdiTexture gdiTexture;
                try {
                    // The cast runs before any field changes, so an incompatible texture leaves
                    // the current brush working.
                    gdiTexture = (GdiTexture)this.GetResourceData(value);
                }
                catch (InvalidCastException ex) {
                    throw new ArgumentException("Diese Texture ist nicht kompatibel.",ex);
                }
                this.texture = value;
                this.brush.Dispose();
                this.bmp.Dispose();
                // The copy takes the new texture's size, because CreateBrush draws the source at
                // the bitmap's own dimensions.
                this.bmp = new Bitmap(gdiTexture.GetBitmap().Width, gdiTexture.GetBitmap().Height);
                this.brush = CreateBrush();
            }
        }

        protected override TextureWrapMode WrapMode {
            get {
                // Clamp maps to None, Tile to Tile, and any other GDI mode (such as TileFlipXY)
                // reads back as Mirror.
                switch (this.brush.WrapMode) {
                    case System.Drawing.Drawing2D.WrapMode.Tile:
                        return TextureWrapMode.Tile;
                    case System.Drawing.Drawing2D.WrapMode.Clamp:
                        return TextureWrapMode.None;
                    default:
                        return TextureWrapMode.Mirror;
                }
            }
            set {
                switch (value) {
                    case TextureWrapMode.None:
                        this.wrapMode = System.Drawing.Drawing2D.WrapMode.Clamp;
                        break;
                    case TextureWrapMode.Tile:
                        this.wrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
                        break;
                    default:
                        this.wrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                        break;
                }
                // Stored as well as applied, so a later rebuild keeps the same wrap mode.
                this.brush.WrapMode = this.wrapMode;
            }
        }

        protected override float Opacity {
            get { return this.opacity; }
            set {
                // Out-of-range values are clamped: 1.5 becomes 1 and -0.2 becomes 0.
                if (value > 1) { this.opacity = 1.0f; }
                else if (value < 0) { this.opacity = 0.0f; }
                else { this.opacity = value; }
                this.brush.Dispose();
                Bitmap oldBmp = this.bmp;
                // A blank bitmap of the same size is needed, since drawing over the old copy would
                // blend with its already faded pixels.
                this.bmp = new Bitmap(oldBmp.Width, oldBmp.Height);
                oldBmp.Dispose();
                this.brush = this.CreateBrush();
            }
        }

        #region Internal Members
        private TextureBrush CreateBrush() {
            ColorMatrix colMatrix = new ColorMatrix();
            // Update alpha:
            colMatrix.Matrix33 = this.opacity;
            ImageAttributes imgAttrs = new ImageAttributes();
            imgAttrs.SetColorMatrix(colMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            // Write ImageAttrs to Bitmap:

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(this.bmp)) {
                // The whole texture is drawn into the copy one to one, with the alpha matrix
                // applied.
                g.DrawImage(((GdiTexture)this.GetResourceData(this.texture)).GetBitmap(),
                    new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                    0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imgAttrs);
            }
            imgAttrs.Dispose();
            TextureBrush brush = new TextureBrush(this.bmp, this.wrapMode);
            // A transform set earlier must survive the rebuild.
            if (this.matrix != null) {
                brush.Transform = this.matrix;
            }
            return brush;
        }
        #endregion

        #region Initializing
        internal GdiTextureBrush(Texture texture) {
            GdiTexture gdiTexture;
            try {
                gdiTexture = (GdiTexture)this.GetResourceData(texture);
            }
            catch (InvalidCastException ex) {
                throw new ArgumentException("Diese Texture ist nicht kompatibel.",ex);
            }
            this.texture = texture;
            this.bmp = new Bitmap(gdiTexture.GetBitmap().Width, gdiTexture.GetBitmap().Height);
            // Full opacity means the first copy keeps the texture's original alpha.
            this.opacity = 1.0f;
            this.brush = this.CreateBrush();
         }

        
        #endregion

        #region Transforming
        protected override void SetTransform(GameUtils.Math.Matrix2x3 matrix) {
            // The Matrix2x3 elements are mapped to GDI's m11, m12, m21, m22, dx, dy in that order.
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix(matrix[0, 0], matrix[1, 0],
                matrix[0, 1], matrix[1, 1], matrix.OffsetX, matrix.OffsetY);
            this.brush.Transform = m;
            // The old matrix is released only after the brush holds the new one.
            if (this.matrix != null) { this.matrix.Dispose(); }
            this.matrix = m;
        }

        protected override void ResetTransform() {
            this.brush.ResetTransform();
            if (this.matrix != null) { this.matrix.Dispose(); }
            // Cleared so CreateBrush does not reapply a stale transform.
            this.matrix = null;
        }
        #endregion


        protected override void Dispose(bool disposing) {
            this.brush.Dispose();
            this.bmp.Dispose();
            if (this.matrix != null) { this.matrix.Dispose(); }
        }
    }
}
