using GameUtils.Graphics.Data;
using GameUtils.Math;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Describes a brush that paints an area with a single solid color.
    /// </summary>
    public class SolidColorBrush : Brush<SolidColorBrushData>
    {
        #region Private Fields

        private Color4 color;
        /// <summary>
        /// Guards the color and its changed flag together, so a set and an apply never interleave
        /// halfway.
        /// </summary>
        private readonly object locker;
        private bool colorChanged;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the color of this solid color brush.
        /// </summary>
        public Color4 Color
        {
            get { return color; }
            set
            {
                // Setting the same color again still raises the flag and causes one redundant push
                // on the next apply.
                lock (locker) {
                    color = value;
                    colorChanged = true;
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Creates a new <see cref="SolidColorBrush"/> with the specified color.
        /// </summary>
        /// <param name="color">Die Farbe die verwendet werden soll.</param>
        public SolidColorBrush(Color4 color)
        {
            this.color = color;
            locker = new object();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Wendet alle geänderten Werte auf das zugrundeliegende <see cref="SolidColorBrushData"/>-Objekt an.
        /// </summary>
        protected override void ApplyChanges()
        {
            // The color is pushed to Data only if it changed since the last create or apply, and
            // the flag is cleared in the same locked step.
            lock (locker) {
                if (colorChanged) {
                    Data.Color = color;
                    colorChanged = false;
                }
            }

            // Run outside the lock so base work never holds this brush's lock.
            base.ApplyChanges();
        }

        /// <summary>
        /// Erstellt die <see cref="SolidColorBrushData"/>, die für das Zeichnen benötigt wird.
        /// </summary>
        /// <param name="factory">Die <see cref="Graphics.Data.Factory"/>, die benutzt wird um die
        /// <see cref="SolidColorBrushData"/> zu erstellen.</param>
        /// <returns>Die erstellte <see cref="SolidColorBrushData"/>.</returns>
        protected override SolidColorBrushData CreateData(Graphics.Data.Factory factory)
        {
            // The created data already holds the current color, so the pending flag is cleared
            // rather than left to push the same value again.
            lock (locker) {
                colorChanged = false;

                return factory.CreateSolidColorBrush(color);
            }
        }

        #endregion Protected Methods
    }
}
