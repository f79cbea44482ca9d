/*
 * Abstract brush data holding a single Color4, which a subclass stores.
 */
namespace GameUtils.Graphics.Data
{
    public abstract class SolidColorBrushData : BrushData
    {
        protected internal abstract Color4 Color { get; set; }
    }
}
