/*
 * Holds a rectangle as four independent floats. Location and Size build a new vector on each read,
 * so changing a vector taken from them leaves the rectangle as it was.
 */
namespace GameUtils.Math
{
    /// <summary>
    /// An axis-aligned rectangle given by its top-left corner and its size.
    /// </summary>
    public struct Rectangle
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public Vector2 Location
        {
            get { return new Vector2(X, Y); }
        }

        public Vector2 Size
        {
            get { return new Vector2(Width, Height); }
        }

        public Rectangle(float x, float y, float width, float height)
            : this()
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
