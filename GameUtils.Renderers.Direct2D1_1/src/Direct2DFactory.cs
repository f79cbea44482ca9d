/*
 * Creates the renderer-specific data objects behind the Graphics layer's brushes, geometries,
 * fonts, textures and text formats, each backed by Direct2D or DirectWrite. The three objects
 * passed to the constructor are held for the factory's lifetime and handed to the objects it
 * creates: the device context goes to brushes and textures, the Direct2D factory to geometries,
 * and the DirectWrite factory to fonts. Text formats receive none of them. Each method checks its
 * arguments only where shown and then constructs; the returned object owns its native resources
 * and releases them in its own Dispose.
 */
using System;
using System.IO;

using GameUtils.Math;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

using SharpDX.Direct2D1;

using WicBitmap = SharpDX.WIC.Bitmap;
using WicStream = SharpDX.WIC.WICStream;
using WicBitmapDecoder = SharpDX.WIC.BitmapDecoder;
using DWrite = SharpDX.DirectWrite;
using Bitmap1 = SharpDX.Direct2D1.Bitmap1;

namespace GameUtils.Renderers.Direct2D1_1
{
    internal class Direct2DFactory : GameUtils.Graphics.Data.Factory
    {
        /// <summary>
        /// Used only to create path geometries, which are device-independent.
        /// </summary>
        private readonly Factory1 factory;
        /// <summary>
        /// Every brush and texture made here is created on this one device context.
        /// </summary>
        private readonly DeviceContext deviceContext;
        private readonly DWrite.Factory textFactory;
        
        internal Direct2DFactory(Factory1 factory, DeviceContext deviceContext, DWrite.Factory textFactory)
        {
            this.factory = factory;
            this.deviceContext = deviceContext;
            this.textFactory = textFactory;
        }
        
        protected override SolidColorBrushData CreateSolidColorBrush(Color4 color)
        {
            return new Direct2DSolidColorBrush(deviceContext, color);
        }

        protected override LinearGradientBrushData CreateLinearGradientBrush(GameUtils.Graphics.GradientStop[] stops, GameUtils.Math.Vector2 start, GameUtils.Math.Vector2 end)
        {
            // The gradient brush constructors do not check their stops, so both cases are rejected
            // here. Null throws ArgumentNullException, and an array with fewer than two entries
            // throws ArgumentException.
            if (stops == null)
                throw new ArgumentNullException("stops");

            if(stops.Length < 2)
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");

            return new Direct2DLinearGradientBrush(deviceContext, stops, start, end);
        }

        protected override RadialGradientBrushData CreateRadialGradientBrush(GameUtils.Graphics.GradientStop[] stops, GameUtils.Math.Vector2 center, float radiusX, float radiusY)
        {
            if (stops == null)
                throw new ArgumentNullException("stops");

            if (stops.Length < 2)
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");

            return new Direct2DRadialGradientBrush(deviceContext, stops, center, radiusX, radiusY);
        }

        protected override TextureBrushData CreateTextureBrush(Texture texture)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");

            return new Direct2DTextureBrush(deviceContext, texture);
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
        /// The texture constructor loads the image, from a file path here or from a stream in the
        /// overload below, on the shared device context.
        /// </summary>
        protected override TextureData CreateTexture(string path)
        {
            return new Direct2DTexture(deviceContext, path);
        }

        protected override TextureData CreateTexture(Stream stream)
        {
            return new Direct2DTexture(deviceContext, stream);
        }

        protected override TextFormatData CreateTextFormat()
        {
            return new Direct2DTextFormat();
        }
    }
}
