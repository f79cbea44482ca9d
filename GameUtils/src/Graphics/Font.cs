using System;
using GameUtils.Graphics.Data;

namespace GameUtils.Graphics
{
    /// <summary>
    /// Represents the style, weight, size, stretch, and family name of a font face.
    /// </summary>
    public class Font : Resource<FontData>
    {
        #region Private Fields

        private string familyName;
        private float size;
        private FontStyle style;
        private FontWeight weight;

        /// <summary>
        /// Guards the four font values and their flags so an apply sees each value together with
        /// its flag.
        /// </summary>
        private readonly object locker;
        private bool familyNameChanged;
        private bool sizeChanged;
        private bool styleChanged;
        private bool weightChanged;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the font family.
        /// </summary>
        public string FamilyName
        {
            get { return familyName; }
            set
            {
                // Null names are refused by the setter; the constructor does not check familyName,
                // so a null can still enter that way.
                if (value == null)
                    throw new ArgumentNullException("value");

                lock (locker) {
                    familyName = value;
                    familyNameChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the font in device-independent pixels.
        /// </summary>
        public float Size
        {
            get { return size; }
            set
            {
                // Negative sizes throw, but zero is accepted; the constructor does not check size,
                // so a negative value can still enter that way.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");

                lock (locker) {
                    size = value;
                    sizeChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the style in which the font is drawn.
        /// </summary>
        public FontStyle Style
        {
            get { return style; }
            set
            {
                lock (locker) {
                    style = value;
                    styleChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight of the font family.
        /// </summary>
        public FontWeight Weight
        {
            get { return weight; }
            set
            {
                lock (locker) {
                    weight = value;
                    weightChanged = true;
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Font"/> class.
        /// </summary>
        /// <param name="familyName">The name of the font family.</param>
        /// <param name="size">The size of the font in device-independent pixels.</param>
        /// <param name="style">The style in which the font will be drawn.</param>
        /// <param name="weight">The weight of the font family.</param>
        public Font(string familyName, float size, FontStyle style = FontStyle.Normal, FontWeight weight = FontWeight.Normal)
        {
            this.familyName = familyName;
            this.size = size;
            this.style = style;
            this.weight = weight;

            locker = new object();
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Applies all changed values to the backend data object.
        /// </summary>
        protected override void ApplyChanges()
        {
            // Only values whose flags are set are written to Data, each flag cleared right after
            // its write. Unlike the brushes, this method never calls base.ApplyChanges.
            lock (locker) {
                if (familyNameChanged) {
                    Data.FamilyName = familyName;
                    familyNameChanged = false;
                }
                if (sizeChanged) {
                    Data.Size = size;
                    sizeChanged = false;
                }
                if (styleChanged) {
                    Data.Style = style;
                    styleChanged = false;
                }
                if (weightChanged) {
                    Data.Weight = weight;
                    weightChanged = false;
                }
            }
        }

        /// <summary>
        /// Erstellt die <see cref="FontData"/>, die für das Zeichnen benötigt wird.
        /// </summary>
        /// <param name="factory">Die <see cref="Data.Factory"/>, die benutzt wird um die
        ///   <see cref="FontData"/> zu erstellen.</param>
        /// <returns>Die erstellte <see cref="FontData"/>.</returns>
        protected override Data.FontData CreateData(Data.Factory factory)
        {
            // The new font is built from the current values, so all pending flags are cleared to
            // keep the next apply from resending them.
            lock (locker) {
                familyNameChanged = false;
                sizeChanged = false;
                styleChanged = false;
                weightChanged = false;

                return factory.CreateFont(familyName, size, style, weight);
            }
        }

        #endregion Protected Methods
    }
}
