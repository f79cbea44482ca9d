/*
 * How a texture brush treats areas beyond the texture: none, tile or mirror.
 */
namespace GameUtils.Graphics
{
    public enum TextureWrapMode
    {
        None,
        Tile,
        Mirror
    }
}
