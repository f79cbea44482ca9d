using GameUtils.Math;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Defines a color stop of a linear / radial gradient brush.
    /// </summary>
    public struct GradientStop
    {
        #region Private Fields

        /// <summary>
        /// Holds the clamped value; the default struct starts at position 0 because a struct has no
        /// field initializers.
        /// </summary>
        private float position;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the color of the stop.
        /// </summary>
        public Color4 Color { get; set; }

        /// <summary>
        /// Gets or sets the position of the stop on the line, clamped to the range 0.0 to 1.0.
        /// </summary>
        public float Position
        {
            get { return position; }
            // Out-of-range input is clamped, not rejected: 1.5 becomes 1 and -0.2 becomes 0, so a
            // stop never lies outside the gradient line.
            set { position = MathHelper.Clamp(value, 0f, 1f); }
        }

        #endregion Public Properties

        #region Public Constuctors

        /// <summary>
        /// Legt die Farbe und Position der Farbkette fest.
        /// </summary>
        /// <param name="color">Die Farbe die in dieser <see cref="GradientStop"/> verwendet wird.</param>
        /// <param name="position">Die Position der Farbe.</param>
        public GradientStop(Color4 color, float position)
            : this()
        {
            // Assigning through the properties sends position through the clamp; calling this()
            // first is what lets a struct constructor use its auto-property.
            Color = color;
            Position = position;
        }

        #endregion Public Constuctors
    }
}
