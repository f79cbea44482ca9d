/*
 * Supplies the GDI+ backing objects for the engine's graphics resources. Each override builds the
 * matching Gdi class from the same arguments and returns it as the shared data base type, so
 * callers only see the abstract resource data. Nothing is cached, so each call produces a new,
 * independent object.
 */
using GameUtils.Graphics.Data;
using GameUtils.Graphics;
using GameUtils.Math;
using System.IO;

namespace GameUtils.Renderers.Gdi
{
    class GdiFactory : Factory
    {
        protected override SolidColorBrushData CreateSolidColorBrush(Color4 color)
        {
            return new GdiSolidColorBrush(color);
        }

        protected override LinearGradientBrushData CreateLinearGradientBrush(GradientStop[] stops, Vector2 start, Vector2 end)
        {
            return new GdiLinearGradientBrush(stops, start, end);
        }

        protected override RadialGradientBrushData CreateRadialGradientBrush(GradientStop[] stops, Vector2 center, float radiusX, float radiusY)
        {
            return new GdiRadialGradientBrush(stops, center, radiusX, radiusY);
        }

        protected override TextureBrushData CreateTextureBrush(Texture texture)
        {
            return new GdiTextureBrush(texture);
        }

        protected override GeometryData CreateGeometry()
        {
            return new GdiGeometry();
        }

        protected override FontData CreateFont(string familyName, float size, FontStyle style, FontWeight weight)
        {
            return new GdiFont(familyName, size, style, weight);
        }

        /// <summary>
        /// Texture loading comes in two overloads, one taking a file path and one taking a stream.
        /// Both pass their argument straight to the GdiTexture constructor, which builds a Bitmap
        /// from it.
        /// </summary>
        protected override TextureData CreateTexture(string path)
        {
            return new GdiTexture(path);
        }

        protected override TextureData CreateTexture(Stream stream)
        {
            return new GdiTexture(stream);
        }

        protected override TextFormatData CreateTextFormat()
        {
            return new GdiTextFormat();
        }
    }
}
