namespace GameUtils
{
    using System;
    using System.Collections.Generic;
    using GameUtils;
    using GameUtils.Collections;
    using GameUtils.Graphics;

    /// <summary>
    /// Represents a context whose states update its <see cref="UpdateContainer"/>s in parallel and
    /// whose renderer draws its <see cref="RenderContainer"/>s, lowest depth first.
    /// </summary>
    /// <typeparam name="TState">The type of the state of this layer.</typeparam>
    public class LayerRenderer<TState> : RegistrationContext<TState>, IStateRenderer<TState>
        where TState : LayerState<TState>, new()
    {
        private readonly BufferedLinkedList<UpdateContainer> updateContainers;
        private readonly BufferedLinkedList<RenderContainer> renderContainers;
        private int bufferCount;
        private float depthPosition;

        public LayerRenderer()
        {
            this.updateContainers = new BufferedLinkedList<UpdateContainer>();
            this.renderContainers = new BufferedLinkedList<RenderContainer>();

            // Update containers keep one copy of their data per buffer and are told which one the
            // engine now shows.
            this.CurrentStateChanged += (sender, e) =>
            {
                foreach (var container in this.updateContainers)
                {
                    container.SetCurrentBufferIndex(this.CurrentState.BufferIndex);
                }
            };
        }

        public event EventHandler DepthPositionChanged;

        public BufferedLinkedList<UpdateContainer> UpdateContainers
        {
            get { return this.updateContainers; }
        }

        public BufferedLinkedList<RenderContainer> RenderContainers
        {
            get { return this.renderContainers; }
        }

        public float DepthPosition
        {
            get
            {
                return this.depthPosition;
            }

            set
            {
                this.depthPosition = value;

                if (this.DepthPositionChanged != null)
                {
                    this.DepthPositionChanged(this, EventArgs.Empty);
                }
            }
        }

        protected internal override TState CreateBuffer()
        {
            var state = new TState();
            state.SetLayerInfo(this.updateContainers, this.bufferCount++);
            return state;
        }

        protected internal override IStateRenderer<TState> Renderer
        {
            get { return this; }
        }

        public void Render(TState state, Renderer renderer)
        {
            this.renderContainers.ApplyChanges();

            // Sorting uses RenderContainer's comparison, which orders by ascending depth.
            var containers = new List<RenderContainer>(this.renderContainers);
            containers.Sort();

            foreach (var container in containers)
            {
                container.Render(state.BufferIndex, renderer);
            }
        }
    }

    /// <summary>
    /// Represents an standard <see cref="LayerRenderer{LayerState}"/>.
    /// </summary>
    public sealed class LayerRenderer : LayerRenderer<LayerState>
    {
        /// <summary>
        /// Closes LayerRenderer over the standard LayerState so callers need no custom state type.
        /// </summary>
        public LayerRenderer()
        {
            
        }
    }
}
