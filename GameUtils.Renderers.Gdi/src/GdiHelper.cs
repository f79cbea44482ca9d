using System;
using G = System.Drawing;
using System.Drawing;
using GameUtils.Math;
using GameUtils.Graphics;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace GameUtils.Renderers.Gdi
{
    /// <summary>
    /// Turns toolkit values into their GDI+ equivalents; unknown enum values fall back to a default
    /// and never throw.
    /// </summary>
    static class GdiHelper
    {
        /// <summary>
        /// Konvertiert ein <see cref="Color4"/> in ein <see cref="G.Color"/>.
        /// </summary>
        /// <param name="color">Konvertierendes <see cref="Color4"/>.</param>
        /// <returns>Konvertiertes <see cref="G.Color"/>.</returns>
        public static G.Color ConvertColor(Color4 color)
        {
            // Channels are 0..1 floats scaled to bytes and cut off, not rounded: 0.5 gives 127. A
            // value outside 0..1 makes FromArgb throw.
            return G.Color.FromArgb((int)(255 * color.A), (int)(255 * color.R), (int)(255 * color.G), (int)(255 * color.B));
        }

        /// <summary>
        /// Wandelt einen <see cref="Vector2"/> in einen <see cref="PointF"/> um.
        /// </summary>
        /// <param name="vector">Umzuwandelnder <see cref="Vector2"/>.</param>
        /// <returns><see cref="PointF"/>.</returns>
        public static PointF Vector2ToPointF(Vector2 vector)
        {
            return new PointF(vector.X, vector.Y);
        }

        /// <summary>
        /// Wandelt einen <see cref="PointF"/> in einen <see cref="Vector2"/> um.
        /// </summary>
        /// <param name="point">Umzuwandelnder <see cref="PointF"/>.</param>
        /// <returns><see cref="Vector2"/>.</returns>
        public static Vector2 PointFToVector2(PointF point)
        {
            return new Vector2(point.X, point.Y);
        }

        /// <summary>
        /// Wandelt eine Auflistung von <see cref="Vector2"/> in eine Auflistung von <see cref="PointF"/> um.
        /// </summary>
        /// <param name="vectors">Auflistung von umzuwandelnden <see cref="Vector2"/>.</param>
        /// <returns>Auflistung von <see cref="PointF"/>.</returns>
        public static PointF[] ConvertVectors(Vector2[] vectors)
        {
            PointF[] points = new PointF[vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                points[i] = new PointF(vectors[i].X, vectors[i].Y);
            }
            return points;
        }

        /// <summary>
        /// Wandelt ein <see cref="Rectangle"/> in ein <see cref="RectangleF"/> um.
        /// </summary>
        /// <param name="rect"><see cref="Rectangle"/>.</param>
        /// <returns><see cref="RectangleF"/>.</returns>
        public static RectangleF ConvertRectangle(GameUtils.Math.Rectangle rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Wandelt ein <see cref="Ellipse"/> in ein <see cref="RectangleF"/> um.
        /// </summary>
        /// <param name="ellipse"><see cref="Ellipse"/>.</param>
        /// <returns><see cref="RectangleF"/>.</returns>
        public static RectangleF GetEllipseRect(GameUtils.Math.Ellipse ellipse)
        {
            return new RectangleF(
                ellipse.Center.X - ellipse.RadiusX,
                ellipse.Center.Y - ellipse.RadiusY,
                ellipse.RadiusX * 2,
                ellipse.RadiusY * 2);
        }

        /// <summary>
        /// Konvertiert <see cref="GameUtils.Graphics.FontStyle"/> und <see cref="GameUtils.Graphics.FontWeight"/> in einen <see cref="G.FontStyle"/>.
        /// </summary>
        /// <param name="style">Liste von Schriftstilen. Es wird nur <see cref="GameUtils.Graphics.FontStyle.Italic"/> unterstützt.</param>
        /// <param name="weight">Schriftdicke. Es werden nur <see cref="GameUtils.Graphics.FontWeight.Bold"/>, <see cref="GameUtils.Graphics.FontWeight.ExtraBold"/> und <see cref="GameUtils.Graphics.FontWeight.Black"/> unterstützt.</param>
        /// <returns><see cref="System.Drawing.FontStyle"/>.</returns>
        public static System.Drawing.FontStyle GetFontStyle(GameUtils.Graphics.FontStyle style, FontWeight weight)
        {
            // Every style but Italic, and every weight below Bold, is dropped because GDI+ only
            // has these on/off flags.
            G.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
            if (style == GameUtils.Graphics.FontStyle.Italic)
            {
                fontStyle = G.FontStyle.Italic;
            }
            if (weight == FontWeight.Bold || weight == FontWeight.ExtraBold || weight == FontWeight.Black)
            {
                fontStyle |= G.FontStyle.Bold;
            }
            return fontStyle;
        }

        /// <summary>
        /// CapStyle.Flat and any unknown value both give a flat line cap.
        /// </summary>
        public static LineCap GetLineCap(CapStyle capStyle)
        {
            switch (capStyle)
            {
                default:
                    return LineCap.Flat;
                case CapStyle.Round:
                    return LineCap.Round;
                case CapStyle.Square:
                    return LineCap.Square;
                case CapStyle.Triangle:
                    return LineCap.Triangle;
            }
        }

        /// <summary>
        /// GDI+ dash caps have no Square, so Square falls to Flat here along with unknown values.
        /// </summary>
        public static DashCap GetDashCap(CapStyle capStyle)
        {
            switch (capStyle)
            {
                default:
                    return DashCap.Flat;
                case CapStyle.Round:
                    return DashCap.Round;
                case CapStyle.Triangle:
                    return DashCap.Triangle;
            }
        }

        /// <summary>
        /// Solid is both the match for Solid and the fallback for anything not listed.
        /// </summary>
        public static G.Drawing2D.DashStyle GetDashStyle(GameUtils.Graphics.DashStyle dashStyle)
        {
            switch (dashStyle)
            {
                case GameUtils.Graphics.DashStyle.Custom:
                    return G.Drawing2D.DashStyle.Custom;
                case GameUtils.Graphics.DashStyle.Dash:
                    return G.Drawing2D.DashStyle.Dash;
                case GameUtils.Graphics.DashStyle.DashDot:
                    return G.Drawing2D.DashStyle.DashDot;
                case GameUtils.Graphics.DashStyle.DashDotDot:
                    return G.Drawing2D.DashStyle.DashDotDot;
                case GameUtils.Graphics.DashStyle.Dot:
                    return G.Drawing2D.DashStyle.Dot;
                default:
                    return G.Drawing2D.DashStyle.Solid;
            }
        }

        /// <summary>
        /// Modes not listed fall back to the GDI+ default interpolation.
        /// </summary>
        public static G.Drawing2D.InterpolationMode ConvertInterpolationMode(GameUtils.Graphics.InterpolationMode mode)
        {
            switch (mode)
            {
                case GameUtils.Graphics.InterpolationMode.NearestNeighbor:
                    return G.Drawing2D.InterpolationMode.NearestNeighbor;

                case GameUtils.Graphics.InterpolationMode.Linear:
                    return G.Drawing2D.InterpolationMode.Bilinear;

                case GameUtils.Graphics.InterpolationMode.HighQualityLinear:
                    return G.Drawing2D.InterpolationMode.HighQualityBilinear;

                case GameUtils.Graphics.InterpolationMode.Cubic:
                    return G.Drawing2D.InterpolationMode.Bicubic;

                case GameUtils.Graphics.InterpolationMode.HighQualityCubic:
                    return G.Drawing2D.InterpolationMode.HighQualityBicubic;

                default:
                    return G.Drawing2D.InterpolationMode.Default;
            }
        }
    }
}
