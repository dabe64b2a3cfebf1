/*
 * Event data for a click on an option button in a grid row, holding the button's key, which of two
 * controls received the click and the row. The constructor sets all three and the properties only
 * read them.
 */
using System;

using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls
{
    public class OptionButtonClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Tells which of the two controls for an option received the click.
        /// </summary>
        public enum ControlPosition
        {
            Primary,
            Secondary
        }

        private string mButtonKey = null;
        private ControlPosition mControlPosition = ControlPosition.Primary;
        private UltraGridRow mRow = null;

        #region Constructors

        public OptionButtonClickedEventArgs(string buttonKey, ControlPosition position, UltraGridRow row)
        {
            mButtonKey = buttonKey;
            mControlPosition = position;
            mRow = row;
        }

        #endregion
        
        #region Properties

        public string ButtonKey
        {
            get { return mButtonKey; }
        }

        public ControlPosition ClickControl
        {
            get { return mControlPosition; }
        }

        public UltraGridRow Row
        {
            get { return mRow; }
        }

        #endregion
    }
}
