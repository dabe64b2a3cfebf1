using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolTip;
using Infragistics.Win.Misc; 

using TALLENEX.Shared.StruCad;
using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Shared.Controls
{
    /// <summary> 
    /// Class which allows displaying dynamic tooltips on Windows Forms controls. 
    /// </summary> 
    /// <remarks> 
    /// <para> 
    /// This class is similar to UltraToolTipContextHelper, in that it creates the tooltips as late in 
    /// the tooltip display life-cycle as possible so the information can be dynamically generated while
    /// displayed. It provides similar functionality but is designed for Windows Forms controls rather 
    /// than Infragistics UIElement-based controls. 
    /// </para>
    /// <para> 
    /// Note that for UltraGrid, this class tracks cell tooltips only, and not other element tooltips. 
    /// </para> 
    /// </remarks> 
    public class ToolTipContextHelperForGrid : ToolTipContextHelperBase
    {
        #region Constructor

        public ToolTipContextHelperForGrid(UltraGrid grid, UltraToolTipManager toolTipManager)
            : base(grid, toolTipManager)
        {
        }

        #endregion Constructor

        /// <summary>
        /// Header elements are claimed here without setting any tooltip text.
        /// </summary>
        private bool PrepareHeaderToolTip(UIElement element, UltraToolTipInfo toolTipInfo)
        {
            HeaderUIElement headerElement = element as HeaderUIElement;
            if (headerElement == null)
            {
                return false;
            }

            ColumnHeader header = headerElement.GetContext(typeof(ColumnHeader)) as ColumnHeader;
            if (header != null)
                return false;

            return false;
        }

        /// <summary>
        /// Shows a tooltip only on a label-column cell whose row has non-empty help-tip text.
        /// Returning false leaves other cells without one.
        /// </summary>
        private bool PrepareCellToolTip(UIElement element, UltraToolTipInfo toolTipInfo)
        {
            //Label column with row's Help Tip column having string
            CellUIElement cellElement = element as CellUIElement;

            if (cellElement != null)
            {
                UltraGridCell cell = cellElement.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                if (cell != null && cell.Column.Key == Constants.OptionColumns.LabelColumnKey)
                {
                    if (String.IsNullOrEmpty(cell.Row.Cells[Constants.OptionColumns.HelpTipColumnKey].Text))
                        return false;

                    toolTipInfo.ToolTipText = cell.Row.Cells[Constants.OptionColumns.HelpTipColumnKey].Text;
                    toolTipInfo.ToolTipImage = ToolTipImage.Default;
                    toolTipInfo.ToolTipTextStyle = ToolTipTextStyle.Default;
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Puts the help icon at the right of the label cell only for rows with help text. This
        /// matches the rows that PrepareCellToolTip will serve.
        /// </summary>
        public static void PrepareCellTipInfoImage(UltraGridRow row, System.Drawing.Image helpTipImage)
        {
            if (row != null)
            {
                if (!String.IsNullOrEmpty(row.Cells[Constants.OptionColumns.HelpTipColumnKey].Text))
                {
                    row.Cells[Constants.OptionColumns.LabelColumnKey].Appearance.Image = helpTipImage;
                    row.Cells[Constants.OptionColumns.LabelColumnKey].Appearance.ImageHAlign = HAlign.Right;
                }
            }
        }

        protected override bool PrepareToolTip(UIElement element, UltraToolTipInfo toolTipInfo)
        {
            // Cell tooltips are tried before header ones.
            if (PrepareCellToolTip(element, toolTipInfo))
                return true;

            if (PrepareHeaderToolTip(element, toolTipInfo))
                return true;

            return false;
        }
    }
}
