namespace GameUtils.Math
{
    /// <summary>
    /// A point or direction in two dimensions.
    /// </summary>
    public struct Vector2
    {
        public static readonly Vector2 Zero = new Vector2(0.0f, 0.0f);

        public float X { get; set; }
        public float Y { get; set; }

        public Vector2(float x, float y)
            : this()
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Returns the vector of the same length turned by 90°, from the x-axis towards the y-axis.
        /// </summary>
        public Vector2 CrossProduct()
        {
            return new Vector2(-Y, X);
        }

        /// <summary>
        /// Returns the vector of length 1 with the same direction.
        /// </summary>
        public Vector2 Normalize()
        {
            return this / (float)System.Math.Sqrt(X * X + Y * Y);
        }

        public static Vector2 operator +(Vector2 left, Vector2 right)
        {
            return new Vector2(left.X + right.X, left.Y + right.Y);
        }

        public static Vector2 operator -(Vector2 left, Vector2 right)
        {
            return new Vector2(left.X - right.X, left.Y - right.Y);
        }

        public static Vector2 operator *(Vector2 vector, float factor)
        {
            return new Vector2(vector.X * factor, vector.Y * factor);
        }

        public static Vector2 operator *(float factor, Vector2 vector)
        {
            return vector * factor;
        }

        public static Vector2 operator /(Vector2 vector, float divisor)
        {
            return new Vector2(vector.X / divisor, vector.Y / divisor);
        }
    }
}
