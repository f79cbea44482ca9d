using GameUtils.Graphics.Data;
using GameUtils.Math;
using System;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Represents a brush that paints a linear gradient where the starting and ending colors
    /// blend together along a line.
    /// </summary>
    public class LinearGradientBrush : Brush<LinearGradientBrushData>
    {
        #region Private Fields

        /// <summary>
        /// The array is kept by reference, not copied, so later edits to the caller's array are not
        /// flagged as changes and reach the back end only through a new set or a fresh create.
        /// </summary>
        private GradientStop[] gradientStops;
        private Vector2 startPoint;
        private Vector2 endPoint;

        /// <summary>
        /// One lock guards every value together with its changed flag, so a flag is never cleared
        /// while its value is half written.
        /// </summary>
        private readonly object locker;
        private bool stopsChanged;
        private bool startChanged;
        private bool endChanged;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the gradient stops of the gradient.
        /// </summary>
        /// <exception cref="ArgumentNullException">If the specified value is null.</exception>
        /// <exception cref="ArgumentException">If the specified array contains less than
        /// two elements.</exception>
        public GradientStop[] GradientStops
        {
            get { return gradientStops; }
            set
            {
                // Null and fewer than two stops are rejected before taking the lock, so an invalid
                // value never becomes visible and no flag is raised.
                if (value == null)
                    throw new ArgumentNullException("value");
                if (value.Length < 2)
                    throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "value");

                lock (locker)
                {
                    gradientStops = value;
                    stopsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the starting 2-D coordinates of the linear gradient in the brush's
        /// coordinate space.
        /// </summary>
        public Vector2 StartPoint
        {
            get { return startPoint; }
            set
            {
                // The flag is raised under the same lock ApplyChanges uses, so a set racing with
                // an apply is either pushed now or kept for the next apply.
                lock (locker)
                {
                    startPoint = value;
                    startChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ending 2-D coordinates of the linear gradient in the brush's
        /// coordinate space.
        /// </summary>
        public Vector2 EndPoint
        {
            get { return endPoint; }
            set
            {
                lock (locker)
                {
                    endPoint = value;
                    endChanged = true;
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrush"/> class using the
        /// provided start and end points and the collection of gradient stops.
        /// </summary>
        /// <param name="stops">The gradient stops associated with the new linear gradient brush.</param>
        /// <param name="startPoint">The starting location of the gradient in the brush's local-coordinate space.</param>
        /// <param name="endPoint">The ending location of the gradient in the brush's local-coordinate space.</param>
        /// <exception cref="ArgumentNullException">If the specified stops is null.</exception>
        /// <exception cref="ArgumentException">If the specified array contains less than two stops.</exception>
        public LinearGradientBrush(GradientStop[] stops, Vector2 startPoint, Vector2 endPoint)
        {
            if (stops == null)
                throw new ArgumentNullException("stops");
            if (stops.Length < 2)
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");

            gradientStops = stops;
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            locker = new object();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Applies all changed values to the backend data object.
        /// </summary>
        protected override void ApplyChanges()
        {
            // Only flagged values are pushed to Data; each flag is cleared right after its value
            // is written, so an unchanged brush costs no back-end calls.
            lock (locker) {
                if (stopsChanged) {
                    Data.GradientStops = gradientStops;
                    stopsChanged = false;
                }
                if (startChanged) {
                    Data.StartPoint = startPoint;
                    startChanged = false;
                }
                if (endChanged) {
                    Data.EndPoint = endPoint;
                    endChanged = false;
                }
            }

            // Called after the lock is released so that base work never runs while this brush's
            // lock is held.
            base.ApplyChanges();
        }

        /// <summary>
        /// Erstellt die <see cref="LinearGradientBrushData"/>, die für das Zeichnen benötigt wird.
        /// </summary>
        /// <param name="factory">Die <see cref="Graphics.Data.Factory"/>, die benutzt wird um die
        /// <see cref="LinearGradientBrushData"/> zu erstellen.</param>
        /// <returns>Die erstellte <see cref="LinearGradientBrushData"/>.</returns>
        protected override LinearGradientBrushData CreateData(Graphics.Data.Factory factory)
        {
            // The new data is built from the current values, so any pending flags are already
            // covered and are cleared to avoid pushing them again on the next apply.
            lock (locker) {
                stopsChanged = false;
                startChanged = false;
                endChanged = false;

                return factory.CreateLinearGradientBrush(gradientStops, startPoint, endPoint);
            }
        }

        #endregion Protected Methods
    }
}
