using System;

namespace Windows.Win32.System.Threading
{
    /// <summary>Specifies CreateProcess flags.</summary>
    [global::System.FlagsAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal enum PROCESS_CREATION_FLAGS : uint
    {
        /// <summary>0x00000001.</summary>
        DEBUG_PROCESS = 0x00000001,
        /// <summary>0x00000002.</summary>
        DEBUG_ONLY_THIS_PROCESS = 0x00000002,
        /// <summary>0x00000004.</summary>
        CREATE_SUSPENDED = 0x00000004,
        /// <summary>0x00000008.</summary>
        DETACHED_PROCESS = 0x00000008,
        /// <summary>0x00000010.</summary>
        CREATE_NEW_CONSOLE = 0x00000010,
        /// <summary>0x00000020.</summary>
        NORMAL_PRIORITY_CLASS = 0x00000020,
        /// <summary>0x00000040.</summary>
        IDLE_PRIORITY_CLASS = 0x00000040,
        /// <summary>0x00000080.</summary>
        HIGH_PRIORITY_CLASS = 0x00000080,
        /// <summary>0x00000100.</summary>
        REALTIME_PRIORITY_CLASS = 0x00000100,
        /// <summary>0x00000200.</summary>
        CREATE_NEW_PROCESS_GROUP = 0x00000200,
        /// <summary>0x00000400.</summary>
        CREATE_UNICODE_ENVIRONMENT = 0x00000400,
        /// <summary>0x00000800.</summary>
        CREATE_SEPARATE_WOW_VDM = 0x00000800,
        /// <summary>0x00001000.</summary>
        CREATE_SHARED_WOW_VDM = 0x00001000,
        /// <summary>0x00002000.</summary>
        CREATE_FORCEDOS = 0x00002000,
        /// <summary>0x00004000.</summary>
        BELOW_NORMAL_PRIORITY_CLASS = 0x00004000,
        /// <summary>0x00008000.</summary>
        ABOVE_NORMAL_PRIORITY_CLASS = 0x00008000,
        /// <summary>0x00010000.</summary>
        INHERIT_PARENT_AFFINITY = 0x00010000,
        /// <summary>0x00020000.</summary>
        INHERIT_CALLER_PRIORITY = 0x00020000,
        /// <summary>0x00040000.</summary>
        CREATE_PROTECTED_PROCESS = 0x00040000,
        /// <summary>0x00080000.</summary>
        EXTENDED_STARTUPINFO_PRESENT = 0x00080000,
        /// <summary>0x00100000.</summary>
        PROCESS_MODE_BACKGROUND_BEGIN = 0x00100000,
        /// <summary>0x00200000.</summary>
        PROCESS_MODE_BACKGROUND_END = 0x00200000,
        /// <summary>0x00400000.</summary>
        CREATE_SECURE_PROCESS = 0x00400000,
        /// <summary>0x01000000.</summary>
        CREATE_BREAKAWAY_FROM_JOB = 0x01000000,
        /// <summary>0x02000000.</summary>
        CREATE_PRESERVE_CODE_AUTHZ_LEVEL = 0x02000000,
        /// <summary>0x04000000.</summary>
        CREATE_DEFAULT_ERROR_MODE = 0x04000000,
        /// <summary>0x08000000.</summary>
        CREATE_NO_WINDOW = 0x08000000,
        /// <summary>0x10000000.</summary>
        PROFILE_USER = 0x10000000,
        /// <summary>0x20000000.</summary>
        PROFILE_KERNEL = 0x20000000,
        /// <summary>0x40000000.</summary>
        PROFILE_SERVER = 0x40000000,
        /// <summary>0x80000000.</summary>
        CREATE_IGNORE_SYSTEM_DEFAULT = 0x80000000,
    }
}
