/*
 * Builds a shape in two parallel forms, both created empty: a GraphicsPath holding the outlines
 * and a Region holding the covered area. Figures are assembled in a temporary path. BeginFigure
 * starts it and sets the current point, the line, curve and Bezier methods extend it from there,
 * and EndFigure appends it to the path and unions it into the region. Rectangles, ellipses and
 * other geometries go straight into both, and Transform applies one matrix to both.
 */
using System;
using System.Linq;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using G = System.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GameUtils.Renderers.Gdi
{
    class GdiGeometry : GeometryData
    {
        #region Private-Felder
        private readonly Region region;
        private readonly GraphicsPath path;

        private GraphicsPath figurePath;
        /// <summary>
        /// Current pen position. Each segment method starts from it and moves it to the segment's
        /// last point, so the segments of a figure join up.
        /// </summary>
        private PointF lastPoint;
        #endregion

        #region Konstruktoren
        public GdiGeometry()
        {
            path = new GraphicsPath();
            region = new Region();
            region.MakeEmpty();
        }
        #endregion

        #region Property-Behandler
        internal GraphicsPath Path
        {
            get
            {
                return path;
            }
        }

        internal G.Region Region
        {
            get
            {
                return region;
            }
        }
        #endregion

        #region Protected-Methoden
        protected override void AddArc(Arc arc)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Needs a prior BeginFigure, since figurePath is only created there and is disposed again
        /// by EndFigure.
        /// </summary>
        protected override void AddLine(Vector2 point)
        {
            PointF newPoint = new PointF(point.X, point.Y);
            figurePath.AddLine(lastPoint, newPoint);
            lastPoint = newPoint;
        }

        protected override void AddLines(Vector2[] points)
        {
            // The current point is prepended, so n given points become n + 1 path points and n
            // connected segments.
            PointF[] _points = new PointF[points.Length + 1];
            _points[0] = lastPoint;
            for (int x = 1; x < _points.Length; x++)
            {
                _points[x] = new PointF(points[x - 1].X, points[x - 1].Y);
            }
            figurePath.AddLines(_points);
            lastPoint = _points[_points.Length - 1];
        }

        protected override void BeginFigure(Vector2 point, FigureBegin begin)
        {
            figurePath = new GraphicsPath(FillMode.Winding);
            lastPoint = new PointF(point.X, point.Y);
        }

        protected override void EndFigure(FigureEnd end)
        {
            // Closed draws a segment back to the figure's start. Otherwise StartFigure ends the
            // open figure so nothing added later connects to it.
            if (end == FigureEnd.Closed)
            {
                figurePath.CloseFigure();
            }
            else
            {
                figurePath.StartFigure();
            }
            path.AddPath(figurePath, false);
            region.Union(figurePath);
            figurePath.Dispose();
        }

        protected override void AddBezier(Bezier bezier)
        {
            PointF point = GdiHelper.Vector2ToPointF(bezier.EndPoint);
            figurePath.AddBezier(lastPoint,
                GdiHelper.Vector2ToPointF(bezier.ControlPoint1),
                GdiHelper.Vector2ToPointF(bezier.ControlPoint2),
                point);
            lastPoint = point;
        }

        protected override void AddBeziers(Bezier[] beziers)
        {
            // Each Bezier contributes its two control points and its end point after the shared
            // start point, so two Beziers give 2 * 3 + 1 = 7 points.
            PointF[] _points = new PointF[beziers.Length * 3 + 1];
            _points[0] = lastPoint;
            for (int x = 0, _x = 1; x < beziers.Length; x++, _x += 3)
            {
                _points[_x] = new PointF(beziers[x].ControlPoint1.X, beziers[x].ControlPoint1.Y);
                _points[1 + _x] = new PointF(beziers[x].ControlPoint2.X, beziers[x].ControlPoint2.Y);
                _points[2 + _x] = new PointF(beziers[x].EndPoint.X, beziers[x].EndPoint.Y);
            }
            figurePath.AddBeziers(_points);
            lastPoint = _points[_points.Length - 1];
        }

        protected override void AddCurve(Vector2[] points, float tension)
        {
            PointF[] _points = new PointF[points.Length + 1];
            _points[0] = lastPoint;
            for (int x = 0; x < points.Length; x++)
            {
                _points[x + 1] = new PointF(points[x].X, points[x].Y);
            }

            // Maps the engine tension to the GDI+ curve tension: tension 0 becomes 0.5, and
            // tension 1 becomes 0, which draws straight segments.
            figurePath.AddCurve(_points, (1 - tension) / 2);
            lastPoint = _points[_points.Length - 1];
        }

        protected override void AddGeometry(Geometry geometry, GeometryCombineMode combineMode)
        {
            GdiGeometry gdiGeometry;
            try
            {
                // Geometries backed by another renderer's data fail this cast and are reported as
                // an ArgumentException, with the cast error as the inner exception.
                gdiGeometry = (GdiGeometry)GetResourceData(geometry);
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", e);
            }
            // Only the region is combined by mode, and any unlisted mode is treated as Union.
            // Below, the outline is appended to the path whatever the mode.
            switch (combineMode)
            {
                case GeometryCombineMode.Intersect:
                    region.Intersect(gdiGeometry.region);
                    break;
                case GeometryCombineMode.Xor:
                    region.Xor(gdiGeometry.region);
                    break;
                case GeometryCombineMode.Exclude:
                    region.Exclude(gdiGeometry.region);
                    break;
                default:
                    region.Union(gdiGeometry.region);
                    break;
            }
            path.AddPath(gdiGeometry.path, false);
        }

        protected override void AddRectangle(Math.Rectangle rect)
        {
            RectangleF rectangle = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            region.Union(rectangle);
            path.AddRectangle(rectangle);
        }

        protected override void AddEllipse(Ellipse ellipse)
        {
            // Bounding box of the ellipse: a centre of (10, 10) with radii 5 and 3 gives x 5, y 7,
            // width 10 and height 6.
            RectangleF rectangle = new RectangleF(
                ellipse.Center.X - ellipse.RadiusX,
                ellipse.Center.Y - ellipse.RadiusY,
                ellipse.RadiusX * 2,
                ellipse.RadiusY * 2);

            path.AddEllipse(rectangle);
            // A separate temporary path is used for the region union so that only this ellipse is
            // added, not the whole accumulated path.
            GraphicsPath gr = new GraphicsPath();
            gr.AddEllipse(rectangle);
            region.Union(gr);
            gr.Dispose();
        }

        protected override void Transform(Math.Matrix2x3 matrix)
        {
            // Fills the GDI+ elements m11, m12, m21 and m22 from the engine matrix entries in that
            // order, with the offsets as the translation.
            Matrix matr = new Matrix(matrix[0, 0], matrix[1, 0], matrix[0, 1], matrix[1, 1], matrix.OffsetX, matrix.OffsetY);
            path.Transform(matr);
            region.Transform(matr);
            matr.Dispose();
        }

        protected override void Close()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                region.Dispose();
                path.Dispose();
            }
        }
        #endregion
    }
}
