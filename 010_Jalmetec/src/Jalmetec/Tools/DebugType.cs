/*
 * Severity levels whose numbers rank Debug lowest and ERROR highest, regardless of declaration
 * order.
 */
namespace Jalmetec.Tools
{
    public enum DebugType
    {
        Info = 2,
        Debug = 1,
        Warning = 3,
        ERROR = 4
    }
}
