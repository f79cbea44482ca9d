namespace GameUtils
{
    using GameUtils;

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
