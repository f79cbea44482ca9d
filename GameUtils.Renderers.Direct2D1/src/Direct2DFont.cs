/*
 * Wraps a DirectWrite text format, which cannot be changed once it is built, behind a font whose
 * family, size, style and weight can be changed. The four values are kept in fields. A setter
 * stores its new value, disposes the current text format and builds a fresh one from all four
 * fields. The text format returned by GetTextFormat is therefore only valid until the next
 * property change.
 */
using GameUtils.Graphics;
using GameUtils.Graphics.Data;
using SharpDX.DirectWrite;
using FontStyle = GameUtils.Graphics.FontStyle;
using FontWeight = GameUtils.Graphics.FontWeight;
using TextFormat = SharpDX.DirectWrite.TextFormat;

namespace GameUtils.Renderers.Direct2D1
{
    internal class Direct2DFont : FontData
    {
        /// <summary>
        /// Current DirectWrite format; it is replaced, never modified, and is disposed with this
        /// font.
        /// </summary>
        private TextFormat font;
        /// <summary>
        /// Kept after construction because every setter needs it to rebuild the format.
        /// </summary>
        private readonly SharpDX.DirectWrite.Factory factory;
        private string familyName;
        private float size;
        private FontStyle style;
        private FontWeight weight;

        /// <summary>
        /// Returns the live instance. Any setter disposes it, so callers must fetch it again after
        /// changing a property.
        /// </summary>
        internal TextFormat GetTextFormat()
        {
            return font;
        }

        protected override string FamilyName
        {
            get
            {
                return familyName;
            }
            // The field is assigned before the rebuild so that CreateTextFormat sees the new value
            // together with the three unchanged ones.
            set
            {
                familyName = value;
                font.Dispose();
                font = CreateTextFormat(this.factory, familyName, size, style, weight);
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
                font = CreateTextFormat(this.factory, familyName, size, style, weight);
            }
        }

        protected override FontStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
                font.Dispose();
                font = CreateTextFormat(this.factory, familyName, size, style, weight);
            }
        }

        protected override FontWeight Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
                font.Dispose();
                font = CreateTextFormat(this.factory, familyName, size, style, weight);
            }
        }

        private static TextFormat CreateTextFormat(SharpDX.DirectWrite.Factory factory, string familyName, float size, FontStyle style, FontWeight weight)
        {
            // DirectWrite expects weight before style, then the size; both enums are mapped
            // through Direct2DHelper, and unknown values fall back to Normal.
            return new TextFormat(factory, familyName, Direct2DHelper.ConvertFontWeight(weight), Direct2DHelper.ConvertFontStyle(style), size);
        }

        public Direct2DFont(SharpDX.DirectWrite.Factory factory, string familyName, float size, FontStyle style, FontWeight weight)
        {
            this.factory = factory;
            this.familyName = familyName;
            this.size = size;
            this.style = style;
            this.weight = weight;
            this.font = CreateTextFormat(factory, familyName, size, style, weight);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the format whatever the value of disposing.
            font.Dispose();
        }
    }
}
