/*
 * Converts values between the library's own math and graphics types and their SharpDX
 * counterparts. Colors, vectors, rectangles, ellipses and gradient stops are copied field by field
 * into new values. Font styles and weights are mapped with switch statements, and any value
 * without a case becomes Normal. The geometry, font, brush and texture classes all use these
 * helpers when they hand data to Direct2D or DirectWrite.
 */
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;

namespace GameUtils.Renderers.Direct2D1
{
    internal static class Direct2DHelper
    {
        /// <summary>
        /// The SharpDX constructor takes red, green, blue, alpha in that order.
        /// </summary>
        public static Color4 GraphicsColorToD2DColor(GameUtils.Graphics.Color4 color)
        {
            return new Color4(color.R, color.G, color.B, color.A);
        }

        public static GameUtils.Graphics.Color4 D2DColorToGraphicsColor(Color4 color)
        {
            // Alpha is passed first here, unlike the SharpDX constructor in the opposite
            // conversion.
            return new GameUtils.Graphics.Color4(color.Alpha, color.Red, color.Green, color.Blue);
        }

        public static Vector2 Vector2ToPointF(GameUtils.Math.Vector2 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        public static GameUtils.Math.Vector2 PointFToVector2(Vector2 point)
        {
            return new GameUtils.Math.Vector2(point.X, point.Y);
        }

        public static Vector2[] ConvertVectors(GameUtils.Math.Vector2[] vectors)
        {
            // Builds a new array of the same length, with the elements in the same order.
            Vector2[] ret = new Vector2[vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                ret[i] = new Vector2(vectors[i].X, vectors[i].Y);
            }
            return ret;
        }

        public static RectangleF ConvertRectangle(GameUtils.Math.Rectangle rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Ellipse GraphicsEllipseToD2DEllipse(GameUtils.Math.Ellipse ellipse)
        {
            return new Ellipse(new Vector2(ellipse.Center.X, ellipse.Center.Y), ellipse.RadiusX, ellipse.RadiusY);
        }

        public static SharpDX.DirectWrite.FontStyle ConvertFontStyle(GameUtils.Graphics.FontStyle style)
        {
            switch (style)
            {
                case GameUtils.Graphics.FontStyle.Normal:
                    {
                        return SharpDX.DirectWrite.FontStyle.Normal;
                    }
                case GameUtils.Graphics.FontStyle.Italic:
                    {
                        return SharpDX.DirectWrite.FontStyle.Italic;
                    }
                case GameUtils.Graphics.FontStyle.Oblique:
                    {
                        return SharpDX.DirectWrite.FontStyle.Oblique;
                    }
                default:
                    {
                        // Any style without a case falls back to Normal instead of failing.
                        return SharpDX.DirectWrite.FontStyle.Normal;
                    }
            }
        }

        public static SharpDX.DirectWrite.FontWeight ConvertFontWeight(GameUtils.Graphics.FontWeight weight)
        {
            switch (weight)
            {
                case GameUtils.Graphics.FontWeight.Thin:
                    {
                        return FontWeight.Thin;
                    }
                case GameUtils.Graphics.FontWeight.ExtraLight:
                    {
                        return FontWeight.ExtraLight;
                    }
                case GameUtils.Graphics.FontWeight.Light:
                    {
                        return FontWeight.Light;
                    }
                case GameUtils.Graphics.FontWeight.Normal:
                    {
                        return FontWeight.Normal;
                    }
                case GameUtils.Graphics.FontWeight.Medium:
                    {
                        return FontWeight.Medium;
                    }
                case GameUtils.Graphics.FontWeight.SemiBold:
                    {
                        return FontWeight.SemiBold;
                    }
                case GameUtils.Graphics.FontWeight.Bold:
                    {
                        return FontWeight.Bold;
                    }
                case GameUtils.Graphics.FontWeight.ExtraBold:
                    {
                        return FontWeight.ExtraBold;
                    }
                case GameUtils.Graphics.FontWeight.Black:
                    {
                        // DirectWrite names the heaviest weight Heavy, so Black maps to it.
                        return FontWeight.Heavy;
                    }
                default:
                    {
                        // Any weight without a case falls back to Normal.
                        return FontWeight.Normal;
                    }
            }
        }
        public static SharpDX.Direct2D1.GradientStop[] ConvertStops(GameUtils.Graphics.GradientStop[] stops)
        {
            // Keeps the order and positions of the stops. Only each color is converted to the
            // SharpDX type.
            var ret = new SharpDX.Direct2D1.GradientStop[stops.Length];
            for (int i = 0; i < stops.Length; i++)
            {
                var stop = new SharpDX.Direct2D1.GradientStop();
                stop.Color = GraphicsColorToD2DColor(stops[i].Color);
                stop.Position = stops[i].Position;
                ret[i] = stop;
            }
            return ret;
        }
    }
}
