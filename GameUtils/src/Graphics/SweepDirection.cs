/*
 * Direction, clockwise or counterclockwise, in which an arc is swept.
 */
namespace GameUtils.Graphics
{
    public enum SweepDirection
    {
        Counterclockwise,
        Clockwise
    }
}
