namespace GameUtils.Math
{
    /// <summary>
    /// An axis-aligned ellipse given by its center and its two radii.
    /// </summary>
    public struct Ellipse
    {
        public Vector2 Center { get; set; }
        public float RadiusX { get; set; }
        public float RadiusY { get; set; }

        public Ellipse(Vector2 center, float radiusX, float radiusY)
            : this()
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }
    }
}
