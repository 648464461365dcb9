/*
 * Detects touch hardware through WPF tablet devices and checks, through user32 calls, whether the
 * window of class IPTip_Main_Window is enabled. Touch support is read once, in the constructor,
 * while keyboard visibility is queried fresh on each call.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Canvas.Providers
{
    public class TouchKeyboardProvider
    {

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(String sClassName, String sAppName);

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        public const uint WS_DISABLED = 0x08000000;
        public const int GWL_STYLE = -16;

        public TouchKeyboardProvider()
        {
            // Computed once here; touch devices attached later are not reflected unless the
            // property is set again.
            HasTouchSupport = HasTouchInput();
        }

        private static bool HasTouchInput()
        {
            return Tablet.TabletDevices.Cast<TabletDevice>().Any(tabletDevice => tabletDevice.Type == TabletDeviceType.Touch);
        }

        public bool HasTouchSupport { get; set; }

        public static IntPtr GetKeyboardWindowHandle()
        {
            return FindWindow("IPTip_Main_Window", null);
        }

        /// <summary>
        /// Returns false when no such window exists. Otherwise it returns true unless the
        /// WS_DISABLED bit is set in the style that GetWindowLong reads with GWL_STYLE (-16).
        /// </summary>
        public static bool IsKeyboardVisible()
        {
            IntPtr hWnd = GetKeyboardWindowHandle();
            bool isVisible = false;
            if (hWnd != IntPtr.Zero)
            {
                uint style = GetWindowLong(hWnd, TouchKeyboardProvider.GWL_STYLE);
                isVisible = (!((style & TouchKeyboardProvider.WS_DISABLED) == TouchKeyboardProvider.WS_DISABLED));
            }
            return isVisible;
        }
    }
}
