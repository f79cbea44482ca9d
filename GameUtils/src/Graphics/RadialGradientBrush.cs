using GameUtils.Graphics.Data;
using GameUtils.Math;
using System;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Describes a <see cref="Brush{TNativeStruct}"/> that paints an area with a radial gradient.
    /// </summary>
    public class RadialGradientBrush : Brush<RadialGradientBrushData>
    {
        #region Private Fields

        private GradientStop[] gradientStops;
        private Vector2 center;
        private float radiusX;
        private float radiusY;
        /// <summary>
        /// Not set in the constructor, so it starts at the default value until assigned.
        /// </summary>
        private Vector2 originOffset;

        /// <summary>
        /// Guards all five values and their flags together, so an apply never sees a value without
        /// its matching flag.
        /// </summary>
        private readonly object locker;
        private bool stopsChanged;
        private bool centerChanged;
        private bool radiusXChanged;
        private bool radiusYChanged;
        private bool originOffsetChanged;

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
                // Null and fewer than two stops are refused before locking, as in the constructor,
                // so the brush always holds at least two stops.
                if (value == null)
                    throw new ArgumentNullException("value");
                if (value.Length < 2)
                    throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "value");

                lock (locker) {
                    // The array is kept by reference, not copied, so later changes inside the
                    // caller's array are not flagged.
                    gradientStops = value;
                    stopsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the center of the radial gradient.
        /// </summary>
        public Vector2 Center
        {
            get { return center; }
            set
            {
                lock (locker) {
                    center = value;
                    centerChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the x-axis of the radial gradient.
        /// </summary>
        public float RadiusX
        {
            get { return radiusX; }
            set
            {
                // The radius values are not checked here or in the constructor; whatever value is
                // given is passed to the back end.
                lock (locker) {
                    radiusX = value;
                    radiusXChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the y-axis of the radial gradient.
        /// </summary>
        public float RadiusY
        {
            get { return radiusY; }
            set
            {
                lock (locker) {
                    radiusY = value;
                    radiusYChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset of the gradient origin from the center.
        /// </summary>
        public Vector2 OriginOffset
        {
            get { return originOffset; }
            set
            {
                lock (locker) {
                    originOffset = value;
                    originOffsetChanged = true;
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialGradientBrush" /> class using the
        /// specified gradient stops.
        /// </summary>
        /// <param name="stops">The gradient stops that describe the gradient.</param>
        /// <param name="center">The center of the radial gradient.</param>
        /// <param name="radiusX">The x-axis of the radial gradient.</param>
        /// <param name="radiusY">The y-axis of the radial gradient.</param>
        /// <exception cref="ArgumentNullException">If the specified stops is null.</exception>
        /// <exception cref="ArgumentException">If the specified array contains less than two stops.</exception>
        public RadialGradientBrush(GradientStop[] stops, Vector2 center, float radiusX, float radiusY)
        {
            if (stops == null)
                throw new ArgumentNullException("stops");
            if (stops.Length < 2)
                throw new ArgumentException("Es müssen mindestens zwei Verlaufsfarben angegeben sein.", "stops");

            gradientStops = stops;
            this.center = center;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            locker = new object();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Applies all changed values to the backend data object.
        /// </summary>
        protected override void ApplyChanges()
        {
            // Each value is pushed to Data only when its own flag is set, so changing one radius
            // does not resend the stops.
            lock (locker) {
                if (stopsChanged) {
                    Data.GradientStops = gradientStops;
                    stopsChanged = false;
                }
                if (centerChanged) {
                    Data.Center = center;
                    centerChanged = false;
                }
                if (radiusXChanged) {
                    Data.RadiusX = radiusX;
                    radiusXChanged = false;
                }
                if (radiusYChanged) {
                    Data.RadiusY = radiusY;
                    radiusYChanged = false;
                }
                if (originOffsetChanged) {
                    Data.OriginOffset = originOffset;
                    originOffsetChanged = false;
                }
            }

            // Called after releasing the lock, so base work never holds this brush's lock.
            base.ApplyChanges();
        }

        /// <summary>
        /// Erstellt die <see cref="RadialGradientBrushData"/>, die für das Zeichnen benötigt wird.
        /// </summary>
        /// <param name="factory">Die <see cref="Graphics.Data.Factory"/>, die benutzt wird um die
        /// <see cref="RadialGradientBrushData"/> zu erstellen.</param>
        /// <returns>Die erstellte <see cref="RadialGradientBrushData"/>.</returns>
        protected override RadialGradientBrushData CreateData(Graphics.Data.Factory factory)
        {
            RadialGradientBrushData data;

            lock (locker) {
                stopsChanged = false;
                centerChanged = false;
                radiusXChanged = false;
                radiusYChanged = false;
                originOffsetChanged = false;

                // The factory takes no origin offset, so it is set on the new data right
                // afterwards, still inside the lock, which keeps it in step with the flags cleared
                // above.
                data = factory.CreateRadialGradientBrush(gradientStops, center, radiusX, radiusY);
                data.OriginOffset = originOffset;

                return data;
            }
        }

        #endregion Protected Methods
    }
}
