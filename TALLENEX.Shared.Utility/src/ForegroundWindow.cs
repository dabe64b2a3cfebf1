/*
 * Exposes the current foreground window as an IWin32Window through one shared instance, so it can
 * be passed where a window owner is expected.
 */
using System;
using System.Windows.Forms;
using TALLENEX.Shared.Imports;


namespace TALLENEX.Shared.Utility
{
    public class ForegroundWindow : IWin32Window
    {
        static ForegroundWindow sWindow = new ForegroundWindow();

        /// <summary>
        /// Return an IWin32Window for the foreground window
        /// </summary>
        public static IWin32Window Instance()
        {
            return sWindow;
        }

        ForegroundWindow()
        {
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            // Queried on every read, so the handle follows whichever window is in front at that
            // moment.
            get { return User32_DLL.GetForegroundWindow(); }
        }

        #endregion
    }
}
