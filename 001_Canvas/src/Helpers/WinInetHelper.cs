using System;
using System.Runtime.InteropServices;

namespace Canvas.Helpers
{
    /// <summary>
    /// Per-process WinInet options that keep browser cookie handling away from the shared Internet
    /// Explorer store.
    /// </summary>
    public static class WinInetHelper
    {
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetOption(int hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Disables cookie persistence for the current process. By default, a session shares cookies with Internet Explorer.
        /// Call this before calling EndBrowserSession().
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa385328"/>
        /// <returns></returns>
        public static bool SupressCookiePersist()
        {
            // Option 81 with value 3 is the persistence setting the summary above describes. It
            // must run before EndBrowserSession.
            return SetOption(81, 3);
        }

        /// <summary>
        /// Ends the current browser session while only affecting the current process.
        /// This clears the cached cookies for the browser session. Therefore, we must disable cookie persistence
        /// using the SupressCookiePersist() to avoid modifying IE's cookies.
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa385329(v=vs.85).aspx"/>
        /// <returns></returns>
        public static bool EndBrowserSession()
        {
            // Option 42 takes no buffer, so a null pointer and a size of 0 are passed.
            return SetOption(42, null);
        }

        private static bool SetOption(int settingCode, int? option)
        {
            IntPtr optionPtr = IntPtr.Zero;
            int size = 0;
            if (option.HasValue)
            {
                // Allocate memory
                size = sizeof(int);
                optionPtr = Marshal.AllocCoTaskMem(size);

                // Write option to memory
                Marshal.WriteInt32(optionPtr, option.Value);
            }

            // Set the option
            bool success = InternetSetOption(0, settingCode, optionPtr, size);

            // Free memory
            if (optionPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(optionPtr);

            return success;
        }
    }
}
