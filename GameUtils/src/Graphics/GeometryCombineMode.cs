/*
 * Set operations used to combine two geometries into one.
 */
namespace GameUtils.Graphics
{
    public enum GeometryCombineMode
    {
        Union,
        Intersect,
        Xor,
        Exclude
    }
}
