/*
 * Builds a Direct2D path geometry step by step, keeping one PathGeometry together with the sink
 * that is open on it. Figure and segment calls write straight into that sink and record the last
 * point reached. AddCurve starts its spline from that point. Adding a whole shape or applying a
 * transform cannot be done on an open sink. Those calls close the sink, combine the geometry into
 * a new PathGeometry opened on a fresh sink, dispose the old pair and swap in the new one. Figures
 * can then still be added, unless Close has been called.
 */
using System;
using SharpDX.Direct2D1;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using GameUtils.Math;
using SharpDX;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using Vector2 = GameUtils.Math.Vector2;
using Geometry = GameUtils.Graphics.Geometry;
using Rectangle = GameUtils.Math.Rectangle;
using FigureBegin = GameUtils.Graphics.FigureBegin;
using FigureEnd = GameUtils.Graphics.FigureEnd;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DGeometry : GeometryData
    {
        /// <summary>
        /// Largest error allowed when Direct2D approximates curves during the Combine calls below.
        /// </summary>
        private const float flatteningTolerance = 0.001f;

        private PathGeometry geometry;
        /// <summary>
        /// Open sink of the current geometry; it is always replaced together with the geometry.
        /// </summary>
        private GeometrySink sink;

        private readonly SharpDX.Direct2D1.Factory factory;
        /// <summary>
        /// End point of the last segment or figure start. AddCurve begins its spline here, and
        /// Transform moves it with the geometry.
        /// </summary>
        private Vector2 lastPoint;
        /// <summary>
        /// Set only by Close; Transform reads it to decide whether the sink that replaces the
        /// current one stays open.
        /// </summary>
        private bool isClosed = false;

        internal Direct2DGeometry(SharpDX.Direct2D1.Factory factory)
        {
            this.factory = factory;
            this.geometry = new PathGeometry(factory);
            this.sink = geometry.Open();
            // Every new sink in this class gets winding fill, so combined results fill the same
            // way as the original.
            this.sink.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
        }

        internal PathGeometry Geometry
        {
            get
            {
                return geometry;
            }
        }

        protected override void AddArc(Arc arc)
        {
            ArcSegment segment = new ArcSegment();
            segment.Point = new SharpDX.Vector2(arc.EndPoint.X, arc.EndPoint.Y);
            segment.Size = new Size2F(arc.RadiusX, arc.RadiusY);
            segment.RotationAngle = arc.RotationAngle;
            // Both enums share Direct2D's values.
            segment.SweepDirection = (SharpDX.Direct2D1.SweepDirection)arc.SweepDirection;
            segment.ArcSize = (ArcSize)arc.ArcMode;
            sink.AddArc(segment);
            lastPoint = arc.EndPoint;
        }

        protected override void AddLine(Vector2 point)
        {
            sink.AddLine(new SharpDX.Vector2(point.X, point.Y));
            lastPoint = point;
        }

        protected override void AddLines(Vector2[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            SharpDX.Mathematics.Interop.RawVector2[] v = new SharpDX.Mathematics.Interop.RawVector2[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                v[i] = new SharpDX.Vector2(points[i].X, points[i].Y);
            }
            sink.AddLines(v);
            // Only the final point matters for lastPoint. An empty array is not allowed, because
            // this index would then be -1.
            lastPoint = points[points.Length - 1];
        }

        protected override void BeginFigure(Vector2 point, FigureBegin begin)
        {
            sink.BeginFigure(new SharpDX.Vector2(point.X, point.Y), (SharpDX.Direct2D1.FigureBegin)begin);
            lastPoint = point;
        }

        protected override void EndFigure(FigureEnd end)
        {
            sink.EndFigure((SharpDX.Direct2D1.FigureEnd)end);
        }

        protected override void AddBezier(Bezier bezier)
        {
            BezierSegment segment = new BezierSegment();
            segment.Point1 = new SharpDX.Vector2(bezier.ControlPoint1.X, bezier.ControlPoint1.Y);
            segment.Point2 = new SharpDX.Vector2(bezier.ControlPoint2.X, bezier.ControlPoint2.Y);
            segment.Point3 = new SharpDX.Vector2(bezier.EndPoint.X, bezier.EndPoint.Y);
            sink.AddBezier(segment);
            lastPoint = bezier.EndPoint;
        }

        protected override void AddBeziers(Bezier[] beziers)
        {
            if (beziers == null)
            {
                throw new ArgumentNullException("beziers");
            }
            BezierSegment[] segments = new BezierSegment[beziers.Length];
            for (int i = 0; i < beziers.Length; i++)
            {
                // BezierSegment is a struct, so the array elements can be filled in place without
                // creating a new segment first.
                segments[i].Point1 = new SharpDX.Vector2(beziers[i].ControlPoint1.X, beziers[i].ControlPoint1.Y);
                segments[i].Point2 = new SharpDX.Vector2(beziers[i].ControlPoint2.X, beziers[i].ControlPoint2.Y);
                segments[i].Point3 = new SharpDX.Vector2(beziers[i].EndPoint.X, beziers[i].EndPoint.Y);
            }
            sink.AddBeziers(segments);
            lastPoint = beziers[beziers.Length - 1].EndPoint;
        }

        protected override void AddCurve(Vector2[] points, float tension)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            // Cardinal spline: tangent scale f is (1 - tension) / 2, so tension 0 gives 0.5 and
            // tension 1 gives flat tangents of zero length.
            float f = (1 - tension) / 2.0f;
            var l = new System.Collections.Generic.List<Vector2>();
            // The curve continues from the current point, so that point becomes the first spline
            // point. At least one point must be passed, because the end tangent reads index 1.
            l.Add(lastPoint);
            l.AddRange(points);
            points = l.ToArray();
            Vector2[] tangents = new Vector2[points.Length];
            for (var i = 1; i < points.Length - 1; i++)
            {
                // An interior tangent is f times the chord between the two neighbours of the
                // point.
                tangents[i] = f * (points[i + 1] - points[i - 1]);
            }
            // End tangents use the one-sided difference to their only neighbour.
            tangents[0] = f * (points[1] - points[0]);
            tangents[points.Length - 1] = f * (points[points.Length - 1] - points[points.Length - 2]);
            // Example with lastPoint (0,0), points (2,0) and (4,2), and tension 0: the tangents
            // are (1,0), (2,1) and (1,1). The first segment gets c1 = (0.33,0) and c2 = (2,0) -
            // (2,1)/3 = (1.33,-0.33) and ends at (2,0).
            var segments = new BezierSegment[points.Length - 1];
            for (var i = 0; i < segments.Length; i++)
            {
                BezierSegment segment = new BezierSegment();
                Vector2 c1 = points[i] + tangents[i] / 3.0f;
                Vector2 c2 = points[i + 1] - tangents[i + 1] / 3.0f;

                segment.Point1 = new SharpDX.Vector2(c1.X, c1.Y);
                segment.Point2 = new SharpDX.Vector2(c2.X, c2.Y);
                segment.Point3 = new SharpDX.Vector2(points[i + 1].X, points[i + 1].Y);
                segments[i] = segment;
            }
            sink.AddBeziers(segments);
            lastPoint = points[points.Length - 1];
        }

        protected override void AddGeometry(Geometry geometry, GeometryCombineMode combineMode)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException("geometry");
            }
            Direct2DGeometry d2dGeometryData;
            try
            {
                // The other geometry must also be a Direct2D geometry; any other data type fails
                // the cast and is reported as an argument error.
                d2dGeometryData = (Direct2DGeometry)this.GetResourceData<GeometryData>(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }
            var inGeometry = d2dGeometryData.Geometry;
            var geom2 = new PathGeometry(factory);
            var sink2 = geom2.Open();
            sink2.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
            // A path geometry cannot take part in Combine while its sink is open. The result goes
            // into sink2, which stays open so that more figures can follow.
            sink.Close();
            this.geometry.Combine(inGeometry, (CombineMode)combineMode, flatteningTolerance, sink2);
            sink.Dispose();
            this.geometry.Dispose();
            this.geometry = geom2;
            this.sink = sink2;
        }

        protected override void AddRectangle(Rectangle rect)
        {
            // Rectangles and ellipses are merged by union into a fresh geometry, using the same
            // close, combine and swap steps as AddGeometry.
            var rectGeom = new RectangleGeometry(factory, Direct2DHelper.ConvertRectangle(rect));
            var geom2 = new PathGeometry(factory);
            var sink2 = geom2.Open();
            sink2.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
            sink.Close();
            geometry.Combine(rectGeom, CombineMode.Union, flatteningTolerance, sink2);
            rectGeom.Dispose();
            sink.Dispose();
            this.geometry.Dispose();
            this.geometry = geom2;
            this.sink = sink2;
        }

        protected override void AddEllipse(GameUtils.Math.Ellipse ellipse)
        {
            var ell = new EllipseGeometry(factory, new Ellipse(new SharpDX.Vector2(ellipse.Center.X, ellipse.Center.Y),
                                                               ellipse.RadiusX, ellipse.RadiusY));
            var geom2 = new PathGeometry(factory);
            var sink2 = geom2.Open();
            sink2.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
            sink.Close();
            geometry.Combine(ell, CombineMode.Union, flatteningTolerance, sink2);
            ell.Dispose();
            sink.Dispose();
            this.geometry.Dispose();
            this.geometry = geom2;
            this.sink = sink2;
        }

        protected override void Transform(Matrix2x3 matrix)
        {
            if (!isClosed)
            {
                sink.Close();
            }
            // Offsets become the translation and the diagonal entries become the scale. The two
            // off-diagonal entries are copied crosswise into M12 and M21.
            var transform = new Matrix3x2();
            transform.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            transform.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            transform.M12 = matrix[1, 0];
            transform.M21 = matrix[0, 1];
            var trans = new TransformedGeometry(factory, this.geometry, transform);
            // A TransformedGeometry is not a path geometry. Uniting it with this empty path writes
            // its transformed outline into the new sink.
            var empty = new PathGeometry(factory);
            using (var emptySink = empty.Open())
                emptySink.Close();

            var geom2 = new PathGeometry(factory);
            var sink2 = geom2.Open();
            sink2.SetFillMode(SharpDX.Direct2D1.FillMode.Winding);
            trans.Combine(empty, CombineMode.Union, flatteningTolerance, sink2);
            trans.Dispose();
            empty.Dispose();
            this.sink.Dispose();
            this.geometry.Dispose();
            this.geometry = geom2;
            this.sink = sink2;
            // After Close the replacement sink is closed too, so the geometry stays finished.
            // Otherwise it stays open for more figures.
            if (isClosed)
            {
                sink.Close();
            }
            // Keeps the starting point of a later AddCurve in the same transformed space as the
            // geometry.
            lastPoint = matrix.ApplyTo(lastPoint);
        }

        protected override void Close()
        {
            sink.Close();
            isClosed = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The sink is released before the geometry it writes to.
            sink.Dispose();
            geometry.Dispose();
        }
    }
}
