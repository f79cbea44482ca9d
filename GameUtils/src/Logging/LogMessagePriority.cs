/*
 * Log priorities: Engine is the default zero value, followed by Low, Medium and High.
 */
namespace GameUtils.Logging
{
    public enum LogMessagePriority
    {
        Engine,
        Low,
        Medium,
        High
    }
}
