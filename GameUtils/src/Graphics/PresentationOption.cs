/*
 * Two presentation options: Immediately and Limited.
 */
namespace GameUtils.Graphics
{
    public enum PresentationOption
    {
        Immediately,
        Limited
    }
}
