using System;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolTip;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Shows a tooltip for the element under the mouse in a control of the suite. The tooltip is
    /// built only when the mouse reaches a new element, by PrepareToolTip in the derived class,
    /// so its text can follow the data shown at that moment.
    /// </summary>
    public abstract class ToolTipContextHelperBase
    {
        #region Fields

        private Control mControl = null;
        private UltraToolTipManager mToolTipManager = null;
        private UIElement mLastElement = null;

        #endregion

        #region Constructor

        protected ToolTipContextHelperBase(Control control, UltraToolTipManager toolTipManager)
        {
            mControl = control;
            mToolTipManager = toolTipManager;

            mControl.MouseMove += new MouseEventHandler(Control_MouseMove);
            mControl.MouseLeave += new EventHandler(Control_MouseLeave);
        }

        #endregion Constructor

        /// <summary>
        /// Fills in the tooltip for the element; returns false when the element has none.
        /// </summary>
        protected abstract bool PrepareToolTip(UIElement element, UltraToolTipInfo toolTipInfo);

        #region Event Handlers

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            UIElement mainElement = GetMainElement();
            UIElement element = mainElement == null ? null : mainElement.ElementFromPoint(e.Location);
            if (element == mLastElement)
                return;

            mLastElement = element;
            mToolTipManager.HideToolTip();

            UltraToolTipInfo toolTipInfo = new UltraToolTipInfo();
            if (element != null && PrepareToolTip(element, toolTipInfo))
            {
                mToolTipManager.SetUltraToolTip(mControl, toolTipInfo);
                mToolTipManager.ShowToolTip(mControl);
            }
            else
            {
                mToolTipManager.SetUltraToolTip(mControl, null);
            }
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            mLastElement = null;
            mToolTipManager.HideToolTip();
        }

        #endregion

        private UIElement GetMainElement()
        {
            UltraGridBase grid = mControl as UltraGridBase;
            if (grid != null)
            {
                return grid.DisplayLayout.UIElement;
            }
            return null;
        }
    }
}
