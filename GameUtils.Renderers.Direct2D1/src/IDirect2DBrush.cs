/*
 * Exposes the native Direct2D brush behind a renderer brush object.
 */
namespace GameUtils.Renderers.Direct2D1
{
    interface IDirect2DBrush
    {
        SharpDX.Direct2D1.Brush Brush { get; }
    }
}
