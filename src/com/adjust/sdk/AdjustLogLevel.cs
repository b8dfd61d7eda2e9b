/*
 * SDK log levels, numbered upward from Verbose = 1 to Assert = 6.
 */
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert
    }
}
