/*
 * Builds a Direct2D path geometry step by step and keeps it editable. Segment methods write
 * straight into an open geometry sink. Rectangle, ellipse, geometry-combining and transform
 * operations cannot append to a sink. Each of them closes the current sink, writes the combined or
 * transformed outline into a fresh path geometry through Combine, disposes the old geometry and
 * sink, and continues with the new pair. lastPoint tracks the pen so AddCurve can start from it,
 * and isClosed records a Close call so Transform can restore that state.
 */
using System;

using GameUtils.Math;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

using SharpDX;
using SharpDX.Direct2D1;

using Vector2 = GameUtils.Math.Vector2;
using Geometry = GameUtils.Graphics.Geometry;
using FigureBegin = GameUtils.Graphics.FigureBegin;
using FigureEnd = GameUtils.Graphics.FigureEnd;
using CombineMode = GameUtils.Graphics.GeometryCombineMode;
using DXCombineMode = SharpDX.Direct2D1.CombineMode;

namespace GameUtils.Renderers.Direct2D1_1
{
    internal class Direct2DGeometry : GeometryData
    {
        /// <summary>
        /// Passed to every Combine call: the maximum distance allowed between curved input and its
        /// polygonal approximation.
        /// </summary>
        private const float flatteningTolerance = .001f;

        private PathGeometry1 geometry;
        private GeometrySink sink;

        private readonly Factory1 factory;

        /// <summary>
        /// End point of the last segment, or the start of the last figure. AddCurve uses it as the
        /// first curve point, and Transform maps it along with the geometry.
        /// </summary>
        private Vector2 lastPoint;
        private bool isClosed = false;

        /// <summary>
        /// The sink is opened at once and stays open, so segment calls can follow construction
        /// directly. With Winding, a point is filled when its winding number is nonzero.
        /// </summary>
        internal Direct2DGeometry(Factory1 factory)
        {
            this.factory = factory;
            geometry = new PathGeometry1(factory);
            sink = geometry.Open();
            sink.SetFillMode(FillMode.Winding);
        }

        internal PathGeometry1 Geometry { get { return geometry; } }

        protected override void AddLine(Vector2 point)
        {
            sink.AddLine(new SharpDX.Vector2(point.X, point.Y));
            lastPoint = point;
        }

        protected override void AddLines(Vector2[] points)
        {
            if (points == null)
                throw new ArgumentNullException("points");

            // The sink takes SharpDX's interop vector array, so each point is copied into one.
            SharpDX.Mathematics.Interop.RawVector2[] d2dPoints = new SharpDX.Mathematics.Interop.RawVector2[points.Length];
            for (int i = 0; i < points.Length; i++)
                d2dPoints[i] = new SharpDX.Vector2(points[i].X, points[i].Y);

            sink.AddLines(d2dPoints);
            // Needs at least one point. An empty array makes this index -1 and throws
            // IndexOutOfRangeException.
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

        protected override void AddArc(Arc arc)
        {
            SharpDX.Direct2D1.ArcSegment arcSegment = new SharpDX.Direct2D1.ArcSegment();
            arcSegment.Point = new SharpDX.Vector2(arc.EndPoint.X, arc.EndPoint.Y);
            arcSegment.Size = new Size2F(arc.RadiusX, arc.RadiusY);
            arcSegment.RotationAngle = arc.RotationAngle;
            // Both enums share Direct2D's values.
            arcSegment.SweepDirection = (SharpDX.Direct2D1.SweepDirection)arc.SweepDirection;
            arcSegment.ArcSize = (ArcSize)arc.ArcMode;

            sink.AddArc(arcSegment);
            lastPoint = arc.EndPoint;
        }

        protected override void AddBezier(Bezier bezier)
        {
            SharpDX.Direct2D1.BezierSegment bezierSegment = new SharpDX.Direct2D1.BezierSegment();
            bezierSegment.Point1 = new SharpDX.Vector2(bezier.ControlPoint1.X, bezier.ControlPoint1.Y);
            bezierSegment.Point2 = new SharpDX.Vector2(bezier.ControlPoint2.X, bezier.ControlPoint2.Y);
            bezierSegment.Point3 = new SharpDX.Vector2(bezier.EndPoint.X, bezier.EndPoint.Y);

            sink.AddBezier(bezierSegment);
            lastPoint = bezier.EndPoint;
        }

        protected override void AddBeziers(Bezier[] beziers)
        {
            if (beziers == null)
                throw new ArgumentNullException("beziers");

            SharpDX.Direct2D1.BezierSegment[] segments = new SharpDX.Direct2D1.BezierSegment[beziers.Length];
            for (int i = 0; i < beziers.Length; i++)
            {
                segments[i].Point1 = new SharpDX.Vector2(beziers[i].ControlPoint1.X, beziers[i].ControlPoint1.Y);
                segments[i].Point2 = new SharpDX.Vector2(beziers[i].ControlPoint2.X, beziers[i].ControlPoint2.Y);
                segments[i].Point3 = new SharpDX.Vector2(beziers[i].EndPoint.X, beziers[i].EndPoint.Y);
            }

            sink.AddBeziers(segments);
            // As in AddLines, an empty array throws here when the last end point is read.
            lastPoint = beziers[beziers.Length - 1].EndPoint;
        }

        protected override void AddCurve(Vector2[] points, float tension)
        {
            if (points == null)
                throw new ArgumentNullException("points");

            // Builds a cardinal spline through lastPoint and the given points, written as cubic
            // Béziers. d scales each tangent: tension 0 gives 0.5, while tension 1 gives 0 and so
            // straight segments.
            float d = (1f - tension) / 2;

            var temp = new System.Collections.Generic.List<Vector2>();
            // The curve starts at the current pen position, so lastPoint is prepended. An empty
            // array leaves a single point, and points[1] below is then out of range.
            temp.Add(lastPoint);
            temp.AddRange(points);
            points = temp.ToArray();

            Vector2[] tangents = new Vector2[points.Length];

            // Inner tangents use both neighbours, while the two ends use a one-sided difference.
            // For example, with tension 0 and points (0,0), (10,0), (20,10), the tangents are
            // (5,0), (10,5) and (5,5).
            for (int i = 1; i < points.Length - 1; i++)
                tangents[i] = d * (points[i + 1] - points[i - 1]);

            tangents[0] = d * (points[1] - points[0]);
            tangents[points.Length - 1] = d * (points[points.Length - 1] - points[points.Length - 2]);

            BezierSegment[] segments = new BezierSegment[points.Length - 1];

            for (int i = 0; i < segments.Length; i++)
            {
                BezierSegment s = new BezierSegment();
                // A Hermite segment becomes a Bézier by moving a third of each end tangent inward.
                // For the first segment of the example, this gives controls (1.67,0) and
                // (6.67,-1.67), ending at (10,0).
                Vector2 v1 = points[i] + tangents[i] / 3f;
                Vector2 v2 = points[i + 1] - tangents[i + 1] / 3f;

                s.Point1 = new SharpDX.Vector2(v1.X, v1.Y);
                s.Point2 = new SharpDX.Vector2(v2.X, v2.Y);
                s.Point3 = new SharpDX.Vector2(points[i + 1].X, points[i + 1].Y);
                segments[i] = s;
            }

            sink.AddBeziers(segments);
            lastPoint = points[points.Length - 1];
        }

        protected override void AddGeometry(Geometry geometry, CombineMode combineMode)
        {
            if (geometry == null)
                throw new ArgumentNullException("geometry");

            Direct2DGeometry d2dGeometry;
            try
            {
                // GetResourceData yields the data object behind the Graphics geometry. An object
                // from another renderer fails the cast and is reported as ArgumentException, with
                // the cast error as its inner exception.
                d2dGeometry = (Direct2DGeometry)GetResourceData<GeometryData>(geometry);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Dieses Geometry-Objekt ist nicht kompatibel.", ex);
            }

            PathGeometry1 inGeometry = d2dGeometry.Geometry;
            PathGeometry1 res = new PathGeometry1(factory);
            GeometrySink resSink = res.Open();

            resSink.SetFillMode(FillMode.Winding);

            // The sink is closed before its geometry is used as a Combine input. The result goes
            // into resSink, which stays open so later segments append to the combined outline.
            sink.Close();
            this.geometry.Combine(inGeometry, (DXCombineMode)combineMode, flatteningTolerance, resSink);

            // The old sink and geometry are released and replaced only after Combine has finished
            // reading them.
            sink.Dispose();
            this.geometry.Dispose();

            this.geometry = res;
            sink = resSink;
        }

        protected override void AddRectangle(Math.Rectangle rect)
        {
            // Direct2D has no rectangle segment, so the rectangle is unioned in through a
            // temporary rectangle geometry, which is disposed afterwards.
            RectangleGeometry rectangleGeometry = new RectangleGeometry(factory, Direct2DHelper.ConvertRectangle(rect));
            PathGeometry1 res = new PathGeometry1(factory);
            GeometrySink resSink = res.Open();

            resSink.SetFillMode(FillMode.Winding);

            sink.Close();
            geometry.Combine(rectangleGeometry, DXCombineMode.Union, flatteningTolerance, resSink);

            rectangleGeometry.Dispose();
            sink.Dispose();
            geometry.Dispose();

            geometry = res;
            sink = resSink;
        }

        protected override void AddEllipse(Math.Ellipse ellipse)
        {
            // Same union scheme as AddRectangle, using a temporary ellipse geometry.
            EllipseGeometry ellipseGeometry = new EllipseGeometry(factory, new SharpDX.Direct2D1.Ellipse(new SharpDX.Vector2(ellipse.Center.X, ellipse.Center.Y), ellipse.RadiusX, ellipse.RadiusY));
            PathGeometry1 res = new PathGeometry1(factory);
            GeometrySink resSink = res.Open();

            resSink.SetFillMode(FillMode.Winding);

            sink.Close();
            geometry.Combine(ellipseGeometry, DXCombineMode.Union, flatteningTolerance, resSink);

            ellipseGeometry.Dispose();
            sink.Dispose();
            geometry.Dispose();

            geometry = res;
            sink = resSink;
        }

        protected override void Transform(Matrix2x3 matrix)
        {
            // When isClosed is set, Close has already closed the sink, so the sink is closed here
            // only otherwise.
            if (!isClosed)
                sink.Close();

            // Starts from an all-zero matrix and fills all six elements: the offsets go to the
            // translation row, [0,0] and [1,1] to the diagonal, [1,0] to M12 and [0,1] to M21.
            SharpDX.Matrix3x2 transform = new SharpDX.Matrix3x2();
            transform.TranslationVector = new SharpDX.Vector2(matrix.OffsetX, matrix.OffsetY);
            transform.ScaleVector = new SharpDX.Vector2(matrix[0, 0], matrix[1, 1]);
            transform.M12 = matrix[1, 0];
            transform.M21 = matrix[0, 1];

            // A TransformedGeometry refers to its source. Unioning it with an empty, already
            // closed path geometry writes the transformed outline into a new path geometry of its
            // own.
            TransformedGeometry transformed = new TransformedGeometry(factory, geometry, transform);
            PathGeometry1 temp = new PathGeometry1(factory);
            using (GeometrySink tempSink = temp.Open())
                tempSink.Close();
            PathGeometry1 res = new PathGeometry1(factory);
            GeometrySink resSink = res.Open();

            resSink.SetFillMode(FillMode.Winding);

            transformed.Combine(temp, DXCombineMode.Union, flatteningTolerance, resSink);

            transformed.Dispose();
            temp.Dispose();
            sink.Dispose();
            geometry.Dispose();

            geometry = res;
            sink = resSink;

            // Restores the closed state the geometry had before the transform.
            if (isClosed)
                sink.Close();

            // Keeps AddCurve starting from the transformed pen position.
            lastPoint = matrix.ApplyTo(lastPoint);
        }

        protected override void Close()
        {
            sink.Close();
            // Recorded so that Transform leaves a closed geometry closed.
            isClosed = true;
        }

        protected override void Dispose(bool disposing)
        {
            sink.Dispose();
            geometry.Dispose();
        }
    }
}
