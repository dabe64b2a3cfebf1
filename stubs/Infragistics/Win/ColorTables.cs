// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): the process-wide colour schemes.
using System;

namespace Infragistics.Win
{
    /// <summary>The colour scheme that all controls of the process use.</summary>
    public static class Office2007ColorTable
    {
        private static Office2007ColorScheme sColorScheme = Office2007ColorScheme.Default;

        public static event EventHandler ColorSchemeChanged;

        public static Office2007ColorScheme ColorScheme
        {
            get { return sColorScheme; }
            set
            {
                if (sColorScheme != value)
                {
                    sColorScheme = value;
                    ColorSchemeChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }
    }

    public static class Office2010ColorTable
    {
        public static Office2010ColorScheme ColorScheme { get; set; }
    }
}
