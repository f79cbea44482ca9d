/*
 * Renders one buffered state object with a Renderer and exposes a depth position, raising
 * DepthPositionChanged when that position changes; TState is contravariant.
 */
using System;

namespace GameUtils.Graphics
{
    public interface IStateRenderer<in TState>
        where TState : IBufferedState<TState>
    {
        event EventHandler DepthPositionChanged;

        float DepthPosition { get; }

        void Render(TState state, Renderer renderer);
    }
}
