namespace PeltaVio;

public enum DebugType
{
    Info = 2,
    Debug = 1,
    Warning = 3,
    ERROR = 4,
    INFO = 2,
    WARNING = 3,
    SUCCESS = 2,
    error = 4,
    verbose = 0,
}
