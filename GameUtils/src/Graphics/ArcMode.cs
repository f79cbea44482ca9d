/*
 * Two values picking the small or large arc variant for arc segments.
 */
namespace GameUtils.Graphics
{
    public enum ArcMode
    {
        Small,
        Large
    }
}
