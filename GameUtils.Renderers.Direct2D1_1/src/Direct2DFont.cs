/*
 * Exposes a font as a DirectWrite text format built from four values: family name, size, style and
 * weight. A DirectWrite text format cannot change these after creation. Each setter therefore
 * stores the new value, disposes the current format and builds a replacement from all four stored
 * fields. GetTextFormat returns whichever format is current, so a reference kept across a setter
 * points to a disposed object.
 */
using SharpDX.DirectWrite;

namespace GameUtils.Renderers.Direct2D1_1
{
    using Graphics.Data;
    using Graphics;
    using Factory = SharpDX.DirectWrite.Factory;
    using TextFormat = SharpDX.DirectWrite.TextFormat;

    internal class Direct2DFont : FontData
    {
        /// <summary>
        /// The only native resource held here. Each setter replaces it and Dispose releases it.
        /// </summary>
        private TextFormat font;
        private readonly Factory factory;
        private string familyName;
        private float size;
        private FontStyle style;
        private FontWeight weight;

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
            set
            {
                familyName = value;
                font.Dispose();
                font = CreateTextFormat(factory, familyName, size, style, weight);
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
                font = CreateTextFormat(factory, familyName, size, style, weight);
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
                font = CreateTextFormat(factory, familyName, size, style, weight);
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
                font = CreateTextFormat(factory, familyName, size, style, weight);
            }
        }

        /// <summary>
        /// TextFormat's constructor takes weight before style. Style and weight values the helper
        /// does not list become Normal.
        /// </summary>
        private static TextFormat CreateTextFormat(Factory factory, string familyName, float size, FontStyle style, FontWeight weight)
        {
            return new TextFormat(factory, familyName, Direct2DHelper.ConvertFontWeight(weight), Direct2DHelper.ConvertFontStyle(style), size);
        }

        public Direct2DFont(Factory factory, string familyName, float size, FontStyle style, FontWeight weight)
        {
            this.factory = factory;
            this.familyName = familyName;
            this.size = size;
            this.style = style;
            this.weight = weight;

            font = CreateTextFormat(factory, familyName, size, style, weight);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the text format whatever the disposing flag says.
            font.Dispose();
        }
    }
}
