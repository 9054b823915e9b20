using System;
using System.Runtime.InteropServices;

namespace TaichiHome
{
    /// <summary>
    /// Sends Windows-key shortcuts as if they were typed: Win+O toggles the rotation lock and Win+W
    /// opens the settings search.
    /// </summary>
    public static class GSensorKeyboardEventHelper
    {
        const byte VK_LWIN = 0x5B;
        const byte VK_O = 0x4F;
        const byte VK_W = 0x57;
        const uint KEYEVENTF_KEYUP = 0x2;

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public static void do_window_plus_o()
        {
            do_window_plus(VK_O);
        }

        public static void do_window_plus_w()
        {
            do_window_plus(VK_W);
        }

        private static void do_window_plus(byte key)
        {
            keybd_event(VK_LWIN, 0, 0, UIntPtr.Zero);
            keybd_event(key, 0, 0, UIntPtr.Zero);
            keybd_event(key, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            keybd_event(VK_LWIN, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
