/*
 * Sampling filters, listed from nearest-neighbor up to high-quality cubic.
 */
namespace GameUtils.Graphics
{
    public enum InterpolationMode
    {
        NearestNeighbor,
        Linear,
        HighQualityLinear,
        Cubic,
        HighQualityCubic
    }
}
