/*
 * Whether a path figure starts filled or hollow.
 */
namespace GameUtils.Graphics
{
    public enum FigureBegin
    {
        Filled,
        Hollow
    }
}
