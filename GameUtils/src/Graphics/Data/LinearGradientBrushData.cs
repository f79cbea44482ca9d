using GameUtils.Math;

namespace GameUtils.Graphics.Data
{
    /// <summary>
    /// Settings for a gradient that runs along the line from the start point to the end point.
    /// </summary>
    public abstract class LinearGradientBrushData : BrushData
    {
        protected internal abstract GradientStop[] GradientStops { get; set; }
        protected internal abstract Vector2 StartPoint { get; set; }
        protected internal abstract Vector2 EndPoint { get; set; }
    }
}
