namespace GameUtils
{
    using System;
    using GameUtils;
    using GameUtils.Collections;

    /// <summary>
    /// Represents a inheritable <see cref="Layer{LayerState}"/>.
    /// </summary>
    /// <typeparam name="TSelf">The type of the derived class that will behave as state.</typeparam>
    public class LayerState<TSelf> : IBufferedState<TSelf> where TSelf : LayerState<TSelf>
    {
        private BufferedLinkedList<UpdateContainer> updateables;

        internal int BufferIndex { get; private set; }

        /// <summary>
        /// Must be called before Update, which dereferences the list and reads the buffer index.
        /// </summary>
        internal void SetLayerInfo(BufferedLinkedList<UpdateContainer> updateables, int bufferIndex)
        {
            this.updateables = updateables;
            this.BufferIndex = bufferIndex;
        }

        void IBufferedState<TSelf>.Update(TSelf oldState, TimeSpan elapsed)
        {
            // The derived state updates first. Pending list changes are then applied, so the
            // parallel pass iterates a settled list.
            this.OnUpdate(oldState, elapsed);

            this.updateables.ApplyChanges();
            // Items update concurrently, each with this buffer's index, so their Update must
            // tolerate running in parallel.
            System.Threading.Tasks.Parallel.ForEach(this.updateables, (updateable) => updateable.Update(this.BufferIndex, elapsed));
        }

        protected virtual void OnUpdate(TSelf oldState, TimeSpan elapsed)
        {

        }
    }

    /// <summary>
    /// Represents the standard state for the <see cref="LayerRenderer"/> and <see cref="Layer"/> classes.
    /// </summary>
    public sealed class LayerState : LayerState<LayerState>
    {
        
    }
}
