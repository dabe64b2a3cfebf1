/*
 * Holds a form's location, size and type as a plain mutable record, where each property reads or
 * writes its backing field with no checks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TALLENEX.Shared.Controls.Forms
{
    public class FormSizeLocationInfo
    {
        private Point mLocation = new Point(0, 0);
        public Point FormLocation
        {
            get { return mLocation; }
            set { mLocation = value; }
        }

        private Size mSize = new Size(0, 0);
        public Size FormSize
        {
            get { return mSize; }
            set { mSize = value; }
        }

        /// <summary>
        /// Stays null until a caller assigns it, while location and size start at zero.
        /// </summary>
        private Type mFormType = null;
        public Type FormType
        {
            get { return mFormType; }
            set { mFormType = value; }
        }
    }
}
