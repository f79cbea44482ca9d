/*
 * Four end-cap shapes; StrokeStyle uses one each for the start, end and dash caps.
 */
namespace GameUtils.Graphics
{
    public enum CapStyle
    {
        Flat,
        Square,
        Round,
        Triangle
    }
}
