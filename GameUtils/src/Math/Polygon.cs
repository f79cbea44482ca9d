namespace GameUtils.Math
{
    /// <summary>
    /// A closed shape through its corner points; the last point joins the first.
    /// </summary>
    public struct Polygon
    {
        public Vector2[] Points { get; set; }

        /// <summary>
        /// A polygon needs at least three points to enclose an area.
        /// </summary>
        public bool IsValid
        {
            get { return Points != null && Points.Length >= 3; }
        }

        public Polygon(params Vector2[] points)
            : this()
        {
            Points = points;
        }
    }
}
