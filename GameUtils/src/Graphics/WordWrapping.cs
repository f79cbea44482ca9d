/*
 * Line-breaking options for text formats: wrap, no wrap, or clip.
 */
namespace GameUtils.Graphics
{
    public enum WordWrapping
    {
        Wrap,
        NoWrap,
        Clip
    }
}
