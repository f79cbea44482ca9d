/*
 * Converts Graphics and Math types into their SharpDX Direct2D and DirectWrite counterparts, and
 * converts colors and points back again. The brush, font and geometry classes call these methods
 * when they create or update native resources. Enum conversions use explicit switches rather than
 * numeric casts, and values a switch does not list fall back to a fixed default. In this file,
 * Vector2 without a prefix is SharpDX's type.
 */
using System;

using GameUtils.Graphics;
using GameUtils.Graphics.Data;

using SharpDX;
using SharpDX.Direct2D1;

using Color4 = GameUtils.Graphics.Color4;
using GradientStop = SharpDX.Direct2D1.GradientStop;
using InterpolationMode = SharpDX.Direct2D1.InterpolationMode;
using DWrite = SharpDX.DirectWrite;
using WicBitmapDecoder = SharpDX.WIC.BitmapDecoder;
using WicBitmap = SharpDX.WIC.Bitmap;

namespace GameUtils.Renderers.Direct2D1_1
{
    internal static class Direct2DHelper
    {
        /// <summary>
        /// SharpDX.Color4 takes red, green, blue and alpha, in that order.
        /// </summary>
        public static SharpDX.Color4 GraphicsColorToD2DColor(Color4 color)
        {
            return new SharpDX.Color4(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// The Graphics Color4 constructor is called with alpha first, then red, green and blue.
        /// </summary>
        public static Color4 D2DColorToGraphicsColor(SharpDX.Color4 color)
        {
            return new Color4(color.Alpha, color.Red, color.Green, color.Blue);
        }

        public static Vector2 Vector2ToPointF(GameUtils.Math.Vector2 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        public static GameUtils.Math.Vector2 PointFToVector2(Vector2 point)
        {
            return new GameUtils.Math.Vector2(point.X, point.Y);
        }

        /// <summary>
        /// Produces a new array of the same length and order. A null array throws
        /// NullReferenceException when its length is read.
        /// </summary>
        public static Vector2[] ConvertVectors(GameUtils.Math.Vector2[] vectors)
        {
            Vector2[] res = new Vector2[vectors.Length];

            for (int i = 0; i < vectors.Length; i++)
                res[i] = new Vector2(vectors[i].X, vectors[i].Y);

            return res;
        }

        public static RectangleF ConvertRectangle(GameUtils.Math.Rectangle rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// A Direct2D ellipse is given by its centre and two radii, which match the Graphics
        /// ellipse field by field.
        /// </summary>
        public static Ellipse GraphicsEllipseToD2DEllipse(GameUtils.Math.Ellipse ellipse)
        {
            return new Ellipse(Vector2ToPointF(ellipse.Center), ellipse.RadiusX, ellipse.RadiusY);
        }

        /// <summary>
        /// Unlisted values become Normal.
        /// </summary>
        public static DWrite.FontStyle ConvertFontStyle(FontStyle style)
        {
            switch (style)
            {
                case FontStyle.Normal:
                    return DWrite.FontStyle.Normal;
                case FontStyle.Italic:
                    return DWrite.FontStyle.Italic;
                case FontStyle.Oblique:
                    return DWrite.FontStyle.Oblique;
                default:
                    return DWrite.FontStyle.Normal;
            }
        }

        public static DWrite.FontWeight ConvertFontWeight(FontWeight weight)
        {
            switch (weight)
            {
                case FontWeight.Thin:
                    return DWrite.FontWeight.Thin;
                case FontWeight.ExtraLight:
                    return DWrite.FontWeight.ExtraLight;
                case FontWeight.Light:
                    return DWrite.FontWeight.Light;
                case FontWeight.Normal:
                    return DWrite.FontWeight.Normal;
                case FontWeight.Medium:
                    return DWrite.FontWeight.Medium;
                case FontWeight.SemiBold:
                    return DWrite.FontWeight.SemiBold;
                case FontWeight.Bold:
                    return DWrite.FontWeight.Bold;
                case FontWeight.ExtraBold:
                    return DWrite.FontWeight.ExtraBold;
                // Black maps to DirectWrite's Heavy, which is weight 900.
                case FontWeight.Black:
                    return DWrite.FontWeight.Heavy;
                // Unlisted weights become Normal.
                default:
                    return DWrite.FontWeight.Normal;
            }
        }

        /// <summary>
        /// Colors and positions are copied stop by stop in the caller's order, with no sorting or
        /// range check. Used both when a gradient brush is created and when its stops are replaced.
        /// </summary>
        public static GradientStop[] ConvertStops(GameUtils.Graphics.GradientStop[] stops)
        {
            GradientStop[] res = new GradientStop[stops.Length];

            for (int i = 0; i < stops.Length; i++)
            {
                GradientStop stop = new GradientStop();
                stop.Color = Direct2DHelper.GraphicsColorToD2DColor(stops[i].Color);
                stop.Position = stops[i].Position;
                res[i] = stop;
            }

            return res;
        }

        public static InterpolationMode ConvertInterpolationMode(GameUtils.Graphics.InterpolationMode mode)
        {
            switch (mode)
            {
                case GameUtils.Graphics.InterpolationMode.NearestNeighbor:
                    return InterpolationMode.NearestNeighbor;
                case GameUtils.Graphics.InterpolationMode.Linear:
                    return InterpolationMode.Linear;
                // The high-quality linear choice maps to Direct2D's multi-sample linear mode.
                case GameUtils.Graphics.InterpolationMode.HighQualityLinear:
                    return InterpolationMode.MultiSampleLinear;
                case GameUtils.Graphics.InterpolationMode.Cubic:
                    return InterpolationMode.Cubic;
                case GameUtils.Graphics.InterpolationMode.HighQualityCubic:
                    return InterpolationMode.HighQualityCubic;
                // Any other value maps to Anisotropic.
                default:
                    return InterpolationMode.Anisotropic;
            }
        }
    }
}
