namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// Exit codes of the uninstall flow; Program adds 1 for an error and -2 for a second instance.
    /// </summary>
    public enum UninstallerExitCode
    {
        Success = 0,
        InvalidUninstallCode = 2
    }
}
