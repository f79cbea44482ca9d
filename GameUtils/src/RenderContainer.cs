/*
 * Base for drawable items that a layer sorts by ascending DepthPosition, using float comparison,
 * and then renders with the buffer index of the state being drawn.
 */
namespace GameUtils
{
    using System;
    using GameUtils.Graphics;

    public abstract class RenderContainer : IComparable<RenderContainer>
    {
        public abstract event EventHandler DepthPositionChanged;

        public abstract float DepthPosition
        {
            get;
        }

        public abstract void Render(int bufferIndex, Renderer renderer);

        int IComparable<RenderContainer>.CompareTo(RenderContainer other)
        {
            return this.DepthPosition.CompareTo(other.DepthPosition);
        }
    }
}
