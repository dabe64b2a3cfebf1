using System;
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Imports
{
    /// <summary>
    /// Calls into user32.dll used by the parts: the foreground window, messages and key states.
    /// </summary>
    public static class User32_DLL
    {
        #region Constants

        public const int WM_SYSCOMMAND = 0x0112;

        public const int VK_SHIFT = 0x10;
        public const int VK_LCONTROL = 0xA2;
        public const int VK_RCONTROL = 0xA3;

        #endregion

        /// <summary>
        /// Zero when no window is in the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The high bit is set (the result is negative) while the key is down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int virtualKey);
    }
}
