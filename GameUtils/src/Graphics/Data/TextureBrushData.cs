/*
 * Abstract brush data that paints with a Texture and a TextureWrapMode.
 */
namespace GameUtils.Graphics.Data
{
    public abstract class TextureBrushData : BrushData
    {
        protected internal abstract Texture Texture { get; set; }
        protected internal abstract TextureWrapMode WrapMode { get; set; }
    }
}
