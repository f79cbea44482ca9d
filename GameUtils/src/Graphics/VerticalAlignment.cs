/*
 * Vertical text alignment stored by TextFormatData: top, center or bottom.
 */
namespace GameUtils.Graphics
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
