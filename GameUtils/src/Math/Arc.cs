using GameUtils.Graphics;

namespace GameUtils.Math
{
    /// <summary>
    /// An elliptical arc segment from the current point of a figure to its end point. Like
    /// <see cref="Bezier"/>, it stores no start point.
    /// </summary>
    public struct Arc
    {
        public Vector2 EndPoint { get; set; }
        public float RadiusX { get; set; }
        public float RadiusY { get; set; }
        /// <summary>
        /// The rotation of the ellipse's x-axis, in degrees.
        /// </summary>
        public float RotationAngle { get; set; }
        public SweepDirection SweepDirection { get; set; }
        public ArcMode ArcMode { get; set; }
    }
}
