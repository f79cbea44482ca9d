/*
 * Whether a path figure is left open or closed.
 */
namespace GameUtils.Graphics
{
    public enum FigureEnd
    {
        Open,
        Closed
    }
}
