/*
 * Draws 2D shapes, text, textures and geometry onto a Windows Forms control through Direct2D,
 * backed by a Direct3D 11 device and a DXGI swap chain. Initialize builds the chain once: the
 * Direct3D device and its DXGI interface, a swap chain bound to the control's handle, then the
 * Direct2D factory, device and context, with a bitmap over the swap chain's back buffer as the
 * context's target. Each frame runs BeginRender, any number of draw calls, then EndRender, which
 * presents and, after a control resize, rebuilds that bitmap. Draw calls turn library brushes,
 * fonts, textures and geometries into Direct2D objects via GetResourceData plus a cast. Clips are
 * Direct2D layers kept on a stack, so PushClip and PopClip must pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DirectWrite;
using SharpDX.DXGI;
using SharpDXDevice = SharpDX.Direct3D11.Device;
using Factory1 = SharpDX.Direct2D1.Factory1;
using DeviceContext = SharpDX.Direct2D1.DeviceContext;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using Rectangle = GameUtils.Math.Rectangle;
using Vector2 = GameUtils.Math.Vector2;
using Ellipse = GameUtils.Math.Ellipse;
using Color4 = GameUtils.Graphics.Color4;
using Geometry = GameUtils.Graphics.Geometry;
using Font = GameUtils.Graphics.Font;
using TextFormat = GameUtils.Graphics.TextFormat;
using InterpolationMode = GameUtils.Graphics.InterpolationMode;
using WordWrapping = GameUtils.Graphics.WordWrapping;
using HorizontalAlignment = GameUtils.Graphics.HorizontalAlignment;
using VerticalAlignment = GameUtils.Graphics.VerticalAlignment;
using StrokeStyle = GameUtils.Graphics.StrokeStyle;

namespace GameUtils.Renderers.Direct2D1_1
{
	public class Direct2D1_1Renderer : Renderer
	{
		/// <summary>
		/// Control whose handle the swap chain presents to and whose client size gives
		/// SurfaceBounds and the buffer size after a resize.
		/// </summary>
		private Control surface;
		private Factory1 d2dFactory;
		private SharpDX.Direct2D1.Device d2dDevice;
		private DeviceContext d2dDeviceContext;
		/// <summary>
		/// Bitmap wrapping back buffer 0 and set as the context's target; EndRender replaces it
		/// after each resize.
		/// </summary>
		private Bitmap1 d2dSurface;
		private SharpDX.DirectWrite.Factory textFactory;
		private SharpDXDevice d3dDevice;
		private SharpDX.DXGI.Device1 dxgiDevice;
		private SwapChain1 swapChain;
		/// <summary>
		/// Holds one layer per PushClip until PopClip disposes it; Dispose releases any layers
		/// still pushed.
		/// </summary>
		private Stack<Layer> layers;
		/// <summary>
		/// Set only as the last step of Initialize; BeginRender throws while it is false.
		/// </summary>
		private bool initialized;
		private Direct2DFactory factory;

		/// <summary>
		/// Set by the control's Resize handler and cleared by EndRender once the buffers are
		/// rebuilt.
		/// </summary>
		private bool resized;
		/// <summary>
		/// Set after a buffer rebuild so the following frame also presents without waiting for a
		/// vertical blank.
		/// </summary>
		private bool forceImmediatelyDraw;
		/// <summary>
		/// Passed to Present in the normal case: 1 waits for one vertical blank, 0 presents at
		/// once.
		/// </summary>
		private int syncInterval;

		protected override GameUtils.Graphics.Data.Factory Factory
		{
			// Created on first access from the fields as they are at that moment and then cached,
			// so it must not be read before Initialize has set the Direct2D and DirectWrite
			// objects.
			get { return factory ?? (factory = new Direct2DFactory(d2dFactory, d2dDeviceContext, textFactory)); }
		}

		public override Version PlatformVersion
		{
			get
			{
				// A fixed value, independent of the machine the code runs on.
				return new Version(6, 1, 7601);
			}
		}

		public override Rectangle SurfaceBounds
		{
			// Read from the control each call, so it reports the new size even before EndRender
			// has resized the buffers.
			get { return new Rectangle(0, 0, surface.ClientSize.Width, surface.ClientSize.Height); }
		}

		protected override void Initialize(Control surface, PresentationOption presentationOption, AntiAliasMode antiAliasMode)
		{
			this.surface = surface;

			// Only a flag is set here; the buffer resize waits until EndRender, where the target
			// bitmap can be released first.
			surface.Resize += (sender, e) =>
			{
				resized = true;
			};
			
			layers = new Stack<Layer>();

			syncInterval = presentationOption == PresentationOption.Limited ? 1 : 0;

			// BgraSupport is needed for Direct2D to render onto this Direct3D 11 device.
			d3dDevice = new SharpDXDevice(DriverType.Hardware, DeviceCreationFlags.BgraSupport);
			dxgiDevice = d3dDevice.QueryInterface<SharpDX.DXGI.Device1>();
			
			// Width and height 0 make DXGI take the size from the window's client area; the format
			// matches the pixel format of the target bitmap built below.
			SwapChainDescription1 description = new SwapChainDescription1()
			{
				Width = 0,
				Height = 0,
				Format = Format.B8G8R8A8_UNorm,
				Stereo = false,
				SampleDescription = new SampleDescription(1, 0),
				Usage = Usage.RenderTargetOutput,
				BufferCount = 2,
				Scaling = Scaling.Stretch,
				SwapEffect = SwapEffect.Discard,
				Flags = SwapChainFlags.None,
			};

			// The DXGI factory owning the device's adapter creates the swap chain; it is only
			// needed for that call and is released straight after.
			SharpDX.DXGI.Factory2 dxgiFactory = dxgiDevice.Adapter.GetParent<SharpDX.DXGI.Factory2>();
			swapChain = new SwapChain1(dxgiFactory, d3dDevice, surface.Handle, ref description, null, null);
			dxgiFactory.Dispose();
			// Limits queued frames to one, so the CPU cannot run more than one frame ahead of the
			// display.
			dxgiDevice.MaximumFrameLatency = 1; // latency = 1

			d2dFactory = new Factory1(SharpDX.Direct2D1.FactoryType.MultiThreaded);
			d2dDevice = new SharpDX.Direct2D1.Device(d2dFactory, dxgiDevice);
			d2dDeviceContext = new DeviceContext(d2dDevice, DeviceContextOptions.EnableMultithreadedOptimizations);
			
			// Aliased maps to aliased geometry and text; any other mode gets per-primitive
			// antialiasing and ClearType text.
			d2dDeviceContext.AntialiasMode = antiAliasMode == AntiAliasMode.Aliased ? AntialiasMode.Aliased : AntialiasMode.PerPrimitive;
			d2dDeviceContext.TextAntialiasMode = antiAliasMode == AntiAliasMode.Aliased ? SharpDX.Direct2D1.TextAntialiasMode.Aliased : SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
			
			// At 96 DPI one device-independent pixel equals one pixel, so drawing coordinates
			// match SurfaceBounds.
			d2dDeviceContext.DotsPerInch = new Size2F(96.0f, 96.0f);

			// Target plus CannotDraw makes the bitmap a render target only, never a drawing
			// source; alpha is ignored because the window's buffer alpha is not used.
			BitmapProperties1 properties = new BitmapProperties1(
				new PixelFormat(Format.B8G8R8A8_UNorm, AlphaMode.Ignore),
				96.0f, 96.0f, BitmapOptions.Target | BitmapOptions.CannotDraw);

			// The bitmap keeps the surface in use, so the local reference can be released once the
			// bitmap exists.
			Surface1 backBuffer = swapChain.GetBackBuffer<SharpDX.DXGI.Surface1>(0);
			d2dSurface = new Bitmap1(d2dDeviceContext, backBuffer, properties);
			backBuffer.Dispose();

			d2dDeviceContext.Target = d2dSurface;

			// Used by MeasureText to build text layouts and handed to the resource factory for
			// fonts.
			textFactory = new SharpDX.DirectWrite.Factory();

			initialized = true;
		}
		
		protected override void BeginRender()
		{
			// Guards against drawing before Initialize has created the device context.
			if (!initialized)
				throw new InvalidOperationException("Der Renderer muss initialisiert werden, bevor er verwendet werden kann.");
			
			d2dDeviceContext.BeginDraw();
		}
		
		protected override void EndRender()
		{
			// Drawing must end before the frame is presented or the target is swapped out.
			d2dDeviceContext.EndDraw();

			// After a resize the frame is shown at once, then the target is detached and the
			// bitmap disposed, because ResizeBuffers needs every reference to the old buffers
			// released; zeros keep the buffer count and take the window size, and Unknown keeps
			// the format.
			if (resized)
			{
				swapChain.Present(0, PresentFlags.None);

				// Bitmap löschen ...
				d2dDeviceContext.Target = null;
				d2dSurface.Dispose();

				// ... und neu erstellen
				swapChain.ResizeBuffers(0, 0, 0, Format.Unknown, SwapChainFlags.None);
				// Same properties as in Initialize, so the new target behaves like the first one.
				Surface1 backBuffer = swapChain.GetBackBuffer<SharpDX.DXGI.Surface1>(0);
				BitmapProperties1 properties = new BitmapProperties1(
					new PixelFormat(Format.B8G8R8A8_UNorm, AlphaMode.Ignore),
					96.0f, 96.0f, BitmapOptions.Target | BitmapOptions.CannotDraw);

				d2dSurface = new Bitmap1(d2dDeviceContext, backBuffer, properties);
				backBuffer.Dispose();
				d2dDeviceContext.Target = d2dSurface;
				
				// Status aktualisieren ...
				resized = false;
				// Trace: frame N sees the resize, presents with 0 and rebuilds; frame N+1 presents
				// with 0 and clears this flag; frame N+2 returns to syncInterval.
				forceImmediatelyDraw = true;
			}
			else if (forceImmediatelyDraw)
			{
				// ... und Bild anzeigen
				swapChain.Present(0, PresentFlags.None);
				forceImmediatelyDraw = false;
			}
			else
				swapChain.Present(syncInterval, PresentFlags.None);
		}

		/// <summary>
		/// Throws ArgumentNullException for null and turns a failed cast to IDirect2DBrush into an
		/// ArgumentException carrying the cast error as inner exception.
		/// </summary>
		private SharpDX.Direct2D1.Brush GetD2DBrush<T>(Brush<T> brush) where T : BrushData
		{
			if (brush == null)
				throw new ArgumentNullException("brush");

			try
			{
				IDirect2DBrush d2dBrush = (IDirect2DBrush) GetResourceData(brush);
				return d2dBrush.Brush;
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Brush-Objekt ist nicht kompatibel.", e);
			}
		}
		
		/// <summary>
		/// Returns null when no style is given, which Direct2D draws as a plain solid stroke;
		/// callers dispose the result through using, which accepts null.
		/// </summary>
		private StrokeStyle1 GetD2DStrokeStyle(StrokeStyle? strokeStyle)
		{
			if (!strokeStyle.HasValue)
				return null;

			// Caps and line join are cast by numeric value, so these library enums rely on
			// matching the Direct2D values.
			StrokeStyleProperties1 styleProperties = new StrokeStyleProperties1
			{
				StartCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.StartCap,
				EndCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.EndCap,
				DashCap = (SharpDX.Direct2D1.CapStyle)strokeStyle.Value.DashCap,
				DashOffset = strokeStyle.Value.DashOffset,
				MiterLimit = strokeStyle.Value.MiterLimit,
				LineJoin = (SharpDX.Direct2D1.LineJoin)strokeStyle.Value.LineJoin,
			};

			// Dash styles are mapped by name; any value not listed here, Solid included, becomes
			// Solid.
			switch (strokeStyle.Value.DashStyle)
			{
				case Graphics.DashStyle.Custom:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.Custom;
					break;
				case Graphics.DashStyle.Dash:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.Dash;
					break;
				case Graphics.DashStyle.DashDot:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.DashDot;
					break;
				case Graphics.DashStyle.DashDotDot:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.DashDotDot;
					break;
				case Graphics.DashStyle.Dot:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.Dot;
					break;
				default:
					styleProperties.DashStyle = SharpDX.Direct2D1.DashStyle.Solid;
					break;
			}

			// The dash pattern is passed only for Custom; every other style ignores it.
			return strokeStyle.Value.DashStyle == Graphics.DashStyle.Custom ? new StrokeStyle1(d2dFactory, styleProperties, strokeStyle.Value.DashPattern) : new StrokeStyle1(d2dFactory, styleProperties);
		}
		
		/// <summary>
		/// The brush is resolved before the stroke style is created, so a bad brush throws before
		/// anything needs disposing.
		/// </summary>
		private void DrawLineInner<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : BrushData
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			using (StrokeStyle1 d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
				d2dDeviceContext.DrawLine(Direct2DHelper.Vector2ToPointF(p1), Direct2DHelper.Vector2ToPointF(p2), d2dBrush, strokeWidth, d2dStrokeStyle);
		}

		public override void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth = 1.0f)
		{
			// Passing null selects the plain solid stroke.
			DrawLineInner(p1, p2, brush, strokeWidth, null);
		}

		public override void DrawLine<T>(Vector2 p1, Vector2 p2, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
		{
			DrawLineInner(p1, p2, brush, strokeWidth, strokeStyle);
		}

		private void DrawEllipseInner<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : BrushData
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			using (StrokeStyle1 d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
				d2dDeviceContext.DrawEllipse(Direct2DHelper.GraphicsEllipseToD2DEllipse(ellipse), d2dBrush, strokeWidth, d2dStrokeStyle);
		}

		public override void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth = 1.0f)
		{
			DrawEllipseInner(ellipse, brush, strokeWidth, null);
		}

		public override void DrawEllipse<T>(Ellipse ellipse, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
		{
			DrawEllipseInner(ellipse, brush, strokeWidth, strokeStyle);
		}
		
		public override void FillEllipse<T>(Ellipse ellipse, Brush<T> brush)
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			// Fills the interior only; no stroke width or style applies.
			d2dDeviceContext.FillEllipse(Direct2DHelper.GraphicsEllipseToD2DEllipse(ellipse), d2dBrush);
		}
		
		private void DrawRectangleInner<T>(Rectangle rect, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : BrushData
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			using (StrokeStyle1 d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
				d2dDeviceContext.DrawRectangle(Direct2DHelper.ConvertRectangle(rect), d2dBrush, strokeWidth, d2dStrokeStyle);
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
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			d2dDeviceContext.FillRectangle(Direct2DHelper.ConvertRectangle(rect), d2dBrush);
		}
		
		/// <summary>
		/// The code reads Points[0] directly, so it relies on IsValid being checked first.
		/// </summary>
		private void DrawPolygonInner<T>(Polygon polygon, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : BrushData
		{
			if (!polygon.IsValid)
				throw new ArgumentException("Das übergebene Polygon ist nicht gültig.", "polygon");
			
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			// Geometry and sink are built per call and disposed afterwards; the sink must be
			// closed before the geometry can be drawn.
			using (StrokeStyle1 d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
			using (PathGeometry geometry = new PathGeometry(d2dFactory))
			using (GeometrySink sink = geometry.Open())
			{
				// Hollow figure, closed at the end: for a triangle p0, p1, p2 the outline runs p0
				// to p1 to p2 and back to p0.
				sink.BeginFigure(Direct2DHelper.Vector2ToPointF(polygon.Points[0]), SharpDX.Direct2D1.FigureBegin.Hollow);
				for (int i = 1; i < polygon.Points.Length; i++)
				{
					sink.AddLine(Direct2DHelper.Vector2ToPointF(polygon.Points[i]));
				}

				sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Closed);
				sink.Close();
				
				d2dDeviceContext.DrawGeometry(geometry, d2dBrush, strokeWidth, d2dStrokeStyle);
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
		
		/// <summary>
		/// Same path as DrawPolygonInner, but with a filled figure and FillGeometry, so no stroke
		/// settings apply.
		/// </summary>
		public override void FillPolygon<T>(Polygon polygon, Brush<T> brush)
		{
			if (!polygon.IsValid)
				throw new ArgumentException("Das übergebene Polygon ist nicht gültig.", "polygon");

			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			using (PathGeometry1 geometry = new PathGeometry1(d2dFactory))
			using (GeometrySink sink = geometry.Open())
			{
				sink.BeginFigure(Direct2DHelper.Vector2ToPointF(polygon.Points[0]), SharpDX.Direct2D1.FigureBegin.Filled);
				for (int i = 1; i < polygon.Points.Length; i++)
					sink.AddLine(Direct2DHelper.Vector2ToPointF(polygon.Points[i]));

				sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Closed);
				sink.Close();

				d2dDeviceContext.FillGeometry(geometry, d2dBrush);
			}
		}
		
		/// <summary>
		/// The brush is resolved before the font check, so a null brush is reported ahead of a null
		/// font.
		/// </summary>
		private void DrawTextInner<T>(string text, Font font, Brush<T> brush, Rectangle rect, TextFormat textFormat) where T : BrushData
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			
			if (font == null)
				throw new ArgumentNullException("font");
			
			Direct2DFont d2dFont;
			try
			{
				d2dFont = (Direct2DFont) GetResourceData(font);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", e);
			}

			// Alignment and wrapping are written onto the font's format before each draw; the else
			// branch sets the defaults Leading, Near and Wrap.
			SharpDX.DirectWrite.TextFormat dwriteFormat = d2dFont.GetTextFormat();

			if (textFormat != null)
			{
				switch (textFormat.HorizontalAlignment)
				{
					case HorizontalAlignment.Leading:
						dwriteFormat.TextAlignment = TextAlignment.Leading;
						break;
					case HorizontalAlignment.Center:
						dwriteFormat.TextAlignment = TextAlignment.Center;
						break;
					case HorizontalAlignment.Trailing:
						dwriteFormat.TextAlignment = TextAlignment.Trailing;
						break;
				}

				switch (textFormat.VerticalAlignment)
				{
					case VerticalAlignment.Top:
						dwriteFormat.ParagraphAlignment = ParagraphAlignment.Near;
						break;
					case VerticalAlignment.Center:
						dwriteFormat.ParagraphAlignment = ParagraphAlignment.Center;
						break;
					case VerticalAlignment.Bottom:
						dwriteFormat.ParagraphAlignment = ParagraphAlignment.Far;
						break;
				}

				// Any mode other than Wrap, Clip included, turns line wrapping off.
				dwriteFormat.WordWrapping = textFormat.WordWrapping == WordWrapping.Wrap ? SharpDX.DirectWrite.WordWrapping.Wrap : SharpDX.DirectWrite.WordWrapping.NoWrap;
			}
			else
			{
				dwriteFormat.TextAlignment = TextAlignment.Leading;
				dwriteFormat.ParagraphAlignment = ParagraphAlignment.Near;
				dwriteFormat.WordWrapping = SharpDX.DirectWrite.WordWrapping.Wrap;
			}

			// NoSnap keeps text at fractional positions, which avoids jitter under transforms.
			// Clip is added only for WordWrapping.Clip, so text that is not wrapped
			// gets cut off at the rectangle.
			DrawTextOptions drawTextOptions = textFormat != null && textFormat.WordWrapping == WordWrapping.Clip ? DrawTextOptions.NoSnap | DrawTextOptions.Clip : DrawTextOptions.NoSnap;
			d2dDeviceContext.DrawText(text, dwriteFormat, Direct2DHelper.ConvertRectangle(rect), d2dBrush, drawTextOptions);
		}

		public override void DrawText<T>(string text, Font font, Brush<T> brush, Rectangle rect, TextFormat format = null)
		{
			DrawTextInner(text, font, brush, rect, format);
		}

		public override void DrawText<T>(string text, Font font, Brush<T> brush, Vector2 pt)
		{
			// A box of float.MaxValue width and height is effectively unbounded, so the default
			// Wrap never breaks a line for width and the text starts at the point.
			DrawTextInner(text, font, brush, new Rectangle(pt.X, pt.Y, float.MaxValue, float.MaxValue), null);
		}

		/// <summary>
		/// A null sourceRect draws the whole bitmap; opacity and interpolation mode pass through,
		/// and the last argument leaves out a perspective transform.
		/// </summary>
		private void DrawTextureInner(Texture texture, Rectangle destRect, Rectangle? sourceRect, float opacity, InterpolationMode interpolationMode)
		{
			if (texture == null)
				throw new ArgumentNullException("texture");

			Direct2DTexture d2dTexture;
			try
			{
				d2dTexture = (Direct2DTexture)GetResourceData(texture);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Diese Texture ist nicht kompatibel.", e);
			}

			Bitmap1 d2dBitmap = d2dTexture.GetBitmap();

			d2dDeviceContext.DrawBitmap(d2dBitmap, Direct2DHelper.ConvertRectangle(destRect), opacity, Direct2DHelper.ConvertInterpolationMode(interpolationMode), sourceRect != null ? Direct2DHelper.ConvertRectangle(sourceRect.Value) : (RectangleF?) null, null);
		}

		public override void DrawTexture(Texture texture, Rectangle destRect, Rectangle? sourceRect = null, float opacity = 1, InterpolationMode interpolationMode = InterpolationMode.Linear)
		{
			DrawTextureInner(texture, destRect, sourceRect, opacity, interpolationMode);
		}

		public override void DrawTexture(Texture texture, Vector2 pt, float opacity = 1)
		{
			// The destination takes the texture's own width and height, so the image is drawn at
			// its size from the point, stretched only by the current transform.
			DrawTextureInner(texture, new Rectangle(pt.X, pt.Y, texture.Width, texture.Height), null, opacity, InterpolationMode.Linear);
		}
		
		/// <summary>
		/// Same lookup pattern as the brush: a null geometry throws ArgumentNullException, and data
		/// of the wrong type becomes an ArgumentException.
		/// </summary>
		private void DrawGeometryInner<T>(Geometry geometry, Brush<T> brush, float strokeWidth, StrokeStyle? strokeStyle) where T : BrushData
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			if (geometry == null)
				throw new ArgumentNullException("geometry");
			
			Direct2DGeometry d2dGeometry;
			try
			{
				d2dGeometry = (Direct2DGeometry) GetResourceData(geometry);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", e);
			}

			using (StrokeStyle1 d2dStrokeStyle = GetD2DStrokeStyle(strokeStyle))
				d2dDeviceContext.DrawGeometry(d2dGeometry.Geometry, d2dBrush, strokeWidth, d2dStrokeStyle);
		}

		public override void DrawGeometry<T>(Geometry geometry, Brush<T> brush, float strokeWidth = 1.0f)
		{
			DrawGeometryInner(geometry, brush, strokeWidth, null);
		}

		public override void DrawGeometry<T>(Geometry geometry, Brush<T> brush, float strokeWidth, StrokeStyle strokeStyle)
		{
			DrawGeometryInner(geometry, brush, strokeWidth, strokeStyle);
		}
		
		/// <summary>
		/// Fills the geometry's interior with the brush; no stroke settings apply.
		/// </summary>
		public override void FillGeometry<T>(Geometry geometry, Brush<T> brush)
		{
			SharpDX.Direct2D1.Brush d2dBrush = GetD2DBrush(brush);
			if (geometry == null)
				throw new ArgumentNullException("geometry");

			Direct2DGeometry d2dGeometry;
			try
			{
				d2dGeometry = (Direct2DGeometry) GetResourceData(geometry);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", e);
			}

			d2dDeviceContext.FillGeometry(d2dGeometry.Geometry, d2dBrush);
		}
		
		public override void Clear(Color4 color)
		{
			// Fills the current target with the converted color.
			d2dDeviceContext.Clear(Direct2DHelper.GraphicsColorToD2DColor(color));
		}
		
		public override void PushClip(Geometry geometry)
		{
			if (geometry == null)
				throw new ArgumentNullException("geometry");

			Direct2DGeometry d2dGeometry;
			try
			{
				d2dGeometry = (Direct2DGeometry) GetResourceData(geometry);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", e);
			}

			// The layer goes onto the stack before PushLayer so PopClip can dispose it after
			// popping the layer from the context.
			Layer layer = new Layer(d2dDeviceContext);
			layers.Push(layer);

			// Infinite content bounds leave the geometry alone as the clip; the mask uses
			// identity, so it follows the context's current transform, with antialiased edges.
			LayerParameters layerParameters = new LayerParameters
			{
				ContentBounds = SharpDX.RectangleF.Infinite,
				MaskTransform = SharpDX.Matrix3x2.Identity,
				GeometricMask = d2dGeometry.Geometry,
				MaskAntialiasMode = AntialiasMode.PerPrimitive,
				LayerOptions = LayerOptions.None,
				Opacity = 1,
			};

			d2dDeviceContext.PushLayer(ref layerParameters, layer);
		}

		public override void PushClip(Rectangle rect)
		{
			// Unlike the geometry overload, the clip here comes from the content bounds alone,
			// with no geometric mask.
			Layer layer = new Layer(d2dDeviceContext);
			layers.Push(layer);

			LayerParameters layerParameters = new LayerParameters
			{
				ContentBounds = Direct2DHelper.ConvertRectangle(rect), 
				LayerOptions = LayerOptions.None,
				Opacity = 1,
			};
			
			d2dDeviceContext.PushLayer(ref layerParameters, layer);
		}
		
		/// <summary>
		/// The context's layer is popped before its object is disposed; Stack.Pop throws
		/// InvalidOperationException if no clip was pushed.
		/// </summary>
		public override void PopClip()
		{
			d2dDeviceContext.PopLayer();
			layers.Pop().Dispose();
		}

		/// <summary>
		/// Replaces the current transform instead of multiplying it; e.g. [0,0]=2, [1,1]=2 and
		/// offsets (10, 5) give M11=2, M22=2, M31=10, M32=5, with [1,0] copied to M12 and [0,1] to
		/// M21.
		/// </summary>
		public override void SetTransform(Matrix2x3 matrix)
		{
			Matrix3x2 newMatrix = Matrix3x2.Identity;

			newMatrix.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
			newMatrix.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
			newMatrix.M12 = matrix[1, 0];
			newMatrix.M21 = matrix[0, 1];

			d2dDeviceContext.Transform = newMatrix;
		}

		public override void ResetTransform()
		{
			d2dDeviceContext.Transform = Matrix3x2.Identity;
		}
		
		/// <summary>
		/// Uses an unbounded layout with no wrapping, so the width is that of the longest line and
		/// explicit line breaks add height; the result is in pixels at the 96 DPI set in
		/// Initialize.
		/// </summary>
		public override Vector2 MeasureText(string text, Font font)
		{
			if (font == null)
				throw new ArgumentNullException("font");
			
			Direct2DFont d2dFont;
			try
			{
				d2dFont = (Direct2DFont)GetResourceData(font);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("Dieses Font-Objekt ist nicht kompatibel.", e);
			}

			// Alignment and wrapping are reset on the font's format so the measurement uses
			// Leading, Near and NoWrap rather than settings from earlier draws.
			SharpDX.DirectWrite.TextFormat dwriteFormat = d2dFont.GetTextFormat();
			dwriteFormat.ParagraphAlignment = ParagraphAlignment.Near;
			dwriteFormat.TextAlignment = TextAlignment.Leading;
			dwriteFormat.WordWrapping = SharpDX.DirectWrite.WordWrapping.NoWrap;

			using (TextLayout layout = new TextLayout(textFactory, text, dwriteFormat, float.MaxValue, float.MaxValue))
				return new Vector2(layout.Metrics.Width, layout.Metrics.Height);
		}

		/// <summary>
		/// Pushed layers are released whatever disposing is; each object is null-checked, so this
		/// also runs when Initialize never ran or stopped partway.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			while (layers != null && layers.Count > 0)
				layers.Pop().Dispose();

			// Managed references are cleared only on an explicit dispose.
			if (disposing)
			{
				factory = null;
				layers = null;
			}

			// Released in roughly reverse order of creation: text factory, target bitmap, context,
			// Direct2D device and factory, then swap chain, DXGI device and Direct3D device.
			if (textFactory != null)
				textFactory.Dispose();
			
			if (d2dSurface != null)
				d2dSurface.Dispose();
			
			if (d2dDeviceContext != null)
				d2dDeviceContext.Dispose();
			
			if (d2dDevice != null)
				d2dDevice.Dispose();
			
			if (d2dFactory != null)
				d2dFactory.Dispose();
			
			if (swapChain != null)
				swapChain.Dispose();
			
			if (dxgiDevice != null)
				dxgiDevice.Dispose();
			
			if (d3dDevice != null)
				d3dDevice.Dispose();
		}
	}
}
