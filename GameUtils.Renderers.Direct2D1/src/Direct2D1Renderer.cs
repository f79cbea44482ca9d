/*
 * Implements the renderer abstraction on Direct2D and DirectWrite through SharpDX, drawing into
 * the window of a WinForms control. Initialize must run first: it creates the Direct2D factory, a
 * window render target sized to the control's client area, and the DirectWrite factory, and
 * BeginRender throws until it has finished. Each frame is bracketed by BeginRender, which resizes
 * the target to the current client size before BeginDraw, and EndRender, which calls EndDraw. Draw
 * calls turn brushes, fonts, textures and geometries into this backend's objects through
 * GetResourceData and a cast, and report a failed cast as ArgumentException. Clips are Direct2D
 * layers kept on a stack, so PopClip and Dispose release them newest first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using AntiAliasMode = GameUtils.Graphics.AntiAliasMode;
using DXGIFormat = SharpDX.DXGI.Format;
using PresentationOption = GameUtils.Graphics.PresentationOption;

using D2DAlphaMode = SharpDX.Direct2D1.AlphaMode;
using D2DAntialiasMode = SharpDX.Direct2D1.AntialiasMode;
using D2DBitmapInterpolationMode = SharpDX.Direct2D1.BitmapInterpolationMode;
using D2DDashStyle = SharpDX.Direct2D1.DashStyle;
using D2DLayer = SharpDX.Direct2D1.Layer;
using D2DLayerParameters = SharpDX.Direct2D1.LayerParameters;
using D2DLayerOptions = SharpDX.Direct2D1.LayerOptions;
using D2DPixelFormat = SharpDX.Direct2D1.PixelFormat;
using D2DDrawTextOptions = SharpDX.Direct2D1.DrawTextOptions;
using D2DFactory = SharpDX.Direct2D1.Factory;
using D2DSolidColorBrush = SharpDX.Direct2D1.SolidColorBrush;
using D2DStrokeStyle = SharpDX.Direct2D1.StrokeStyle;
using D2DStrokeStyleProperties = SharpDX.Direct2D1.StrokeStyleProperties;
using D2DTextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode;
using D2DWindowRenderTarget = SharpDX.Direct2D1.WindowRenderTarget;
using DWriteFactory = SharpDX.DirectWrite.Factory;
using DWriteTextFormat = SharpDX.DirectWrite.TextFormat;
using DWriteTextAlignment = SharpDX.DirectWrite.TextAlignment;
using DWriteTextLayout = SharpDX.DirectWrite.TextLayout;
using DWriteWordWrapping = SharpDX.DirectWrite.WordWrapping;
using DWriteParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment;
using Geometry = GameUtils.Graphics.Geometry;
using HorizontalAlignment = GameUtils.Graphics.HorizontalAlignment;
using InterpolationMode = GameUtils.Graphics.InterpolationMode;
using VerticalAlignment = GameUtils.Graphics.VerticalAlignment;
using WordWrapping = GameUtils.Graphics.WordWrapping;

namespace GameUtils.Renderers.Direct2D1
{
    public class Direct2D1Renderer : Graphics.Renderer
    {
        /// <summary>
        /// Creates the render target, every per-call stroke style and every polygon path geometry.
        /// </summary>
        private D2DFactory d2dFactory;
        private DWriteFactory textFactory;
        /// <summary>
        /// Every draw, clip, clear and transform call goes through this window target, which
        /// Initialize creates.
        /// </summary>
        private D2DWindowRenderTarget target;
        private Control surface;
        /// <summary>
        /// Built lazily by the Factory property and then reused.
        /// </summary>
        private Direct2DFactory factory;
        /// <summary>
        /// Holds the layers pushed by PushClip that are not yet popped, newest on top, so PopClip
        /// disposes the layer matching the last push.
        /// </summary>
        private Stack<D2DLayer> layers;
        /// <summary>
        /// Set only as the last step of Initialize and read only by BeginRender, so a renderer that
        /// was never initialized fails at the first frame.
        /// </summary>
        private bool initialized;

        protected override Graphics.Data.Factory Factory
        {
            get
            {
                // Built on first read from d2dFactory, target and textFactory as they stand at
                // that moment, so the read needs Initialize to have set them; later reads return
                // the same instance.
                if (factory == null)
                {
                    factory = new Direct2DFactory(d2dFactory, target, textFactory);
                }

                return factory;
            }
        }
        public override Version PlatformVersion
        {
            get { return new Version(6, 0); }
        }
        public override Math.Rectangle SurfaceBounds
        {
            // Reads the live client size on every call, so after a resize it reports the new size
            // before the next BeginRender has resized the target.
            get { return new Math.Rectangle(0, 0, surface.ClientSize.Width, surface.ClientSize.Height); }
        }

        protected override void Initialize(Control surface, PresentationOption presentationOption, AntiAliasMode antiAliasMode)
        {
            this.surface = surface;
            layers = new Stack<D2DLayer>();

            // Uses the multithreaded factory type, which Direct2D allows to be used from more than
            // one thread.
            d2dFactory = new D2DFactory(SharpDX.Direct2D1.FactoryType.MultiThreaded);
            // The target draws into the control's window handle at the client size. Limited maps
            // to RetainContents and every other presentation option maps to Immediately, which
            // presents without waiting for vertical sync.
            var hwndProps = new SharpDX.Direct2D1.HwndRenderTargetProperties
            {
                Hwnd = surface.Handle,
                PixelSize = new SharpDX.Size2(surface.ClientSize.Width, surface.ClientSize.Height),
                PresentOptions = presentationOption == PresentationOption.Limited ? SharpDX.Direct2D1.PresentOptions.RetainContents :
                    SharpDX.Direct2D1.PresentOptions.Immediately
            };
            // Aliased turns off antialiasing for both shapes and text; any other mode gives
            // per-primitive antialiasing and ClearType text. The fixed 96 DPI makes one drawing
            // unit equal one pixel whatever the system DPI is.
            target = new D2DWindowRenderTarget(d2dFactory, new SharpDX.Direct2D1.RenderTargetProperties(), hwndProps)
            {
                AntialiasMode = antiAliasMode == AntiAliasMode.Aliased ? D2DAntialiasMode.Aliased :
                    D2DAntialiasMode.PerPrimitive,
                TextAntialiasMode = antiAliasMode == AntiAliasMode.Aliased ?
                    D2DTextAntialiasMode.Aliased : D2DTextAntialiasMode.Cleartype,
                DotsPerInch = new SharpDX.Size2F(96f, 96f)
            };

            // MeasureText uses this factory to build its text layouts.
            textFactory = new DWriteFactory();

            initialized = true;
        }

        protected override void BeginRender()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Der Renderer muss initialisiert werden, bevor er verwendet werden kann.");
            }

            // Compared with the target every frame and resized only when they differ; for example,
            // after the window grows from 800x600 to 1024x768 the target is resized before drawing
            // starts.
            var idealSize = new SharpDX.Size2(surface.ClientSize.Width, surface.ClientSize.Height);
            if (target.PixelSize != idealSize)
            {
                target.Resize(idealSize);
            }

            // Must be paired with EndRender's EndDraw; every draw call in between goes to this
            // target.
            target.BeginDraw();
        }
        protected override void EndRender()
        {
            target.EndDraw();
        }

        /// <summary>
        /// Converts a brush of any data type into the Direct2D brush behind it. A brush whose
        /// resource data is not an IDirect2DBrush, such as one from another backend, causes an
        /// ArgumentException that keeps the cast error as its inner exception.
        /// </summary>
        private SharpDX.Direct2D1.Brush GetD2DBrush<T>(Graphics.Brush<T> brush) where T : Graphics.Data.BrushData
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }

            try
            {
                return ((IDirect2DBrush)GetResourceData(brush)).Brush;
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Brush-Objekt ist nicht kompatibel.", ex);
            }
        }
        /// <summary>
        /// Returns null when no style is given, which Direct2D treats as a plain solid stroke.
        /// Otherwise it builds a new Direct2D stroke style on every call, and the caller must
        /// dispose it, as the using blocks in the Draw helpers do.
        /// </summary>
        private SharpDX.Direct2D1.StrokeStyle GetD2DStrokeStyle(Graphics.StrokeStyle? strokeStyle)
        {
            if (!strokeStyle.HasValue)
            {
                return null;
            }

            var properties = new D2DStrokeStyleProperties();
            // These direct casts need the cap and line join enum values to line up with
            // Direct2D's.
            properties.StartCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.StartCap;
            properties.EndCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.EndCap;
            properties.DashCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.DashCap;
            properties.DashOffset = strokeStyle.Value.DashOffset;
            properties.MiterLimit = strokeStyle.Value.MiterLimit;
            properties.LineJoin = (SharpDX.Direct2D1.LineJoin)strokeStyle.Value.LineJoin;
            // Any dash style not listed here, including Solid, becomes a solid Direct2D stroke.
            switch (strokeStyle.Value.DashStyle)
            {
                case Graphics.DashStyle.Dash:
                    properties.DashStyle = D2DDashStyle.Dash;
                    break;

                case Graphics.DashStyle.DashDot:
                    properties.DashStyle = D2DDashStyle.DashDot;
                    break;

                case Graphics.DashStyle.DashDotDot:
                    properties.DashStyle = D2DDashStyle.DashDotDot;
                    break;

                case Graphics.DashStyle.Dot:
                    properties.DashStyle = D2DDashStyle.Dot;
                    break;

                case Graphics.DashStyle.Custom:
                    properties.DashStyle = D2DDashStyle.Custom;
                    break;

                default:
                    properties.DashStyle = D2DDashStyle.Solid;
                    break;
            }

            // Only Custom passes DashPattern; for every other style the pattern is ignored.
            if (strokeStyle.Value.DashStyle == Graphics.DashStyle.Custom)
            {
                return new D2DStrokeStyle(d2dFactory, properties, strokeStyle.Value.DashPattern);
            }
            else
            {
                return new D2DStrokeStyle(d2dFactory, properties);
            }
        }

        /// <summary>
        /// Shared by both DrawLine overloads. The brush is resolved before the stroke style is
        /// created, so an unusable brush throws before any Direct2D object has been made.
        /// </summary>
        private void DrawLineInner<T>(
            Math.Vector2 p1,
            Math.Vector2 p2,
            Graphics.Brush<T> brush,
            float strokeWidth,
            Graphics.StrokeStyle? strokeStyle)
            where T : Graphics.Data.BrushData
        {
            var d2dBrush = GetD2DBrush(brush);
            // Disposes the stroke style created for this one call; a null style needs no disposal,
            // and using accepts null.
            using (var d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
            {
                target.DrawLine(
                    Direct2DHelper.Vector2ToPointF(p1),
                    Direct2DHelper.Vector2ToPointF(p2),
                    d2dBrush,
                    strokeWidth,
                    d2dStrokeStyle
                    );
            }
        }
        /// <summary>
        /// Passes no stroke style, which gives a solid stroke.
        /// </summary>
        public override void DrawLine<T>(Math.Vector2 p1, Math.Vector2 p2, Graphics.Brush<T> brush, float strokeWidth = 1)
        {
            DrawLineInner(p1, p2, brush, strokeWidth, null);
        }
        public override void DrawLine<T>(
            Math.Vector2 p1, Math.Vector2 p2,
            Graphics.Brush<T> brush, float strokeWidth,
            Graphics.StrokeStyle strokeStyle)
        {
            DrawLineInner(p1, p2, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Draws only the outline, with the same brush and stroke-style handling as DrawLineInner.
        /// </summary>
        private void DrawEllipseInner<T>(Math.Ellipse ellipse, Graphics.Brush<T> brush, float strokeWidth, Graphics.StrokeStyle? strokeStyle)
            where T : Graphics.Data.BrushData
        {
            var d2dBrush = GetD2DBrush(brush);
            using (var d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
            {
                target.DrawEllipse(
                    Direct2DHelper.GraphicsEllipseToD2DEllipse(ellipse),
                    d2dBrush,
                    strokeWidth,
                    d2dStrokeStyle
                    );
            }
        }
        public override void DrawEllipse<T>(Math.Ellipse ellipse, Graphics.Brush<T> brush, float strokeWidth = 1)
        {
            DrawEllipseInner(ellipse, brush, strokeWidth, null);
        }
        public override void DrawEllipse<T>(
            Math.Ellipse ellipse,
            Graphics.Brush<T> brush, float strokeWidth,
            Graphics.StrokeStyle strokeStyle)
        {
            DrawEllipseInner(ellipse, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Fills the interior without any stroke style.
        /// </summary>
        public override void FillEllipse<T>(Math.Ellipse ellipse, Graphics.Brush<T> brush)
        {
            var d2dBrush = GetD2DBrush(brush);
            target.FillEllipse(Direct2DHelper.GraphicsEllipseToD2DEllipse(ellipse), d2dBrush);
        }

        /// <summary>
        /// Draws the rectangle's outline with the same brush and stroke-style handling as
        /// DrawLineInner.
        /// </summary>
        private void DrawRectangleInner<T>(Math.Rectangle rect, Graphics.Brush<T> brush, float strokeWidth, Graphics.StrokeStyle? strokeStyle)
            where T : Graphics.Data.BrushData
        {
            var d2dBrush = GetD2DBrush(brush);
            using (var d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
            {
                target.DrawRectangle(
                    Direct2DHelper.ConvertRectangle(rect),
                    d2dBrush,
                    strokeWidth,
                    d2dStrokeStyle
                    );
            }
        }
        public override void DrawRectangle<T>(Math.Rectangle rect, Graphics.Brush<T> brush, float strokeWidth = 1)
        {
            DrawRectangleInner(rect, brush, strokeWidth, null);
        }
        public override void DrawRectangle<T>(
            Math.Rectangle rect,
            Graphics.Brush<T> brush, float strokeWidth,
            Graphics.StrokeStyle strokeStyle)
        {
            DrawRectangleInner(rect, brush, strokeWidth, strokeStyle);
        }

        public override void FillRectangle<T>(Math.Rectangle rect, Graphics.Brush<T> brush)
        {
            var d2dBrush = GetD2DBrush(brush);
            target.FillRectangle(Direct2DHelper.ConvertRectangle(rect), d2dBrush);
        }

        /// <summary>
        /// Builds a new path geometry from the polygon's points on each call and strokes it.
        /// </summary>
        private void DrawPolygonInner<T>(
            Math.Polygon polygon,
            Graphics.Brush<T> brush,
            float strokeWidth,
            Graphics.StrokeStyle? strokeStyle)
            where T : Graphics.Data.BrushData
        {
            // Checked before Points[0] is read below.
            if (!polygon.IsValid)
            {
                throw new ArgumentException("Das übergebene Polygon ist nicht gültig.", "polygon");
            }

            SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
            using (var d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
            using (var pathGeometry = new SharpDX.Direct2D1.PathGeometry(d2dFactory))
            using (SharpDX.Direct2D1.GeometrySink sink = pathGeometry.Open())
            {
                // Hollow, because this figure is only stroked and never filled.
                sink.BeginFigure(Direct2DHelper.Vector2ToPointF(polygon.Points[0]), SharpDX.Direct2D1.FigureBegin.Hollow);
                for (int i = 1; i < polygon.Points.Length; i++)
                {
                    sink.AddLine(Direct2DHelper.Vector2ToPointF(polygon.Points[i]));
                }
                // Closed adds the edge from the last point back to the first, so three points draw
                // a triangle with three edges.
                sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Closed);
                // The sink must be closed before the geometry is drawn.
                sink.Close();

                target.DrawGeometry(pathGeometry, d2dBrush, strokeWidth, d2dStrokeStyle);
            }
        }
        public override void DrawPolygon<T>(Math.Polygon polygon, Graphics.Brush<T> brush, float strokeWidth = 1)
        {
            DrawPolygonInner(polygon, brush, strokeWidth, null);
        }
        public override void DrawPolygon<T>(
            Math.Polygon polygon,
            Graphics.Brush<T> brush, float strokeWidth,
            Graphics.StrokeStyle strokeStyle)
        {
            DrawPolygonInner(polygon, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Same path construction as DrawPolygonInner, but the figure begins as Filled and is
        /// filled rather than stroked.
        /// </summary>
        public override void FillPolygon<T>(Math.Polygon polygon, Graphics.Brush<T> brush)
        {
            if (!polygon.IsValid)
            {
                throw new ArgumentException("Das übergebene Polygon ist nicht gültig.", "polygon");
            }

            var d2dBrush = GetD2DBrush(brush);
            using (var pathGeometry = new SharpDX.Direct2D1.PathGeometry(d2dFactory))
            using (SharpDX.Direct2D1.GeometrySink sink = pathGeometry.Open())
            {
                sink.BeginFigure(Direct2DHelper.Vector2ToPointF(polygon.Points[0]), SharpDX.Direct2D1.FigureBegin.Filled);
                for (int i = 1; i < polygon.Points.Length; i++)
                {
                    sink.AddLine(Direct2DHelper.Vector2ToPointF(polygon.Points[i]));
                }
                sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Closed);
                sink.Close();

                target.FillGeometry(pathGeometry, d2dBrush);
            }
        }

        /// <summary>
        /// Draws text inside a rectangle. The brush is resolved first, so with both brush and font
        /// null the brush error is the one raised.
        /// </summary>
        private void DrawTextInner<T>(string text, Graphics.Font font, Graphics.Brush<T> brush, Math.Rectangle rect, Graphics.TextFormat format)
            where T : Graphics.Data.BrushData
        {
            var d2dBrush = GetD2DBrush(brush);
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            Direct2DFont d2dFont;
            try
            {
                d2dFont = (Direct2DFont)GetResourceData(font);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", ex);
            }

            // Alignment and wrapping are written onto the format object returned by the font
            // before each draw.
            DWriteTextFormat dwriteFormat = d2dFont.GetTextFormat();
            if (format != null)
            {
                // A value outside these three cases leaves TextAlignment as the format already had
                // it; the vertical switch works the same way for ParagraphAlignment.
                switch (format.HorizontalAlignment)
                {
                    case HorizontalAlignment.Leading:
                        dwriteFormat.TextAlignment = DWriteTextAlignment.Leading;
                        break;

                    case HorizontalAlignment.Trailing:
                        dwriteFormat.TextAlignment = DWriteTextAlignment.Trailing;
                        break;

                    case HorizontalAlignment.Center:
                        dwriteFormat.TextAlignment = DWriteTextAlignment.Center;
                        break;
                }

                switch (format.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        dwriteFormat.ParagraphAlignment = DWriteParagraphAlignment.Near;
                        break;

                    case VerticalAlignment.Bottom:
                        dwriteFormat.ParagraphAlignment = DWriteParagraphAlignment.Far;
                        break;

                    case VerticalAlignment.Center:
                        dwriteFormat.ParagraphAlignment = DWriteParagraphAlignment.Center;
                        break;
                }

                // Both Clip and NoWrap disable wrapping here. Clip differs only by the Clip
                // draw option set below.
                dwriteFormat.WordWrapping = format.WordWrapping == WordWrapping.Wrap ? DWriteWordWrapping.Wrap : DWriteWordWrapping.NoWrap;
            }
            else
            {
                // With no format given, text starts at the top left and wraps within the
                // rectangle.
                dwriteFormat.TextAlignment = DWriteTextAlignment.Leading;
                dwriteFormat.ParagraphAlignment = DWriteParagraphAlignment.Near;
                dwriteFormat.WordWrapping = DWriteWordWrapping.Wrap;
            }

            // NoSnap is always set, so glyphs are not snapped to whole pixels; Clip adds clipping
            // to the layout rectangle, giving NoSnap plus Clip for WordWrapping.Clip.
            var options = (format != null && format.WordWrapping == WordWrapping.Clip) ? D2DDrawTextOptions.NoSnap |
                D2DDrawTextOptions.Clip : D2DDrawTextOptions.NoSnap;
            target.DrawText(text, dwriteFormat, Direct2DHelper.ConvertRectangle(rect), d2dBrush, options);
        }
        public override void DrawText<T>(string text, Graphics.Font font, Graphics.Brush<T> brush, Math.Rectangle rect, Graphics.TextFormat format = null)
        {
            DrawTextInner(text, font, brush, rect, format);
        }
        public override void DrawText<T>(string text, Graphics.Font font, Graphics.Brush<T> brush, Math.Vector2 pt)
        {
            // A width and height of float.MaxValue make the box start at pt with practically no
            // limit, so wrapping enabled by the null format will practically never break a line.
            DrawTextInner(text, font, brush, new Math.Rectangle(pt.X, pt.Y, float.MaxValue, float.MaxValue), null);
        }

        /// <summary>
        /// Draws a texture's bitmap into destRect, scaled to fit, with the given opacity.
        /// </summary>
        private void DrawTextureInner(Graphics.Texture texture, Math.Rectangle destRect, Math.Rectangle? sourceRect,
            float opacity, InterpolationMode interpolationMode)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }

            Direct2DTexture d2dTexture;
            try
            {
                d2dTexture = (Direct2DTexture)GetResourceData(texture);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Diese Texture ist nicht kompatibel.", ex);
            }

            var bitmap = d2dTexture.GetBitmap();
            // NearestNeighbor maps straight across and every other mode becomes Linear. A null
            // sourceRect passes null, so Direct2D draws the whole bitmap.
            target.DrawBitmap(bitmap, Direct2DHelper.ConvertRectangle(destRect), opacity,
                interpolationMode == InterpolationMode.NearestNeighbor ? D2DBitmapInterpolationMode.NearestNeighbor :
                    D2DBitmapInterpolationMode.Linear, sourceRect.HasValue ?
                    Direct2DHelper.ConvertRectangle(sourceRect.Value) : default(SharpDX.RectangleF?)
                );
        }
        public override void DrawTexture(
            Graphics.Texture texture,
            Math.Rectangle destRect,
            Math.Rectangle? sourceRect = null,
            float opacity = 1,
            InterpolationMode interpolationMode = Graphics.InterpolationMode.Linear)
        {
            DrawTextureInner(texture, destRect, sourceRect, opacity, interpolationMode);
        }
        public override void DrawTexture(Graphics.Texture texture, Math.Vector2 pt, float opacity = 1)
        {
            // Draws the texture at its own width and height with its top left at pt, so it is not
            // scaled.
            DrawTextureInner(texture, new Math.Rectangle(pt.X, pt.Y, texture.Width, texture.Height), null, opacity,
                Graphics.InterpolationMode.Linear);
        }

        /// <summary>
        /// Converts the geometry to this backend's type in the same way fonts and textures are
        /// converted, then strokes it.
        /// </summary>
        private void DrawGeometryInner<T>(Graphics.Geometry geometry, Graphics.Brush<T> brush, float strokeWidth, Graphics.StrokeStyle? strokeStyle)
            where T : Graphics.Data.BrushData
        {
            SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
            if (geometry == null)
            {
                throw new ArgumentNullException("geometry");
            }
            Direct2DGeometry d2dGeometry;
            try
            {
                d2dGeometry = (Direct2DGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            using (var d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
            {
                target.DrawGeometry(d2dGeometry.Geometry, d2dBrush, strokeWidth, d2dStrokeStyle);
            }
        }

        public override void DrawGeometry<T>(Graphics.Geometry geometry, Graphics.Brush<T> brush, float strokeWidth = 1)
        {
            DrawGeometryInner(geometry, brush, strokeWidth, null);
        }
        public override void DrawGeometry<T>(
            Graphics.Geometry geometry,
            Graphics.Brush<T> brush, float strokeWidth,
            Graphics.StrokeStyle strokeStyle)
        {
            DrawGeometryInner(geometry, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Fills the converted geometry; the brush is checked before the geometry.
        /// </summary>
        public override void FillGeometry<T>(Graphics.Geometry geometry, Graphics.Brush<T> brush)
        {
            SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
            if (geometry == null)
            {
                throw new ArgumentNullException("geometry");
            }
            Direct2DGeometry d2dGeometry;
            try
            {
                d2dGeometry = (Direct2DGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            target.FillGeometry(d2dGeometry.Geometry, d2dBrush);
        }

        /// <summary>
        /// Clips later drawing to the geometry by pushing a layer that uses it as a geometric mask.
        /// Each push needs a matching PopClip before EndRender, since Direct2D requires all layers
        /// to be popped before EndDraw.
        /// </summary>
        public override void PushClip(Geometry geometry)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException("geometry");
            }
            Direct2DGeometry d2dGeometry;
            try
            {
                d2dGeometry = (Direct2DGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            D2DLayer layer = new D2DLayer(target);
            // Pushed onto the stack before PushLayer, so PopClip always finds the layer it must
            // dispose.
            layers.Push(layer);
            var layerParameters = new D2DLayerParameters
                                 {
                                     ContentBounds = SharpDX.RectangleF.Infinite,
                                     MaskTransform = SharpDX.Matrix3x2.Identity,
                                     GeometricMask = d2dGeometry.Geometry,
                                     MaskAntialiasMode = D2DAntialiasMode.PerPrimitive,
                                     LayerOptions = D2DLayerOptions.None,
                                     Opacity = 1,
                                 };
            target.PushLayer(ref layerParameters, layer);
        }
        /// <summary>
        /// Clips to an axis-aligned rectangle through the layer's content bounds, without a
        /// geometric mask.
        /// </summary>
        public override void PushClip(Math.Rectangle rect)
        {
            D2DLayer layer = new D2DLayer(target);
            layers.Push(layer);
            var layerParameters = new D2DLayerParameters
            {
                ContentBounds = Direct2DHelper.ConvertRectangle(rect),
                LayerOptions = D2DLayerOptions.None,
                Opacity = 1
            };
            target.PushLayer(ref layerParameters, layer);
        }
        /// <summary>
        /// Pops the newest layer from the target, then disposes the matching layer object from the
        /// stack.
        /// </summary>
        public override void PopClip()
        {
            target.PopLayer();
            layers.Pop().Dispose();
        }

        public override void Clear(GameUtils.Graphics.Color4 color)
        {
            // Fills the target with one color after converting it to Direct2D's color type.
            target.Clear(Direct2DHelper.GraphicsColorToD2DColor(color));
        }

        /// <summary>
        /// Copies the matrix into Direct2D's 3x2 matrix: the offsets become the translation, [0,0]
        /// and [1,1] become M11 and M22, [1,0] becomes M12 and [0,1] becomes M21. For example, a
        /// scale of 2 and 3 with offset (10, 20) maps the point (1, 1) to (12, 23).
        /// </summary>
        public override void SetTransform(Math.Matrix2x3 matrix)
        {
            target.Transform = new SharpDX.Matrix3x2
            {
                TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY),
                ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]),
                M12 = matrix[1, 0],
                M21 = matrix[0, 1]
            };
        }
        public override void ResetTransform()
        {
            // Brings back the identity transform, so later drawing uses plain pixel coordinates.
            target.Transform = SharpDX.Matrix3x2.Identity;
        }

        /// <summary>
        /// Measures the text's width and height with the font in one layout without wrapping.
        /// </summary>
        public override Math.Vector2 MeasureText(string text, Graphics.Font font)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            Direct2DFont d2dFont;
            try
            {
                d2dFont = (Direct2DFont)GetResourceData(font);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", ex);
            }

            DWriteTextFormat dwriteFormat = d2dFont.GetTextFormat();

            // Forces top, leading and no wrapping on the font's format, so lines break only at
            // line breaks in the text itself.
            dwriteFormat.ParagraphAlignment = DWriteParagraphAlignment.Near;
            dwriteFormat.TextAlignment = DWriteTextAlignment.Leading;
            dwriteFormat.WordWrapping = DWriteWordWrapping.NoWrap;
            // The layout box has no practical size limit; the layout is disposed once its metrics
            // have been read.
            using (var layout = new DWriteTextLayout(textFactory, text, dwriteFormat, float.MaxValue, float.MaxValue))
            {
                return new Math.Vector2(layout.Metrics.Width, layout.Metrics.Height);
            }
        }

        /// <summary>
        /// Disposes any layers still pushed, whatever disposing is, then the text factory, the
        /// target and finally d2dFactory, which created the target. The null checks cover a
        /// renderer that was disposed before Initialize ran.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            while (layers != null && layers.Count > 0)
            {
                layers.Pop().Dispose();
            }

            if (disposing)
            {
                factory = null;
                layers = null;
            }

            if (textFactory != null)
            {
                textFactory.Dispose();
            }

            if (target != null)
            {
                target.Dispose();
            }

            if (d2dFactory != null)
            {
                d2dFactory.Dispose();
            }
        }
    }
}
