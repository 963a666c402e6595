using System;
using System.Collections.Generic;
using Brinefen.Service.Models;
using Microsoft.Win32;
using Serilog;

namespace Brinefen.Service.Services
{
    /// <summary>
    /// Lists the applications that the Uninstall keys of both registry views name.
    /// </summary>
    public class InstalledApplicationsService
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Entries without a display name are skipped; a view that can't be read adds nothing.
        /// </summary>
        public InstalledApplicationInfo[] GetInstalledApplications()
        {
            var applications = new List<InstalledApplicationInfo>();
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                try
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                    using (var uninstall = baseKey.OpenSubKey(UninstallKey))
                    {
                        foreach (var name in uninstall?.GetSubKeyNames() ?? new string[0])
                        {
                            using (var app = uninstall.OpenSubKey(name))
                            {
                                if (app?.GetValue("DisplayName") is string displayName)
                                {
                                    applications.Add(new InstalledApplicationInfo
                                    {
                                        Name = displayName,
                                        Vendor = app.GetValue("Publisher") as string,
                                        InstallationDate = app.GetValue("InstallDate") as string,
                                        Location = app.GetValue("InstallLocation") as string,
                                        Version = app.GetValue("DisplayVersion") as string,
                                    });
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Log.Warning(exception, "Can't read installed applications of {view}", view);
                }
            }

            return applications.ToArray();
        }
    }
}
