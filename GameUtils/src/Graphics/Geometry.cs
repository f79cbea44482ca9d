using System;
using System.Collections.Generic;
using GameUtils.Graphics.Data;
using GameUtils.Math;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Describes an arbitrary geometric shape.
    /// </summary>
    public class Geometry : Resource<GeometryData>
    {
        #region Private Fields

        /// <summary>
        /// Operations are only ever appended, never removed, so the list is a full replay log from
        /// which a new back-end geometry can be rebuilt at any time.
        /// </summary>
        private readonly List<GeometryOperation> operations;
        /// <summary>
        /// Guards the operation list, the changed flag and changeIndex together, so an append
        /// cannot slip between applying operations and recording how far they were applied.
        /// </summary>
        private readonly object locker;
        private bool changed;
        /// <summary>
        /// Count of operations already applied to Data; everything from this index on is still
        /// pending. For example, with 5 applied and 2 appended since, the next apply replays
        /// indices 5 and 6 and sets this to 7.
        /// </summary>
        private int changeIndex;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Adds the specified arc to the geometry.
        /// </summary>
        /// <param name="arc">Der hinzuzufügende Kreisbogen.</param>
        public void AddArc(Arc arc)
        {
            lock (locker) {
                operations.Add(new AddArcOperation(arc));
                changed = true;
            }
        }

        /// <summary>
        /// Adds a line to the geometry.
        /// </summary>
        /// <param name="point">The end point of the linear segment.</param>
        public void AddLine(Vector2 point)
        {
            lock (locker) {
                operations.Add(new AddLineOperation(point));
                changed = true;
            }
        }

        /// <summary>
        /// Adds a line to the geometry defined by the list of points in the specified array.
        /// </summary>
        /// <param name="points">The points of which to create the line.</param>
        public void AddLines(Vector2[] points)
        {
            // Null and empty arrays are rejected before locking, so no operation is recorded that
            // would fail only later, during apply.
            if (points == null)
                throw new ArgumentNullException("points");
            if (points.Length == 0)
                throw new ArgumentException("There has to be at least one point in the list.", "points");

            lock (locker) {
                // The array is kept by reference, so changes the caller makes to it afterwards
                // also appear in any later rebuild of the geometry.
                operations.Add(new AddLinesOperation(points));
                changed = true;
            }
        }

        /// <summary>
        /// Marks the beginning of a figure at the set point.
        /// </summary>
        /// <param name="point">The start point of the figure.</param>
        /// <param name="begin">Specifies whether the figure is hollow or filled.</param>
        public void BeginFigure(Vector2 point, FigureBegin begin)
        {
            lock (locker) {
                operations.Add(new BeginFigureOperation(point, begin));
                changed = true;
            }
        }

        /// <summary>
        /// Marks the end of the figure currently being added.
        /// </summary>
        /// <param name="end"><see cref="FigureEnd.Open"/> if the figure is left open; <see cref="FigureEnd.Closed"/>
        /// if the figure is closed by adding a segment that joins the last point of the figure
        /// to its starting point.</param>
        public void EndFigure(FigureEnd end)
        {
            lock (locker) {
                operations.Add(new EndFigureOperation(end));
                changed = true;
            }
        }

        /// <summary>
        /// Adds the specified Bezier segment to the geometry.
        /// </summary>
        /// <param name="bezier">The Bezier segment to produce.</param>
        public void AddBezier(Bezier bezier)
        {
            lock (locker) {
                operations.Add(new AddBezierOperation(bezier));
                changed = true;
            }
        }

        /// <summary>
        /// Adds the Bezier segments to the geometry.
        /// </summary>
        /// <param name="beziers">The Bezier segments to add.</param>
        /// <exception cref="ArgumentNullException">If the specified array is null.</exception>
        /// <exception cref="ArgumentException">If the specified array contains no elements.</exception>
        public void AddBeziers(Bezier[] beziers)
        {
            if (beziers == null)
                throw new ArgumentNullException("beziers");
            if (beziers.Length == 0)
                throw new ArgumentException("There has to be at least one element in the list.", "beziers");

            lock (locker) {
                operations.Add(new AddBeziersOperation(beziers));
                changed = true;
            }
        }

        /// <summary>
        /// Closes the geometry, indicating that this figure is complete.
        /// </summary>
        public void Close()
        {
            lock (locker) {
                operations.Add(new CloseOperation());
                changed = true;
            }
        }

        /// <summary>
        /// Adds a Cardinal spline to the geometry.
        /// </summary>
        /// <param name="points">The list of points used to form the curve.</param>
        /// <param name="tension">A positive value indicating the tension of the curve. Or 0 if the curve is a
        /// Catmull-Rom spline.</param>
        public void AddCurve(Vector2[] points, float tension = 0.5f)
        {
            // Same checks as AddLines; a single point passes, since only empty input is rejected.
            if (points == null)
                throw new ArgumentNullException("points");
            if (points.Length == 0)
                throw new ArgumentException("There has to be at least one point in the list.", "points");

            lock (locker) {
                // The points array and tension are recorded as given; the tension value is not
                // checked here.
                operations.Add(new AddCurveOperation(points, tension));
                changed = true;
            }
        }

        /// <summary>
        /// Combines the current geometry with the specified geometry and stores the result
        /// in the current geometry.
        /// </summary>
        /// <param name="geometry">The <see cref="Geometry"/> object used to combine the
        /// current geometry.</param>
        /// <param name="combineMode">The <see cref="GeometryCombineMode"/> object that specifies
        /// the combination mode.</param>
        /// <exception cref="ArgumentNullException">If the <paramref name="geometry"/> parameter is null.</exception>
        public void CombineWith(Geometry geometry, GeometryCombineMode combineMode)
        {
            // Only null is checked; the other geometry is stored by reference, so at apply time it
            // is read in whatever state it has then.
            if (geometry == null)
                throw new ArgumentNullException("geometry");

            lock (locker) {
                operations.Add(new CombineOperation(geometry, combineMode));
                changed = true;
            }
        }

        /// <summary>
        /// Adds a rectangle to the geometry.
        /// </summary>
        /// <param name="rect">The rectangle to add.</param>
        public void AddRectangle(Rectangle rect)
        {
            lock (locker) {
                operations.Add(new AddRectangleOperation(rect));
                changed = true;
            }
        }

        /// <summary>
        /// Adds an ellipse to the geometry.
        /// </summary>
        /// <param name="ellipse">The ellipse to add.</param>
        public void AddEllipse(Ellipse ellipse)
        {
            lock (locker) {
                operations.Add(new AddEllipseOperation(ellipse));
                changed = true;
            }
        }

        /// <summary>
        /// Translates, scales, rotates, or skews every point of the geometry using the specified
        /// transformation matrix.
        /// </summary>
        /// <param name="matrix">The geometric transformation to apply.</param>
        public void Transform(Matrix2x3 matrix)
        {
            // An identity matrix changes nothing, so it is dropped before recording and never
            // marks the geometry as changed.
            if (matrix.IsIdentity)
                return;

            lock (locker) {
                operations.Add(new TransformOperation(matrix));
                changed = true;
            }
        }

        #endregion Public Methods

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Geometry"/> class.
        /// </summary>
        public Geometry()
        {
            operations = new List<GeometryOperation>();
            locker = new object();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Applies all changed values to the backend data object.
        /// </summary>
        protected override void ApplyChanges()
        {
            // Unlike the brushes, this method never calls base.ApplyChanges.
            lock (locker) {
                if (changed) {
                    // Only the tail after changeIndex is replayed, so operations already sent to
                    // Data are not applied twice; order is kept because each call edits the result
                    // of the ones before it.
                    for (int i = changeIndex; i < operations.Count; i++) {
                        operations[i].ApplyTo(Data);
                    }

                    // Advanced only after every pending operation applied; if one throws, the
                    // index and flag stay put and the same tail is replayed on the next apply.
                    changeIndex = operations.Count;
                    changed = false;
                }
            }
        }

        /// <summary>
        /// Erstellt die <see cref="GeometryData"/>, die für das Zeichnen benötigt wird.
        /// </summary>
        /// <param name="factory">Die <see cref="Graphics.Data.Factory"/>, die benutzt wird um die
        ///   <see cref="GeometryData"/> zu erstellen.</param>
        /// <returns>Die erstellte <see cref="GeometryData"/>.</returns>
        protected override GeometryData CreateData(Graphics.Data.Factory factory)
        {
            lock (locker) {
                // The full list is replayed into the new object below, so any pending change is
                // covered by this create.
                changed = false;
                GeometryData geometry = factory.CreateGeometry();

                // Every recorded operation is replayed from index 0 in the order it was added,
                // rebuilding the same shape on a freshly created back end.
                for (int i = 0; i < operations.Count; i++) {
                    operations[i].ApplyTo(geometry);
                }
                // Marks all operations as applied to the new object, so the next ApplyChanges
                // sends only operations added after this point.
                changeIndex = operations.Count;

                return geometry;
            }
        }

        #endregion Protected Methods

        #region Private Classes

        /// <summary>
        /// One recorded edit: it stores its own arguments so it can be replayed on any
        /// GeometryData, both when that object is first created and for later incremental updates.
        /// </summary>
        private abstract class GeometryOperation
        {
            #region Public Methods

            /// <summary>
            /// Applies this operation to the specified geometry.
            /// </summary>
            /// <param name="geometry">The <see cref="GeometryData"/> object that represents the geometry
            /// that should be edited by this operation.</param>
            public abstract void ApplyTo(GeometryData geometry);

            #endregion Public Methods
        }

        private class AddArcOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Arc arc;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddArcOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="arc">Stellt einen Kreisbogen dar.</param>
            public AddArcOperation(Arc arc)
            {
                this.arc = arc;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddArcOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddArcOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddArc(arc);
            }

            #endregion Public Methods
        }

        private class AddLineOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Vector2 point;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddLineOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="point">Der zu setzende Punkt.</param>
            public AddLineOperation(Vector2 point)
            {
                this.point = point;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddLineOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddLineOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddLine(point);
            }

            #endregion Public Methods
        }

        private class AddLinesOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Vector2[] points;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddLinesOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="points">Stellt die Eckpunkte der Linien dar.</param>
            public AddLinesOperation(Vector2[] points)
            {
                this.points = points;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddLinesOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddLinesOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddLines(points);
            }

            #endregion Public Methods
        }

        private class BeginFigureOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Vector2 point;
            private readonly FigureBegin begin;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="BeginFigureOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="point">Der Startpunkt der Figur.</param>
            /// <param name="begin">Spezifiziert ob die Figur gefüllt oder hohl ist.</param>
            public BeginFigureOperation(Vector2 point, FigureBegin begin)
            {
                this.point = point;
                this.begin = begin;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="BeginFigureOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="BeginFigureOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.BeginFigure(point, begin);
            }

            #endregion Public Methods
        }

        private class EndFigureOperation : GeometryOperation
        {
            #region Private Fields

            private readonly FigureEnd end;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="EndFigureOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="end"><see cref="FigureEnd.Open"/>, falls die Figur offen gelassen wird; <see cref="FigureEnd.Closed"/>,
            /// falls die Figur geschlossen wird, indem die letzten Punkte miteinander verbunden werden.</param>
            public EndFigureOperation(FigureEnd end)
            {
                this.end = end;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="EndFigureOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="EndFigureOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.EndFigure(end);
            }

            #endregion Public Methods
        }

        private class AddBezierOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Bezier bezier;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddBezierOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="bezier">Stellt das zu erzeugende Bezier-Segment dar.</param>
            public AddBezierOperation(Bezier bezier)
            {
                this.bezier = bezier;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddBezierOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddBezierOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddBezier(bezier);
            }

            #endregion Public Methods
        }

        private class AddBeziersOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Bezier[] beziers;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddBeziersOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="beziers">Die hinzuzufügenden Bezier-Segmente.</param>
            public AddBeziersOperation(Bezier[] beziers)
            {
                this.beziers = beziers;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddBeziersOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddBeziersOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddBeziers(beziers);
            }

            #endregion Public Methods
        }

        private class CloseOperation : GeometryOperation
        {
            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="CloseOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="CloseOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.Close();
            }

            #endregion Public Methods
        }

        private class AddCurveOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Vector2[] points;
            private readonly float tension;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddCurveOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="points">Die Punkte die als Grundlage für die Kurve dienen.</param>
            /// <param name="tension">Ein positiver Wert der die Krümmungsintensität darstellt. Falls
            /// die Kurve ein Catmull-Rom Spline werden soll, wird 0 übergeben.</param>
            public AddCurveOperation(Vector2[] points, float tension)
            {
                this.points = points;
                this.tension = tension;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddCurveOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddCurveOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddCurve(points, tension);
            }

            #endregion Public Methods
        }

        private class CombineOperation : GeometryOperation
        {
            #region Private Fields

            /// <summary>
            /// The source Geometry is stored rather than a snapshot of it, so the combination is
            /// done against its state at apply time.
            /// </summary>
            private readonly Geometry geometry;
            private readonly GeometryCombineMode combineMode;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="CombineOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="geometry">Die Geometrie die kombiniert werden soll.</param>
            /// <param name="combineMode">Spezifiziert die Art der Kombination.</param>
            public CombineOperation(Geometry geometry, GeometryCombineMode combineMode)
            {
                this.geometry = geometry;
                this.combineMode = combineMode;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="CombineOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="CombineOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                // this.geometry is the stored source; the parameter named geometry is the back-end
                // object being edited.
                geometry.AddGeometry(this.geometry, combineMode);
            }

            #endregion Public Methods
        }

        private class AddRectangleOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Rectangle rect;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddRectangleOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="rect">Das hinzuzufügende Rechteck.</param>
            public AddRectangleOperation(Rectangle rect)
            {
                this.rect = rect;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddRectangleOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddRectangleOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddRectangle(rect);
            }

            #endregion Public Methods
        }

        private class AddEllipseOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Ellipse ellipse;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="AddEllipseOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="ellipse">Die hinzuzufügende Ellipse.</param>
            public AddEllipseOperation(Ellipse ellipse)
            {
                this.ellipse = ellipse;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="AddEllipseOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="AddEllipseOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.AddEllipse(ellipse);
            }

            #endregion Public Methods
        }

        private class TransformOperation : GeometryOperation
        {
            #region Private Fields

            private readonly Matrix2x3 matrix;

            #endregion Private Fields

            #region Public Constructor

            /// <summary>
            /// Initalisiert ein neues <see cref="TransformOperation"/>-Objekt mit den angegebenen
            /// Einstellungen.
            /// </summary>
            /// <param name="matrix">Die durchzuführende Operation.</param>
            public TransformOperation(Matrix2x3 matrix)
            {
                this.matrix = matrix;
            }

            #endregion Public Constructor

            #region Public Methods

            /// <summary>
            /// Wendet diese <see cref="TransformOperation"/> an.
            /// </summary>
            /// <param name="geometry">Das <see cref="GeometryData"/>-Objekt, das diese <see cref="TransformOperation"/>
            /// bearbeiten soll.
            /// </param>
            public override void ApplyTo(GeometryData geometry)
            {
                geometry.Transform(matrix);
            }

            #endregion Public Methods
        }

        #endregion Private Classes
    }
}
