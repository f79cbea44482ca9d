/*
 * Engine component with an opaque tag and a compatibility check against another component.
 */
namespace GameUtils
{
    public interface IEngineComponent
    {
        object Tag { get; }

        bool IsCompatibleTo(IEngineComponent component);
    }
}
