using System.IO;
using GameUtils.Math;

namespace GameUtils.Graphics.Data
{
    /// <summary>
    /// Defines a factory that is used to create graphics resources.
    /// </summary>
    public abstract class Factory
    {
        #region Protected Internal Methods

        /// <summary>
        /// Creates a new solid color brush for data usage.
        /// </summary>
        /// <param name="color">The color of the brush to create.</param>
        /// <returns>Ein neues <see cref="SolidColorBrushData"/>-Objekt.</returns>
        protected internal abstract SolidColorBrushData CreateSolidColorBrush(Color4 color);

        /// <summary>
        /// Creates a new linear gradient brush.
        /// </summary>
        /// <param name="stops">Die Farben des Farbverlaufs.</param>
        /// <param name="start">The start point of the gradient.</param>
        /// <param name="end">The end point of the gradient.</param>
        /// <returns>Ein neues <see cref="LinearGradientBrushData"/>-Objekt.</returns>
        protected internal abstract LinearGradientBrushData CreateLinearGradientBrush(GradientStop[] stops, Vector2 start, Vector2 end);

        /// <summary>
        /// Erstellt ein neues <see cref="RadialGradientBrushData"/>-Objekt.
        /// </summary>
        /// <param name="stops">Die Farben des Farbverlaufs.</param>
        /// <param name="center">The center of the gradient.</param>
        /// <param name="radiusX">Der X-Radius des Farbverlaufs.</param>
        /// <param name="radiusY">Der Y-Radius des Farbverlaufs.</param>
        /// <returns>Ein neues <see cref="RadialGradientBrushData"/>-Objekt.</returns>
        protected internal abstract RadialGradientBrushData CreateRadialGradientBrush(GradientStop[] stops, Vector2 center, float radiusX, float radiusY);

        /// <summary>
        /// Erstellt ein neues <see cref="TextureBrushData"/>-Objekt.
        /// </summary>
        /// <param name="texture">Die Textur, die benutzt wird um den Pinsel zu laden.</param>
        /// <returns>Ein neues <see cref="TextureBrushData"/>-Objekt.</returns>
        protected internal abstract TextureBrushData CreateTextureBrush(Texture texture);

        /// <summary>
        /// Erstellt ein neues <see cref="GeometryData"/>-Objekt.
        /// </summary>
        /// <returns>Ein neues <see cref="GeometryData"/>-Objekt.</returns>
        protected internal abstract GeometryData CreateGeometry();

        /// <summary>
        /// Creates a new <see cref="FontData"/> object.
        /// </summary>
        /// <param name="familyName">The name of the font family.</param>
        /// <param name="size">Die Größe der Schriftart.</param>
        /// <param name="style">Der Schriftstil, der verwendet wird.</param>
        /// <param name="weight">Das Schriftgewicht, die Dicke der Buchstaben.</param>
        /// <returns>Ein neues <see cref="FontData"/>-Objekt.</returns>
        protected internal abstract FontData CreateFont(string familyName, float size, FontStyle style, FontWeight weight);

        /// <summary>
        /// Creates a new <see cref="TextureData"/> object.
        /// </summary>
        /// <param name="path">Der Pfad der Datei in der die Textur gespeichert ist.</param>
        /// <returns>Ein neues <see cref="TextureData"/>-Objekt.</returns>
        protected internal abstract TextureData CreateTexture(string path);

        /// <summary>
        /// Creates a new <see cref="TextureData"/> object.
        /// </summary>
        /// <param name="stream">Der Stream, von dem die Textur geladen wird.</param>
        /// <returns>Ein neues <see cref="TextureData"/>-Objekt.</returns>
        protected internal abstract TextureData CreateTexture(Stream stream);

        /// <summary>
        /// Creates a new <see cref="TextFormatData"/> object.
        /// </summary>
        /// <returns>Ein neues <see cref="TextFormatData"/>-Objekt.</returns>
        protected internal abstract TextFormatData CreateTextFormat();

        #endregion Protected Internal Methods
    }
}
