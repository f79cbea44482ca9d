/*
 * Corner shapes where stroked segments meet; StrokeStyle carries one as LineJoin.
 */
namespace GameUtils.Graphics
{
    public enum LineJoin
    {
        Miter,
        Bevel,
        Round,
        MiterOrBevel
    }
}
