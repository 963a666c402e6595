namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// The uninstaller's command line; AdminMode is set by Program from the session it runs in.
    /// </summary>
    public class UninstallOptions
    {
        public bool SilentMode { get; set; }

        public bool MigrationMode { get; set; }

        public string UninstallCode { get; set; }

        public bool AdminMode { get; set; }
    }
}
