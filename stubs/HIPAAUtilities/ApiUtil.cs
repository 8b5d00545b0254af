// Stand-in for the outside HIPAAUtilities Windows API helpers: bringing a window to the front.
using System;
using System.Runtime.InteropServices;

namespace HIPAAUtilities
{
    public static class ApiUtil
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool NativeSetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the window to the front on Windows. Elsewhere there is no such call, and a shown
        /// dialog comes to the front by itself; false is returned.
        /// </summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            return NativeSetForegroundWindow(hWnd);
        }
    }
}
