/*
 * Reads assets embedded in the program's assembly and checks the host: an icon stream, the runtime
 * version, and whether every embedded .cer certificate is in the machine's trusted root store.
 * Certificate bytes come from GetResourceContent, with names chosen by GetResourceCertificates.
 * InstallRootCertificate writes to the same store that MissingRootCertificate reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Serilog;

namespace LanlaLia.Utils
{
    internal static class InstallerResourceUtils
    {
        private static readonly Assembly _assembly = typeof(Program).Assembly;

        public static Stream GetFallbackIconFromResources()
        {
            string text = "LanlaLia.Resources.brinefen-logo.ico";
            var executingAssembly = _assembly;
            Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(text);
            // A missing resource is logged, but null is still returned, so callers must handle
            // null.
            if (manifestResourceStream == null)
            {
                Log.Error(string.Format("Installer: Can't find {0} in {1}", text, executingAssembly), text, executingAssembly.FullName);
            }

            return manifestResourceStream;
        }

        public static bool MinimumFrameworkInstalled()
        {
            int major = Environment.Version.Major;
            int revision = Environment.Version.Revision;
            // For example, version 4.0.30319.42000 passes, 4.0.30319.34209 fails, and any major
            // version above 4 passes regardless of revision.
            return major > 4 || (major == 4 && revision >= 42000);
        }

        public static bool MissingRootCertificate()
        {
            bool result = false;
            try
            {
                using var x509Store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                x509Store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                // Every missing certificate is logged; the loop does not stop at the first one.
                foreach (string resourceCertificate in GetResourceCertificates())
                {
                    using var x509Certificate2 = new X509Certificate2(GetResourceContent(resourceCertificate));
                    if (!x509Store.Certificates.Contains(x509Certificate2))
                    {
                        result = true;
                        Log.Warning("Required X.509 certificate (subject: {subject}, s/n: {serial}, thumbprint: {thumbprint}) is missing. SSL/TLS issues may occur.", x509Certificate2.Subject, x509Certificate2.SerialNumber, x509Certificate2.Thumbprint);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures such as a nonexistent store (OpenExistingOnly) are only logged; the
                // result keeps whatever was found before the exception, or false if nothing was.
                Log.Error(exception, "An unhandled exception has occured while checking for missing certificates.");
            }

            return result;
        }

        public static void InstallRootCertificate(X509Certificate2 cert)
        {
            using var x509Store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            // Unlike the check, errors here are not caught and reach the caller.
            x509Store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
            x509Store.Add(cert);
        }

        public static byte[] GetResourceContent(string resourceName)
        {
            using (Stream stream = _assembly.GetManifestResourceStream(resourceName))
            {
                // Unlike the icon lookup, a missing resource throws here.
                if (stream == null)
                {
                    throw new Exception("Resource " + resourceName + " is not found in " + _assembly.FullName + ".");
                }

                var array = new byte[(int)stream.Length];
                stream.Read(array, 0, array.Length);
                return array;
            }
        }

        private static IEnumerable<string> GetResourceCertificates()
        {
            // The match is case-insensitive, so a name ending in "Root.CER" is included; the
            // filter runs lazily as the caller enumerates.
            return _assembly.GetManifestResourceNames().Where(x => x.EndsWith(".cer", StringComparison.OrdinalIgnoreCase));
        }
    }
}
