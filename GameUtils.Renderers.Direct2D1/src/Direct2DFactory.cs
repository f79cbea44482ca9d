/*
 * Builds the Direct2D versions of the library's graphics resources. Each create method hands the
 * new object the shared handle it depends on. Brushes and textures get the render target,
 * geometries get the Direct2D factory, and fonts get the DirectWrite factory. The three handles
 * are set once in the constructor and shared by every object this factory creates. Gradient stops
 * and textures are checked here, before construction, so the brush and texture constructors can
 * assume valid input.
 */
using System;
using System.IO;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using SharpDX.Direct2D1;
using GradientStop = GameUtils.Graphics.GradientStop;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DFactory : GameUtils.Graphics.Data.Factory
    {
        /// <summary>
        /// Device-independent Direct2D factory; geometries are built from it, so they do not depend
        /// on the render target.
        /// </summary>
        private readonly SharpDX.Direct2D1.Factory factory;
        /// <summary>
        /// Render target that every brush and texture is created against; those Direct2D resources
        /// belong to this target.
        /// </summary>
        private readonly RenderTarget target;
        /// <summary>
        /// DirectWrite factory, used only to build the text formats behind fonts.
        /// </summary>
        private readonly SharpDX.DirectWrite.Factory textFactory;

        internal Direct2DFactory(SharpDX.Direct2D1.Factory factory, RenderTarget target, SharpDX.DirectWrite.Factory textFactory)
        {
            this.factory = factory;
            this.target = target;
            this.textFactory = textFactory;
        }

        protected override SolidColorBrushData CreateSolidColorBrush(Color4 color)
        {
            return new Direct2DSolidColorBrush(target, color);
        }

        protected override LinearGradientBrushData CreateLinearGradientBrush(GradientStop[] stops, Vector2 start, Vector2 end)
        {
            if (stops == null)
            {
                throw new ArgumentNullException("stops");
            }
            // A gradient needs at least two stops. The brush constructors do not repeat this
            // check, so it must stay here.
            if (stops.Length < 2)
            {
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");
            }
            return new Direct2DLinearGradientBrush(target, stops, start, end);
        }

        protected override RadialGradientBrushData CreateRadialGradientBrush(GradientStop[] stops, Vector2 center, float radiusX, float radiusY)
        {
            if (stops == null)
            {
                throw new ArgumentNullException("stops");
            }
            if (stops.Length < 2)
            {
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");
            }
            return new Direct2DRadialGradientBrush(target, stops, center, radiusX, radiusY);
        }

        protected override TextureBrushData CreateTextureBrush(Texture texture)
        {
            // Checked here because the texture brush is built directly from this texture.
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            return new Direct2DTextureBrush(target, texture);
        }

        protected override GeometryData CreateGeometry()
        {
            return new Direct2DGeometry(factory);
        }

        protected override FontData CreateFont(string familyName, float size, FontStyle style, FontWeight weight)
        {
            return new Direct2DFont(textFactory, familyName, size, style, weight);
        }

        /// <summary>
        /// This overload and the stream overload both decode the image through GDI+ inside
        /// Direct2DTexture.
        /// </summary>
        protected override TextureData CreateTexture(string path)
        {
            return new Direct2DTexture(target, path);
        }

        protected override TextureData CreateTexture(Stream stream)
        {
            return new Direct2DTexture(target, stream);
        }

        protected override TextFormatData CreateTextFormat()
        {
            // A text format needs no device handle, so none of the stored fields is passed.
            return new Direct2DTextFormat();
        }
    }
}
