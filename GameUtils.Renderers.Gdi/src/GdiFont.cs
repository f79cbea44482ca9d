/*
 * Wraps a System.Drawing font whose settings are kept in separate fields, so that every property
 * setter can dispose the current font and build a new one from the updated fields. Italic and
 * weight share one combined flags value, converted through GdiHelper.GetFontStyle. Sizes are
 * always interpreted in pixels.
 */
using GameUtils.Graphics.Data;
using GameUtils.Graphics;
using G = System.Drawing;

namespace GameUtils.Renderers.Gdi
{
    class GdiFont : FontData
    {
        #region Private-Felder
        /// <summary>
        /// Replaced on every setter call, so a reference obtained from GetFont before a change
        /// points at a disposed font afterwards.
        /// </summary>
        private G.Font font;
        private string familyName;
        private float size;
        /// <summary>
        /// Holds both the italic and the bold flag, and Style and Weight are each read back from
        /// it.
        /// </summary>
        private G.FontStyle style;
        #endregion

        #region Property-Behandler
        public G.Font GetFont()
        {
            return font;
        }

        protected override string FamilyName
        {
            get
            {
                return familyName;
            }
            set
            {
                familyName = value;
                font.Dispose();
                font = new G.Font(familyName, size, style, G.GraphicsUnit.Pixel);
            }
        }

        protected override float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                font.Dispose();
                font = new G.Font(familyName, size, style, G.GraphicsUnit.Pixel);
            }
        }

        protected override FontStyle Style
        {
            get
            {
                if ((style & G.FontStyle.Italic) == G.FontStyle.Italic)
                {
                    return FontStyle.Italic;
                }
                else
                {
                    return FontStyle.Normal;
                }
            }
            // The new style is merged with the weight as read back from the flags, so setting
            // Italic on a bold font yields Italic | Bold.
            set
            {
                style = GdiHelper.GetFontStyle(value, Weight);
                font.Dispose();
                font = new G.Font(familyName, size, style, G.GraphicsUnit.Pixel);
            }
        }

        protected override FontWeight Weight
        {
            get
            {
                // ExtraBold and Black are stored as the Bold flag too, so they read back here as
                // Bold.
                if ((style & G.FontStyle.Bold) == G.FontStyle.Bold)
                {
                    return FontWeight.Bold;
                }
                else
                {
                    return FontWeight.Normal;
                }
            }
            set
            {
                // Likewise merges with the current Style as read back, so setting Bold on an
                // italic font keeps Italic.
                style = GdiHelper.GetFontStyle(Style, value);
                font.Dispose();
                font = new G.Font(familyName, size, style, G.GraphicsUnit.Pixel);
            }
        }
        #endregion

        #region Konstruktoren
        internal GdiFont(string familyName, float size, FontStyle style, FontWeight weight)
        {
            this.familyName = familyName;
            this.size = size;
            this.style = GdiHelper.GetFontStyle(style, weight);
            font = new G.Font(familyName, size, this.style, G.GraphicsUnit.Pixel);
        }
        #endregion

        #region Methoden
        /// <summary>
        /// Releases the wrapped font whether or not it is called with disposing set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            font.Dispose();
        }
        #endregion
    }
}
