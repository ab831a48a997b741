/*
 * Severity of a log entry; ucLog.Write paints Error entries red.
 */
namespace NorneRix.LIB
{
    public enum LogType
    {
        Normal,
        System,
        Error
    }
}
