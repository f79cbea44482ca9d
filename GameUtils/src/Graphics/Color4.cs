namespace GameUtils.Graphics
{
    /// <summary>
    /// A colour of four channels from 0 to 1; the constructor takes alpha first.
    /// </summary>
    public struct Color4
    {
        public static readonly Color4 White = new Color4(1.0f, 1.0f, 1.0f, 1.0f);
        public static readonly Color4 Black = new Color4(1.0f, 0.0f, 0.0f, 0.0f);

        public float A { get; set; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }

        public Color4(float a, float r, float g, float b)
            : this()
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }
    }
}
