/*
 * Dash presets for strokes; Custom is what StrokeStyle sets when given an explicit pattern array.
 */
namespace GameUtils.Graphics
{
    public enum DashStyle
    {
        Custom,
        Dash,
        DashDot,
        DashDotDot,
        Dot,
        Solid
    }
}
