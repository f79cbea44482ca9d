/*
 * Font weights listed from thinnest to heaviest, so the underlying enum values rise with weight.
 */
namespace GameUtils.Graphics
{
    public enum FontWeight
    {
        Thin,
        ExtraLight,
        Light,
        Normal,
        Medium,
        SemiBold,
        Bold,
        ExtraBold,
        Black
    }
}
