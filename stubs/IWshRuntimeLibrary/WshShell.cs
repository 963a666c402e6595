// Stand-in for the IWshRuntimeLibrary COM interop (Windows Script Host shell, not served here): WshShell and the
// shortcut it creates. There is no Windows shell here to read a binary .lnk, so Save writes the shortcut's fields
// as plain "Name=value" lines to the shortcut's path (nothing Windows-specific); as on Windows, Save fails when the
// folder does not exist (an empty machine has no Desktop folder until one is made).
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }

        string IconLocation { get; set; }

        string Description { get; set; }

        int WindowStyle { get; set; }

        void Save();
    }

    public class WshShell
    {
        /// <summary>A new shortcut for the path; nothing is written until Save.</summary>
        public object CreateShortcut(string pathLink) => new WshShortcut(Path.GetFullPath(pathLink));

        private sealed class WshShortcut : IWshShortcut
        {
            private readonly string fullName;

            public WshShortcut(string fullName)
            {
                this.fullName = fullName;
            }

            public string TargetPath { get; set; } = "";

            public string Arguments { get; set; } = "";

            public string WorkingDirectory { get; set; } = "";

            public string IconLocation { get; set; } = "";

            public string Description { get; set; } = "";

            public int WindowStyle { get; set; } = 1;

            public void Save() => File.WriteAllLines(fullName, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "IconLocation=" + IconLocation,
                "Description=" + Description,
                "WindowStyle=" + WindowStyle
            });
        }
    }
}
