/*
 * Adds three flags to the process error mode so that Windows shows no critical-error, fault or
 * file-not-found message boxes.
 */
using System;
using System.Runtime.InteropServices;
namespace ZenveVia.Common.Tools
{
    public class ErrorModeHandler
    {
        [Flags]
        private enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }
        [DllImport("kernel32.dll")]
        private static extern ErrorModes SetErrorMode(ErrorModes uMode);

        public static void DisableApplicationError()
        {
            try
            {
                // The inner call returns the previous mode, and the outer call ORs it back in so
                // that flags set earlier are kept. Between the two calls, the mode holds only
                // these three flags.
                SetErrorMode(SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS | ErrorModes.SEM_NOGPFAULTERRORBOX | ErrorModes.SEM_NOOPENFILEERRORBOX)
                | ErrorModes.SEM_FAILCRITICALERRORS | ErrorModes.SEM_NOGPFAULTERRORBOX | ErrorModes.SEM_NOOPENFILEERRORBOX);
            }
            catch {}
        }
    }
}
