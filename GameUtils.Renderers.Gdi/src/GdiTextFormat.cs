/*
 * Holds the System.Drawing StringFormat behind a text-format resource; it starts as a copy of the
 * generic default and the alignment and wrapping setters change it in place. GetStringFormat hands
 * out that same instance, which the renderer's text drawing uses as is. Later changes therefore
 * affect later draws, and the format stays owned here until Dispose.
 */
using System.Drawing;
using System.Drawing.Text;
using GameUtils.Graphics;
using GameUtils.Graphics.Data;

namespace GameUtils.Renderers.Gdi
{
    internal class GdiTextFormat : TextFormatData
    {
        #region Fields

        private readonly StringFormat format;
        private WordWrapping wordWrapping;

        #endregion

        #region Constructors

        internal GdiTextFormat()
        {
            format = new StringFormat(StringFormat.GenericDefault);
        }

        #endregion

        #region Methods

        public StringFormat GetStringFormat()
        {
            return format;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Both alignments convert by numeric cast, so each pair of enums must keep matching
        /// values.
        /// </summary>
        protected override HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)format.Alignment; }
            set { format.Alignment = (StringAlignment)value; }
        }

        protected override VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)format.LineAlignment; }
            set { format.LineAlignment = (StringAlignment)value; }
        }

        /// <summary>
        /// Wrapping is stored in its own field because it maps onto two flags. NoWrap sets both
        /// NoWrap and NoClip, so text stays on one line and may run past the rectangle; Wrap clears
        /// both flags. Any other value is stored but leaves the flags as they were.
        /// </summary>
        protected override WordWrapping WordWrapping
        {
            get { return wordWrapping; }
            set
            {
                wordWrapping = value;
                switch (wordWrapping)
                {
                    case WordWrapping.NoWrap:
                        format.FormatFlags |= StringFormatFlags.NoClip;
                        format.FormatFlags |= StringFormatFlags.NoWrap;
                        break;
                    case WordWrapping.Wrap:
                        format.FormatFlags &= ~StringFormatFlags.NoClip;
                        format.FormatFlags &= ~StringFormatFlags.NoWrap;
                        break;
                    // Clip sets NoWrap and clears NoClip, so text stays on one line and is cut at
                    // the layout rectangle.
                    case WordWrapping.Clip:
                        format.FormatFlags &= ~StringFormatFlags.NoClip;
                        format.FormatFlags |= StringFormatFlags.NoWrap;
                        break;
                }
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            format.Dispose();
        }

        #endregion
    }
}
