/*
 * Abstract resource data for text layout, whose subclasses hold horizontal alignment, vertical
 * alignment and the word wrapping mode.
 */
namespace GameUtils.Graphics.Data
{
    public abstract class TextFormatData : ResourceData
    {
        protected internal abstract HorizontalAlignment HorizontalAlignment { get; set; }
        protected internal abstract VerticalAlignment VerticalAlignment { get; set; }
        protected internal abstract WordWrapping WordWrapping { get; set; }
    }
}
