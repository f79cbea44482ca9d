/*
 * Abstract contract for a radial gradient brush: a subclass stores the gradient stops, a center,
 * separate X and Y radii and an origin offset, each reachable only from this assembly or derived
 * types.
 */
using GameUtils.Math;

namespace GameUtils.Graphics.Data
{
    public abstract class RadialGradientBrushData : BrushData
    {
        protected internal abstract GradientStop[] GradientStops { get; set; }
        protected internal abstract Vector2 Center { get; set; }
        protected internal abstract float RadiusX { get; set; }
        protected internal abstract float RadiusY { get; set; }
        protected internal abstract Vector2 OriginOffset { get; set; }
    }
}
