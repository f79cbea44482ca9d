/*
 * Casts float arguments to double for System.Math and the results back to float.
 */
namespace GameUtils.Math
{
    /// <summary>
    /// Single-precision versions of the System.Math functions the library uses.
    /// </summary>
    public static class MathHelper
    {
        public const float PI = (float)System.Math.PI;

        public static float Sin(float angle)
        {
            return (float)System.Math.Sin(angle);
        }

        public static float Cos(float angle)
        {
            return (float)System.Math.Cos(angle);
        }

        public static float Clamp(float value, float min, float max)
        {
            // Min caps at max, then Max lifts to min; if min exceeds max the result is always min.
            return System.Math.Max(min, System.Math.Min(max, value));
        }
    }
}
