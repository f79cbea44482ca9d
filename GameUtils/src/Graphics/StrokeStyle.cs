/*
 * Value type describing how lines are stroked, with caps, dash settings, a miter limit and a join.
 */
namespace GameUtils.Graphics
{
    public struct StrokeStyle
    {
        public CapStyle StartCap { get; set; }
        public CapStyle EndCap { get; set; }
        public CapStyle DashCap { get; set; }
        public float DashOffset { get; set; }
        public DashStyle DashStyle { get; set; }
        public float[] DashPattern { get; set; }
        public float MiterLimit { get; set; }
        public LineJoin LineJoin { get; set; }

        /// <summary>
        /// Chaining to this() zeroes every other property first, so caps and the join take their
        /// first enum members and DashPattern stays null; default(StrokeStyle) likewise has
        /// DashStyle Custom.
        /// </summary>
        public StrokeStyle(DashStyle dashStyle)
            : this()
        {
            DashStyle = dashStyle;
        }

        public StrokeStyle(float[] dashPattern)
            : this()
        {
            // An explicit pattern implies Custom.
            DashStyle = DashStyle.Custom;
            DashPattern = dashPattern;
        }
    }
}
