/*
 * Severity categories for log messages; None is the default zero value.
 */
namespace GameUtils.Logging
{
    public enum LogMessageKind
    {
        None,
        Information,
        Warning,
        Error
    }
}
