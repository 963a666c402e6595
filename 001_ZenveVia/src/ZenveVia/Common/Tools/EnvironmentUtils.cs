/*
 * Reads the running Windows version through RtlGetVersion and names it from the major and minor
 * numbers, the product type and the suite mask. The result comes either as display text with the
 * build, the OS bitness and the service-pack string, or as a structured OsVersion. Both entry
 * points fill the native struct the same way and share GetName. If the native call throws, they
 * log the error and return the "Unspecified OS" fallbacks.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Serilog;

namespace ZenveVia.Common.Tools
{
    public static class EnvironmentUtils
    {
        private const byte VER_NT_WORKSTATION = 0x0000001; // VER_NT_WORKSTATION, The system is running a workstation operating system.
        private const ushort VER_SUITE_WH_SERVER = 0x00008000; // VER_SUITE_WH_SERVER The system is running Windows Home Server.

        private const string UnspecifiedName = "Unspecified OS";
        /// <summary>
        /// A shared fallback, returned when the native call throws, for example when ntdll or its
        /// entry point can't be loaded.
        /// </summary>
        private static readonly OsVersion UnspecifiedVersion = new OsVersion(UnspecifiedName, 0, 0, 0);
        public class OsVersion
        {
            public string Name { get; }
            public uint Major { get; }
            public uint Minor { get; }
            public uint Build { get; }

            public OsVersion(string name, uint major, uint minor, uint build)
            {
                this.Name = name;
                this.Major = major;
                this.Minor = minor;
                this.Build = build;
            }
        }
        
        [DllImport("ntdll.dll")]
        static extern int RtlGetVersion(ref PRTL_OSVERSIONINFOEXW version);

        /// <summary>
        /// Mirrors the native RTL_OSVERSIONINFOEXW layout, so field order and sizes must match.
        /// szCSDVersion is an inline buffer of 128 UTF-16 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct PRTL_OSVERSIONINFOEXW
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            // after Windows 2000 only

            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        public static string GetOperationSystemName()
        {
            try
            {
                var version = new PRTL_OSVERSIONINFOEXW();
                // The size field must hold the struct's marshaled size before the call, because
                // that size tells RtlGetVersion which struct variant it receives.
                version.dwOSVersionInfoSize = (uint) Marshal.SizeOf(version);

                // RtlGetVersion reports the actual OS version whatever the application's
                // compatibility manifest says, unlike GetVersionEx.
                RtlGetVersion(ref version);

                return GetVersionHumanReadable(version);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error detecting OS");
                return UnspecifiedName;
            }
        }

        public static OsVersion GetOperationSystemVersion()
        {
            try
            {
                var version = new PRTL_OSVERSIONINFOEXW();
                version.dwOSVersionInfoSize = (uint)Marshal.SizeOf(version);

                RtlGetVersion(ref version);

                return GetVersionStructured(version);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error detecting OS");
                return UnspecifiedVersion;
            }
        }


        private static OsVersion GetVersionStructured(PRTL_OSVERSIONINFOEXW version)
        {
            return new OsVersion(
                GetName(version),
                version.dwMajorVersion,
                version.dwMinorVersion,
                version.dwBuildNumber);
        }

        /// <summary>
        /// With major 10, minor 0, a workstation product type and build 19045 on 64-bit Windows,
        /// and an empty service-pack string, this gives "Windows 10 Build 19045 x64".
        /// </summary>
        private static string GetVersionHumanReadable(PRTL_OSVERSIONINFOEXW version)
        {
            var result = new StringBuilder();

            result.Append(GetName(version));
            result.Append($" Build {version.dwBuildNumber}");
            result.Append(" " + GetArch());

            if (!String.IsNullOrWhiteSpace(version.szCSDVersion))
                result.Append(" " + version.szCSDVersion);

            return result.ToString();
        }

        /// <summary>
        /// This reports the bitness of the OS, not of the process, so a 32-bit process on 64-bit
        /// Windows still gets "x64".
        /// </summary>
        private static string GetArch()
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                return "x32";
            }
            return "x64";
        }

        private static string GetName(PRTL_OSVERSIONINFOEXW version)
        {
            // The major and minor version alone cannot tell workstation from server, so the
            // product type is checked as well; Windows 11 still reports 10.0, from build 22000.
            if (version.dwMajorVersion == 10 && version.dwMinorVersion == 0 && version.wProductType == VER_NT_WORKSTATION)
                return version.dwBuildNumber >= 22000 ? "Windows 11" : "Windows 10";

            if (version.dwMajorVersion == 6 && version.dwMinorVersion == 3 && version.wProductType == VER_NT_WORKSTATION)
                return "Windows 8.1";

            // Versions 6.2, 6.1 and 6.0 split on the product type alone. Any type other than
            // workstation gets the server name.
            if (version.dwMajorVersion == 6 && version.dwMinorVersion == 2)
            {
                if (version.wProductType == VER_NT_WORKSTATION)
                    return "Windows 8";

                return "Windows Server 2012";
            }

            if (version.dwMajorVersion == 6 && version.dwMinorVersion == 1)
            {
                if (version.wProductType == VER_NT_WORKSTATION)
                    return "Windows 7";

                return "Windows Server 2008 R2";
            }

            if (version.dwMajorVersion == 6 && version.dwMinorVersion == 0)
            {
                if (version.wProductType == VER_NT_WORKSTATION)
                    return "Windows Vista";

                return "Windows Server 2008";
            }

            if (version.dwMajorVersion == 5 && version.dwMinorVersion == 2)
            {
                if (version.wProductType == VER_NT_WORKSTATION)
                    return "Windows XP Professional x64 Edition";

                // This is an equality test, not a bit test: a suite mask with other bits set as
                // well reports Windows Server 2003.
                if (version.wSuiteMask == VER_SUITE_WH_SERVER)
                    return "Windows Home Server";

                return "Windows Server 2003";
            }

            // Versions 5.1 and 5.0 are named without looking at the product type.
            if (version.dwMajorVersion == 5 && version.dwMinorVersion == 1)
                return "Windows XP";

            if (version.dwMajorVersion == 5 && version.dwMinorVersion == 0)
                return "Windows 2000";

            // Every unmatched combination ends here, including 10.0 or 6.3 with a product type
            // other than workstation. For example, major 10, minor 0, type 2 and mask 0 give
            // "Unspecified OS 10.0 (2, 0)".
            return $"{UnspecifiedName} {version.dwMajorVersion}.{version.dwMinorVersion} ({version.wProductType}, {version.wSuiteMask})";
        }
    }
}
