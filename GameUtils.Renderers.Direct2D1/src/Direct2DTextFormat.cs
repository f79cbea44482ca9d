/*
 * Stores horizontal alignment, vertical alignment and word wrapping as plain auto-properties,
 * without creating any Direct2D or DirectWrite object.
 */
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

namespace GameUtils.Renderers.Direct2D1
{
    class Direct2DTextFormat : TextFormatData
    {
        protected override GameUtils.Graphics.HorizontalAlignment HorizontalAlignment { get; set; }
        protected override GameUtils.Graphics.VerticalAlignment VerticalAlignment { get; set; }
        protected override GameUtils.Graphics.WordWrapping WordWrapping { get; set; }
    }
}
