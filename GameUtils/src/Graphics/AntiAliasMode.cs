/*
 * Two edge-rendering choices: aliased or anti-aliased drawing.
 */
namespace GameUtils.Graphics
{
    public enum AntiAliasMode
    {
        Aliased,
        AntiAlias
    }
}
