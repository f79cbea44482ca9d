/*
 * Stores the linear part in four readonly fields and the offset in two properties with private
 * setters, so a value never changes once built. The indexer reads it as a 2 by 3 grid, ApplyTo
 * maps a point, and the factory methods and the product build new matrices.
 */
namespace GameUtils.Math
{
    /// <summary>
    /// An affine transform that maps a point p to M·p + offset. this[0, 1] is the factor of y in x'
    /// and this[1, 0] the factor of x in y'; column 2 holds the offset. A * B applies B first.
    /// </summary>
    public struct Matrix2x3
    {
        private readonly float m00;
        private readonly float m01;
        private readonly float m10;
        private readonly float m11;

        public static readonly Matrix2x3 Identity = new Matrix2x3(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f);

        public float OffsetX { get; private set; }
        public float OffsetY { get; private set; }

        public Matrix2x3(float m00, float m01, float m10, float m11, float offsetX, float offsetY)
            : this()
        {
            this.m00 = m00;
            this.m01 = m01;
            this.m10 = m10;
            this.m11 = m11;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public float this[int row, int column]
        {
            get
            {
                // Flattens row and column; [1, 2] gives 5, which is OffsetY, and flattened values
                // outside 0 to 5 throw.
                switch (row * 3 + column)
                {
                    case 0: return m00;
                    case 1: return m01;
                    case 2: return OffsetX;
                    case 3: return m10;
                    case 4: return m11;
                    case 5: return OffsetY;
                    default: throw new System.IndexOutOfRangeException();
                }
            }
        }

        public bool IsIdentity
        {
            // Exact comparison, so Rotation(2π) is not identity, since its sine is not exactly
            // zero.
            get { return m00 == 1.0f && m01 == 0.0f && m10 == 0.0f && m11 == 1.0f && OffsetX == 0.0f && OffsetY == 0.0f; }
        }

        public static Matrix2x3 Translation(float x, float y)
        {
            return new Matrix2x3(1.0f, 0.0f, 0.0f, 1.0f, x, y);
        }

        public static Matrix2x3 Scaling(float factor)
        {
            return new Matrix2x3(factor, 0.0f, 0.0f, factor, 0.0f, 0.0f);
        }

        /// <summary>
        /// Turns by the angle in radians, from the x-axis towards the y-axis.
        /// </summary>
        public static Matrix2x3 Rotation(float angle)
        {
            float cos = MathHelper.Cos(angle);
            float sin = MathHelper.Sin(angle);
            // Rotation(π/2) maps (1, 0) to (0, 1) up to rounding: x' = cos·1 - sin·0, y' = sin·1 +
            // cos·0.
            return new Matrix2x3(cos, -sin, sin, cos, 0.0f, 0.0f);
        }

        public Vector2 ApplyTo(Vector2 point)
        {
            return new Vector2(m00 * point.X + m01 * point.Y + OffsetX, m10 * point.X + m11 * point.Y + OffsetY);
        }

        public static Matrix2x3 operator *(Matrix2x3 left, Matrix2x3 right)
        {
            // Applies right, then left: the offset is right's offset mapped by left.
            // Translation(1, 0) * Scaling(2) sends (1, 1) to (3, 2).
            Vector2 offset = left.ApplyTo(new Vector2(right.OffsetX, right.OffsetY));
            return new Matrix2x3(
                left.m00 * right.m00 + left.m01 * right.m10, left.m00 * right.m01 + left.m01 * right.m11,
                left.m10 * right.m00 + left.m11 * right.m10, left.m10 * right.m01 + left.m11 * right.m11,
                offset.X, offset.Y);
        }
    }
}
