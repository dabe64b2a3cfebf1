using System.Windows.Forms;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Shows the wait cursor from construction until Enabled is set to false.
    /// </summary>
    public class WinHourGlass
    {
        private bool mEnabled;

        public WinHourGlass()
        {
            Enabled = true;
        }

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                mEnabled = value;
                Cursor.Current = value ? Cursors.WaitCursor : Cursors.Default;
            }
        }
    }
}
