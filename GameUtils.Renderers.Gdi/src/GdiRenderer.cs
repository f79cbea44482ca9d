/*
 * Renders 2D drawing calls into an off-screen 32-bit ARGB bitmap with System.Drawing, then copies
 * that bitmap to a Windows Forms control once per frame through GDI BitBlt. Initialize binds the
 * control, sets frame pacing and anti-aliasing, and builds the bitmap and its Graphics. Every
 * drawing call must come between BeginRender and EndRender, which a flag enforces. Brushes, fonts,
 * text formats, textures and geometries are resolved to GDI objects through the base class's
 * resource data. A stored transform and a stack of clip paths carry state from call to call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using Rectangle = GameUtils.Math.Rectangle;
using InterpolationMode = GameUtils.Graphics.InterpolationMode;

namespace GameUtils.Renderers.Gdi
{
    public class GdiRenderer : Renderer
    {
        #region Inner Types

        /// <summary>
        /// Raster operation codes for BitBlt; only Srccopy is used, so the back buffer's pixels
        /// overwrite the window's.
        /// </summary>
        private enum TernaryRasterOperations : uint
        {
            Srccopy = 0x00CC0020
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created lazily by the Factory property and dropped on Dispose.
        /// </summary>
        private GdiFactory factory;
        /// <summary>
        /// The control that frames are presented to; its client size also decides the back buffer's
        /// size.
        /// </summary>
        private Control surface;
        /// <summary>
        /// True only between BeginRender and EndRender; CheckRenderState refuses drawing calls
        /// while it is false.
        /// </summary>
        private bool rendering;
        /// <summary>
        /// Back buffer that all drawing goes into; CreateDevice replaces it whole rather than
        /// resizing it in place.
        /// </summary>
        private Bitmap bmp;
        /// <summary>
        /// Graphics over bmp, recreated together with it, so settings that CreateDevice does not
        /// re-apply do not survive a rebuild.
        /// </summary>
        private System.Drawing.Graphics device;
        private bool initialized;
        /// <summary>
        /// True only for PresentationOption.Limited; only then does sw exist and EndRender pace
        /// frames.
        /// </summary>
        private bool enableVSync;
        private bool enableAntiAlias;
        private Stopwatch sw;
        /// <summary>
        /// Clip paths in push order; the top entry is the clip in force, and PopClip restores the
        /// one beneath it.
        /// </summary>
        private Stack<GraphicsPath> layers;
        /// <summary>
        /// Last matrix from SetTransform, or null for identity; kept so CreateDevice can put it on
        /// each new Graphics.
        /// </summary>
        private Matrix transformationMatrix;
        /// <summary>
        /// Set by the control's Resize handler and consumed by EndRender, which rebuilds the
        /// buffer.
        /// </summary>
        private bool resized;
        /// <summary>
        /// Set after a rebuild so that the next EndRender presents without waiting out the frame
        /// interval.
        /// </summary>
        private bool forceImmediatelyDraw;

        #endregion

        #region DLL Imports

        /// <summary>
        /// BitBlt and the DC functions below are used only by EndRender to copy the back buffer
        /// onto the window.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjSource, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        #region Constructors

        public GdiRenderer()
        {
        }

        #endregion

        #region Protected Properties

        protected override Factory Factory
        {
            // Created on first use, so a factory exists even before Initialize has run.
            get { return factory ?? (factory = new GdiFactory()); }
        }

        #endregion

        #region Public Properties

        public override Version PlatformVersion
        {
            get { return new Version(5, 1); }
        }

        /// <summary>
        /// The back buffer's size, which follows the client area but keeps its last size while the
        /// window is minimized.
        /// </summary>
        public override Rectangle SurfaceBounds
        {
            // Reads bmp, so Initialize must have run first.
            get { return new Rectangle(0, 0, bmp.Width, bmp.Height); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes the old Graphics and bitmap, then creates a new pair matching the control's
        /// current client size. The quality settings are chosen from enableAntiAlias. The stored
        /// transform is re-applied because a fresh Graphics starts at identity. Called from
        /// Initialize and from EndRender after a resize.
        /// </summary>
        private void CreateDevice()
        {
            if (device != null)
                device.Dispose();
            if (bmp != null)
                bmp.Dispose();

            bmp = new Bitmap(surface.ClientSize.Width, surface.ClientSize.Height, PixelFormat.Format32bppArgb);

            device = System.Drawing.Graphics.FromImage(bmp);

            // Anti-aliasing switches shape smoothing, pixel offsets and text hinting together; the
            // else branch sets all three for speed.
            if (this.enableAntiAlias)
            {
                device.SmoothingMode = SmoothingMode.AntiAlias;
                device.PixelOffsetMode = PixelOffsetMode.HighQuality;
                device.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            }
            else
            {
                device.SmoothingMode = SmoothingMode.HighSpeed;
                device.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                device.TextRenderingHint = TextRenderingHint.SystemDefault;
            }

            if (transformationMatrix != null)
                device.Transform = transformationMatrix;
        }

        /// <summary>
        /// Must run before BeginRender. It subscribes to the control's Resize event, starts an
        /// empty clip stack and creates the first back buffer. Frame pacing is set up only for
        /// PresentationOption.Limited, and anti-aliasing only for AntiAliasMode.AntiAlias; any
        /// other values leave both off.
        /// </summary>
        protected override void Initialize(Control surface, PresentationOption presentationOption, AntiAliasMode antiAliasMode)
        {
            this.surface = surface;
            // Only raises a flag; the buffer is rebuilt in EndRender, between frames. A zero-sized
            // client area, as when the window is minimized, keeps the old buffer.
            this.surface.Resize += (sender, e) => { if (surface.ClientSize.Width > 0 && surface.ClientSize.Height > 0) resized = true; };
            layers = new Stack<GraphicsPath>();

            initialized = true;
            if (presentationOption == PresentationOption.Limited)
            {
                enableVSync = true;
                sw = new Stopwatch();
            }

            enableAntiAlias = antiAliasMode == AntiAliasMode.AntiAlias;

            CreateDevice();
        }

        /// <summary>
        /// Opens a frame; drawing calls throw unless this has run and EndRender has not yet been
        /// called.
        /// </summary>
        protected override void BeginRender()
        {
            if (!initialized)
                throw new InvalidOperationException("Der Renderer muss initialisiert werden, bevor er verwendet werden kann.");

            rendering = true;
        }

        /// <summary>
        /// Closes the frame, waits if pacing is on, copies the back buffer to the control, then
        /// handles a pending resize. The copy comes before the rebuild, so the frame just drawn is
        /// shown at the old size and the next frame goes into the new buffer.
        /// </summary>
        protected override void EndRender()
        {
            rendering = false;

            if (enableVSync)
            {
                // The wait is skipped on the first paced frame, when the stopwatch has not started
                // yet, and after a resize so that the new size shows at once. Otherwise it sleeps
                // up to 15 ms, then spins until 1000/60, about 16.67 ms, has passed since the last
                // restart. With 5 ms of drawing it sleeps 10 ms and spins about 1.67 ms; a 20 ms
                // frame goes straight on.
                if (sw.IsRunning && !resized && !forceImmediatelyDraw)
                {
                    if (sw.ElapsedMilliseconds < 15)
                        Thread.Sleep(System.Math.Max(15 - (int)sw.ElapsedMilliseconds, 0));

                    TimeSpan elapsed;
                    do
                    {
                        elapsed = sw.Elapsed;
                    } while (elapsed.TotalMilliseconds < 1000.0 / 60);
                }

                forceImmediatelyDraw = false;
                // Restarted after the wait, so the next interval counts that frame's drawing time
                // plus the blit below.
                sw.Restart();
            }

            // Without a window handle the frame is dropped, but a pending resize is still handled
            // below.
            if (surface.IsHandleCreated)
            {
                System.Drawing.Graphics g = surface.CreateGraphics();
                // GetHbitmap creates a GDI bitmap from the back buffer, and BitBlt copies it out
                // of a memory DC that is compatible with the window's DC.
                IntPtr hDC = g.GetHdc();
                IntPtr hMemDC = CreateCompatibleDC(hDC);
                IntPtr hBmp = bmp.GetHbitmap();

                IntPtr hOldBmp = SelectObject(hMemDC, hBmp);
                // Copies the full buffer to the top-left corner of the client area.
                BitBlt(hDC, 0, 0, bmp.Width, bmp.Height, hMemDC, 0, 0, TernaryRasterOperations.Srccopy);

                // Cleanup runs in reverse order of creation, and the HDC is released before the
                // Graphics is disposed; the bitmap is selected out first, as a selected one cannot
                // be deleted. An exception before this point leaks these handles.
                SelectObject(hMemDC, hOldBmp);
                DeleteObject(hBmp);
                DeleteDC(hMemDC);
                g.ReleaseHdc(hDC);
                g.Dispose();
            }

            // The buffer is rebuilt only after presenting; forceImmediatelyDraw lets the next
            // EndRender skip the wait.
            if (resized)
            {
                CreateDevice();
                forceImmediatelyDraw = true;
                resized = false;
            }
        }

        /// <summary>
        /// Every drawing, clip and clear call runs this guard first; SetTransform, ResetTransform
        /// and MeasureText do not, so they also work outside a frame.
        /// </summary>
        private void CheckRenderState()
        {
            if (!rendering)
                throw new InvalidOperationException("Zeichenvorgänge sind nur zwischen \"BeginRender\" und \"EndRender\" gültig.");
        }

        /// <summary>
        /// Returns the GDI brush behind a brush resource, which is not disposed here. A null brush
        /// throws ArgumentNullException. Resource data that is not an IGdiBrush raises
        /// ArgumentException, with the cast error as its inner exception.
        /// </summary>
        private System.Drawing.Brush ConvertBrush<T>(Brush<T> brush) where T : GameUtils.Graphics.Data.BrushData
        {
            if (brush == null)
                throw new ArgumentNullException("brush");

            try
            {
                return ((IGdiBrush)GetResourceData(brush)).Brush;
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Brush-Objekt ist nicht kompatibel.", ex);
            }
        }

        /// <summary>
        /// Builds a new pen on every call, and the caller must dispose it. Without a stroke style
        /// the pen keeps GDI+ defaults: solid, with flat caps.
        /// </summary>
        private System.Drawing.Pen GetPen(System.Drawing.Brush brush, float strokeWidth, StrokeStyle? strokeStyle)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(brush, strokeWidth);
            if (strokeStyle != null)
            {
                pen.StartCap = GdiHelper.GetLineCap(strokeStyle.Value.StartCap);
                pen.EndCap = GdiHelper.GetLineCap(strokeStyle.Value.EndCap);
                pen.DashCap = GdiHelper.GetDashCap(strokeStyle.Value.DashCap);
                pen.DashOffset = strokeStyle.Value.DashOffset;
                // A dash pattern is copied only for the Custom style; DashStyle is set last, so
                // the converted style is the one left in force.
                if (strokeStyle.Value.DashStyle == GameUtils.Graphics.DashStyle.Custom)
                    pen.DashPattern = strokeStyle.Value.DashPattern;
                // Converted by numeric cast, so the two LineJoin enums must keep matching values.
                pen.LineJoin = (System.Drawing.Drawing2D.LineJoin)strokeStyle.Value.LineJoin;
                pen.MiterLimit = strokeStyle.Value.MiterLimit;
                pen.DashStyle = GdiHelper.GetDashStyle(strokeStyle.Value.DashStyle);
            }
            return pen;
        }

        /// <summary>
        /// Both public overloads funnel here, passing null when no stroke style is given. Ellipses,
        /// rectangles, polygons and geometries follow the same pattern.
        /// </summary>
        private void DrawLineInner<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            using (System.Drawing.Pen pen = GetPen(br, strokeWidth, strokeStyle))
            {
                device.DrawLine(pen, GdiHelper.Vector2ToPointF(p1), GdiHelper.Vector2ToPointF(p2));
            }
        }

        public override void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth = 1.0f)
        {
            DrawLineInner(p1, p2, brush, strokeWidth, null);
        }

        public override void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            DrawLineInner(p1, p2, brush, strokeWidth, strokeStyle);
        }

        private void DrawEllipseInner<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            using (System.Drawing.Pen pen = GetPen(br, strokeWidth, strokeStyle))
            {
                device.DrawEllipse(pen, GdiHelper.GetEllipseRect(ellipse));
            }
        }

        public override void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth = 1.0f)
        {
            DrawEllipseInner(ellipse, brush, strokeWidth, null);
        }

        public override void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            DrawEllipseInner(ellipse, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Fills with the brush directly, so no pen is created and no stroke width applies.
        /// </summary>
        public override void FillEllipse<T>(Ellipse ellipse, Brush<T> brush)
        {
            CheckRenderState();

            System.Drawing.Brush br = ConvertBrush(brush);

            device.FillEllipse(br, GdiHelper.GetEllipseRect(ellipse));
        }

        private void DrawRectangleInner<T>(Rectangle rect, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            using (System.Drawing.Pen pen = GetPen(br, strokeWidth, strokeStyle))
            {
                device.DrawRectangle(pen, rect.Location.X, rect.Location.Y, rect.Size.X, rect.Size.Y);
            }
        }

        public override void DrawRectangle<T>(Rectangle rect, Brush<T> brush, float strokeWidth = 1.0f)
        {
            DrawRectangleInner(rect, brush, strokeWidth, null);
        }

        public override void DrawRectangle<T>(Rectangle rect, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            DrawRectangleInner(rect, brush, strokeWidth, strokeStyle);
        }

        public override void FillRectangle<T>(Rectangle rect, Brush<T> brush)
        {
            CheckRenderState();

            System.Drawing.Brush br = ConvertBrush(brush);

            device.FillRectangle(br, GdiHelper.ConvertRectangle(rect));
        }

        private void DrawPolygonInner<T>(Polygon polygon, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            using (System.Drawing.Pen pen = GetPen(br, strokeWidth, strokeStyle))
            {
                // Points are copied one to one into PointF; DrawPolygon closes the outline back to
                // the first point.
                System.Drawing.PointF[] points = new System.Drawing.PointF[polygon.Points.Length];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new System.Drawing.PointF(polygon.Points[i].X, polygon.Points[i].Y);

                device.DrawPolygon(pen, points);
            }
        }

        public override void DrawPolygon<T>(Polygon polygon, Brush<T> brush, float strokeWidth = 1.0f)
        {
            DrawPolygonInner(polygon, brush, strokeWidth, null);
        }

        public override void DrawPolygon<T>(Polygon polygon, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            DrawPolygonInner(polygon, brush, strokeWidth, strokeStyle);
        }

        public override void FillPolygon<T>(Polygon polygon, Brush<T> brush)
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            // This FillPolygon overload uses GDI+'s alternate fill mode, so the overlapping parts
            // of a self-crossing polygon stay empty.
            System.Drawing.PointF[] points = new System.Drawing.PointF[polygon.Points.Length];
            for (int i = 0; i < points.Length; i++)
                points[i] = new System.Drawing.PointF(polygon.Points[i].X, polygon.Points[i].Y);

            device.FillPolygon(br, points);
        }

        /// <summary>
        /// Resolves the font, the brush and the optional format to GDI objects, turning each
        /// mismatch into an ArgumentException, then draws the string into the layout rectangle. A
        /// null format falls back to the shared generic default format.
        /// </summary>
        private void DrawTextInner<T>(string text, GameUtils.Graphics.Font font, Brush<T> brush, Rectangle rect, TextFormat format) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            GdiFont gdiFont;
            try
            {
                gdiFont = (GdiFont)GetResourceData(font);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", ex);
            }

            System.Drawing.Brush br = ConvertBrush(brush);

            System.Drawing.StringFormat sFormat;
            if (format != null)
            {
                try
                {
                    sFormat = ((GdiTextFormat)GetResourceData(format)).GetStringFormat();
                }
                catch (InvalidCastException ex)
                {
                    throw new ArgumentException("Dieses TextFormat-Objekt ist nicht kompatibel.", ex);
                }
            }
            else
                sFormat = System.Drawing.StringFormat.GenericDefault;

            // Above this size the glyphs are turned into a path and filled with the brush, so
            // their edges follow the device's SmoothingMode rather than its TextRenderingHint. A
            // size of 24 takes the path route; a size of 12 is drawn as a string.
            if (font.Size > 21) // Little Hack, wegen GDI-Antialiasing
            {
                using (GraphicsPath gPath = new GraphicsPath())
                {
                    // AddString takes the font style as an int, hence the cast.
                    gPath.AddString(text, gdiFont.GetFont().FontFamily, (int)gdiFont.GetFont().Style, gdiFont.GetFont().Size, GdiHelper.ConvertRectangle(rect), sFormat);
                    device.FillPath(br, gPath);
                }
            }
            else
                device.DrawString(text, gdiFont.GetFont(), br, GdiHelper.ConvertRectangle(rect), sFormat);
        }

        public override void DrawText<T>(string text, GameUtils.Graphics.Font font, Brush<T> brush, Rectangle rect, TextFormat format = null)
        {
            DrawTextInner(text, font, brush, rect, format);
        }

        public override void DrawText<T>(string text, GameUtils.Graphics.Font font, Brush<T> brush, Vector2 pt)
        {
            // A zero width and height leave the text unbounded from the given point.
            DrawTextInner(text, font, brush, new Rectangle(pt.X, pt.Y, 0, 0), null);
        }

        /// <summary>
        /// Resolves the texture, sets the interpolation mode on the device, where it stays for
        /// later draws, and clamps opacity to 0..1. A null source rectangle means the whole
        /// texture, measured in pixels.
        /// </summary>
        private void DrawTextureInner(Texture texture, Rectangle destRect, Rectangle? sourceRect, float opacity, InterpolationMode interpolationMode)
        {
            CheckRenderState();
            
            GdiTexture gdiT;
            try
            {
                gdiT = (GdiTexture)GetResourceData(texture);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Diese Texture ist nicht kompatibel.", ex);
            }

            device.InterpolationMode = GdiHelper.ConvertInterpolationMode(interpolationMode);
            opacity = MathHelper.Clamp(opacity, 0f, 1f);
            // Full opacity takes the plain DrawImage path without image attributes.
            if (opacity == 1.0f)
            {
                device.DrawImage(gdiT.GetBitmap(),
                                 GdiHelper.ConvertRectangle(destRect),
                                 sourceRect != null
                                     ? GdiHelper.ConvertRectangle(sourceRect.Value)
                                     : new RectangleF(0, 0, texture.Width, texture.Height),
                                 GraphicsUnit.Pixel);
            }
            else
            {
                // A new ColorMatrix is the identity, so setting Matrix33 scales only alpha: at
                // opacity 0.5, a pixel with alpha 200 of 255 ends up at 100.
                ColorMatrix colorMatrix = new ColorMatrix();
                colorMatrix.Matrix33 = opacity;

                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(
                        colorMatrix,
                        ColorMatrixFlag.Default,
                        ColorAdjustType.Bitmap);
                    // This overload takes three points, the destination's upper-left, upper-right
                    // and lower-left corners, and GDI+ derives the fourth corner from them.
                    device.DrawImage(gdiT.GetBitmap(),
                                     new[]
                                         {
                                             GdiHelper.Vector2ToPointF(destRect.Location), new PointF(destRect.X + destRect.Width, destRect.Y),
                                             new PointF(destRect.X, destRect.Y + destRect.Height)
                                         },
                                     sourceRect != null
                                         ? GdiHelper.ConvertRectangle(sourceRect.Value)
                                         : new RectangleF(0, 0, texture.Width, texture.Height),
                                     GraphicsUnit.Pixel,
                                     attributes);
                }
            }
        }

        public override void DrawTexture(Texture texture, Rectangle destRect, Rectangle? sourceRect, float opacity = 1.0f, InterpolationMode interpolationMode = InterpolationMode.NearestNeighbor)
        {
            DrawTextureInner(texture, destRect, sourceRect, opacity, interpolationMode);
        }

        /// <summary>
        /// The texture is drawn at its own width and height, with nearest-neighbour sampling.
        /// </summary>
        public override void DrawTexture(Texture texture, Vector2 pt, float opacity = 1.0f)
        {
            DrawTextureInner(texture, new Rectangle(pt.X, pt.Y, texture.Width, texture.Height), null, opacity, InterpolationMode.NearestNeighbor);
        }

        private void DrawGeometryInner<T>(GameUtils.Graphics.Geometry geometry, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : GameUtils.Graphics.Data.BrushData
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            GdiGeometry gdiGeo;
            try
            {
                gdiGeo = (GdiGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            using (System.Drawing.Pen pen = GetPen(br, strokeWidth, strokeStyle))
            {
                device.DrawPath(pen, gdiGeo.Path);
            }
        }

        public override void DrawGeometry<T>(GameUtils.Graphics.Geometry geometry, Brush<T> brush, float strokeWidth = 1.0f)
        {
            DrawGeometryInner(geometry, brush, strokeWidth, null);
        }

        public override void DrawGeometry<T>(GameUtils.Graphics.Geometry geometry, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            DrawGeometryInner(geometry, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Fills the geometry's Region, whereas the outline calls stroke its Path.
        /// </summary>
        public override void FillGeometry<T>(GameUtils.Graphics.Geometry geometry, Brush<T> brush)
        {
            CheckRenderState();
            
            System.Drawing.Brush br = ConvertBrush(brush);

            GdiGeometry gdiGeo;
            try
            {
                gdiGeo = (GdiGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            device.FillRegion(br, gdiGeo.Region);
        }

        /// <summary>
        /// SetClip replaces the current clip with this path instead of intersecting the two, so a
        /// nested push can reach outside an outer clip. The geometry's own path object is pushed so
        /// that PopClip can restore it later.
        /// </summary>
        public override void PushClip(GameUtils.Graphics.Geometry geometry)
        {
            CheckRenderState();
            
            GdiGeometry gdiGeo;
            try
            {
                gdiGeo = (GdiGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            device.SetClip(gdiGeo.Path);
            layers.Push(gdiGeo.Path);
        }

        public override void PushClip(Rectangle rect)
        {
            CheckRenderState();
            
            // A new path is built for the rectangle, and only the clip stack holds it.
            GraphicsPath gPath = new GraphicsPath();
            gPath.AddRectangle(GdiHelper.ConvertRectangle(rect));
            device.SetClip(gPath);
            layers.Push(gPath);
        }

        /// <summary>
        /// Clears the clip, drops the top entry and re-applies the entry below it, if there is one.
        /// Popping an empty stack throws InvalidOperationException.
        /// </summary>
        public override void PopClip()
        {
            CheckRenderState();

            if (layers.Count > 0)
            {
                device.ResetClip();
                layers.Pop();

                if (layers.Count > 0)
                    device.SetClip(layers.Peek());
            }
            else
                throw new InvalidOperationException("Zu viele Pop-Aufrufe.");
        }

        public override void Clear(Color4 color)
        {
            CheckRenderState();
            
            device.Clear(GdiHelper.ConvertColor(color));
        }

        /// <summary>
        /// Maps the 2x3 matrix onto GDI's Matrix(m11, m12, m21, m22, dx, dy), taking element [1,0]
        /// as m12 and [0,1] as m21. It works before Initialize too. The new matrix is kept for
        /// later CreateDevice calls, and the previous one is disposed.
        /// </summary>
        public override void SetTransform(Matrix2x3 matrix)
        {
            var m = new Matrix(matrix[0, 0], matrix[1, 0], matrix[0, 1], matrix[1, 1], matrix.OffsetX, matrix.OffsetY);
            if (device != null)
                device.Transform = m;
            
            if (transformationMatrix != null)
                transformationMatrix.Dispose();

            transformationMatrix = m;
        }

        /// <summary>
        /// Returns to identity; the null stored matrix tells CreateDevice to leave each new
        /// Graphics untransformed.
        /// </summary>
        public override void ResetTransform()
        {
            if (device != null)
                device.ResetTransform();

            if (transformationMatrix != null)
                transformationMatrix.Dispose();

            transformationMatrix = null;
        }

        /// <summary>
        /// Measures with GDI's TextRenderer rather than the device, so it ignores the transform and
        /// works outside a frame; the size comes back in whole pixels.
        /// </summary>
        public override Vector2 MeasureText(string text, GameUtils.Graphics.Font font)
        {
            GdiFont gdiFont;
            try
            {
                gdiFont = (GdiFont)GetResourceData(font);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", ex);
            }

            Size s = TextRenderer.MeasureText(text, gdiFont.GetFont());
            return new Vector2(s.Width, s.Height);
        }

        /// <summary>
        /// With disposing true, the factory and the clip stack are dropped; the Graphics, the back
        /// buffer and the stored matrix are disposed either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                factory = null;
                layers = null;
            }

            if (device != null)
                device.Dispose();
            
            if (bmp != null)
                bmp.Dispose();

            if (transformationMatrix != null)
                transformationMatrix.Dispose();
        }

        #endregion
    }
}
