/*
 * Horizontal text alignment; TextFormatData stores one of these three values.
 */
namespace GameUtils.Graphics
{
    public enum HorizontalAlignment
    {
        Leading,
        Center,
        Trailing
    }
}
