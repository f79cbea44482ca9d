/*
 * Font slant options: normal, italic or oblique.
 */
namespace GameUtils.Graphics
{
    public enum FontStyle
    {
        Normal,
        Italic,
        Oblique
    }
}
