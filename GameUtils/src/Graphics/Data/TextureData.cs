/*
 * Abstract texture resource data exposing a read-only width and height.
 */
namespace GameUtils.Graphics.Data
{
    public abstract class TextureData : ResourceData
    {
        protected internal abstract int Width { get; }
        protected internal abstract int Height { get; }
    }
}
