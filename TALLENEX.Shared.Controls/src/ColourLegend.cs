/*
 * Shows a legend with one clickable coloured entry per display state, and lets the user recolour
 * entries or change which ones are visible. PopulateObjectColours builds the entries from a
 * caller-supplied list. Each entry keeps its position in that list, and every colour or visibility
 * change is written back into the list through that position. A click on an entry records it as
 * the selected element, then either opens a context menu through the toolbars manager or opens the
 * colour picker directly. ModifyLegendVisibility and ShowColourDialog act on that selected
 * element. RefreshModelEvent is raised after a colour is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Controls.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

namespace TALLENEX.Shared.Controls {
    public partial class ColourLegend : BaseControl {
        public ColourLegend() {
            InitializeComponent();
        }

        /// <summary>
        /// Every legend entry is sized to 150 by 13 pixels in PopulateObjectColours, and the
        /// right-aligned dialog position depends on this width.
        /// </summary>
        private static readonly int ElementHeight = 13;
        private static readonly int ElementWidth = 150;
        /// <summary>
        /// The Index which is Checked In
        /// </summary>
        private static readonly int CheckedInIndex = 0;

        private UltraFlowLayoutManager mFlowLayoutManager;
        /// <summary>
        /// Set by PopulateObjectColours. When false, only the entry at CheckedInIndex may be
        /// recoloured, both from the menu and from a direct click.
        /// </summary>
        private bool mbAllowChange = true;
        /// <summary>
        /// When true, a click opens the context menu; when false, a click goes straight to the
        /// colour dialog.
        /// </summary>
        private bool mbShowMenu = true;
        /// <summary>
        /// Holds the caller's list itself, not a copy, so writes back through ElementIndex are
        /// visible to the caller.
        /// </summary>
        private List<DisplayState> mDisplayStateList = null;
        /// <summary>
        /// Set on each entry click and read by ModifyLegendVisibility and ShowColourDialog; both do
        /// nothing while it is null.
        /// </summary>
        private LegendElement mSelectedElement = null;

        private UltraToolbarsManager mToolbarsManager = null;
        private BaseRibbonForm mBaseRibbonForm = null;

        /// <summary>
        /// Set the toolbars manager, called from the ribbon form
        /// </summary>
        public UltraToolbarsManager ToolbarsManager {
            set { mToolbarsManager = value; }
        }

        public BaseRibbonForm ParentRibbonForm {
            get { return mBaseRibbonForm; }
            set { mBaseRibbonForm = value; }
        }

        public event LegendRefreshModelEventHandler RefreshModelEvent;

        /// <summary>
        /// Populates the legend with Display State information
        /// </summary>
        public void PopulateObjectColours(List<DisplayState> displayStateList, bool bAllowChange, bool bShowMenu) {
            // The flags stored here are read on every later click, so they stay in effect until
            // the next call.
            mDisplayStateList = displayStateList;
            mbAllowChange = bAllowChange;
            mbShowMenu = bShowMenu;
            // Layout is suspended while entries are removed and re-added, and resumed once at the
            // end.
            this.SuspendLayout();

            // Clear the controls first
            if (this.Controls.Count > 0) {
                // Entries from any earlier population are removed before the list is walked again.
                this.Controls.Clear();
            }

            // Processing the display state set            
            for (int stateIndex = 0; stateIndex < mDisplayStateList.Count; stateIndex++) {
                DisplayState displayState = mDisplayStateList[stateIndex];

                if (displayState != null) {
                    // Null and "Unknown" states are skipped, but stateIndex still advances, so
                    // entry indices keep matching list positions. For example, [A, Unknown, B]
                    // yields entries with indices 0 and 2.
                    if (displayState.Label != "Unknown") {
                        LegendElement legendElement = new LegendElement(stateIndex);
                        legendElement.LegendColour = displayState.DrawingColor;
                        legendElement.ElementSize = new Size(ElementWidth, ElementHeight);

                        // write the HTML
                        string htmlStyle = "<span style=\"color:#3366ff; font-weight:normal;\">" + displayState.Label + "</span>";

                        // The label is given as HTML that wraps the state's label in a blue,
                        // normal-weight span.
                        legendElement.LabelValue = htmlStyle;
                        legendElement.ButtonPressEvent += Element_ButtonPressEvent;
                        this.Controls.Add(legendElement);
                        // Initial visibility is copied from the display state after the entry is
                        // added.
                        legendElement.StatusVisible = displayState.Visible;
                    }
                }
            }
            this.ResumeLayout();
        }

        public void Clear() {
            if (this.Controls.Count > 0) {
                this.Controls.Clear();
            }
        }

        /// <summary>
        /// Applies a show or hide command from the context menu to the selected element, then
        /// copies every entry's visibility back into the display state list.
        /// </summary>
        public void ModifyLegendVisibility(StruCad.Constants.MemberVisibility memberVisibility) {
            if (mSelectedElement != null) {
                switch (memberVisibility) {
                    case StruCad.Constants.MemberVisibility.enShow: {
                            mSelectedElement.StatusVisible = true;
                            break;
                        }
                    case StruCad.Constants.MemberVisibility.enHide: {
                            mSelectedElement.StatusVisible = false;
                            break;
                        }
                    // Both "except" modes give the selected entry the opposite state to all other
                    // entries. For example, enHideAllExceptThis hides every other entry and shows
                    // the selected one.
                    case StruCad.Constants.MemberVisibility.enHideAllExceptThis:
                    case StruCad.Constants.MemberVisibility.enShowAllExceptThis: {

                            foreach (Control itemControl in this.Controls) {
                                LegendElement itemElement = itemControl as LegendElement;
                                if (itemElement != null) {
                                    if (!itemElement.Equals(mSelectedElement)) {
                                        if (memberVisibility == StruCad.Constants.MemberVisibility.enShowAllExceptThis) {
                                            itemElement.StatusVisible = true;
                                        }
                                        else {
                                            itemElement.StatusVisible = false;
                                        }
                                    }
                                    else {
                                        if (memberVisibility == StruCad.Constants.MemberVisibility.enShowAllExceptThis) {
                                            mSelectedElement.StatusVisible = false;
                                        }
                                        else {
                                            mSelectedElement.StatusVisible = true;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    default: {
                            System.Diagnostics.Debug.Assert(false, "Unknown member visibility mode");
                            break;
                        }
                }

                // Redraws the legend and its child entries so the new states appear at once.
                this.Invalidate(true);

                // Every entry's visibility is stored in the list at its ElementIndex, including
                // entries this call did not change.
                foreach (Control itemControl in this.Controls) {
                    LegendElement itemElement = itemControl as LegendElement;
                    if (itemElement != null) {
                        mDisplayStateList[itemElement.ElementIndex].Visible = itemElement.StatusVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the contextual menu and displays it at the cursor position 
        /// </summary>
        /// <param name="element"></param>
        internal void BuildDisplayContext(LegendElement element) {

            // The menu is looked up by the key "LegendContextMenu" and rebuilt on every click.
            // ToolbarsManager must have been set before this runs.
            PopupMenuTool popupMenuTool = ((ToolsCollectionBase)mToolbarsManager.Tools)["LegendContextMenu"] as PopupMenuTool;
            if (popupMenuTool != null) {
                if (popupMenuTool.Tools.Count > 0) {
                    // Remove all existing tools 
                    ((ToolsCollectionBase)popupMenuTool.Tools).Clear();
                }

                // Establish matters of visibility
                bool bFirstVis = true;
                // Records the visibility of the first entry other than the clicked one.
                // bMorethanOneStatus becomes true once any other entry differs from it.
                bool bFirstVisStatus = false;
                bool bMorethanOneStatus = false;

                foreach (Control itemControl in this.Controls) {
                    LegendElement itemElement = itemControl as LegendElement;
                    if (itemElement != null) {

                        if (!itemElement.Equals(element)) {
                            if (bFirstVis) {
                                bFirstVis = false;
                                bFirstVisStatus = itemElement.StatusVisible;
                            }
                            else {
                                if (itemElement.StatusVisible != bFirstVisStatus) {
                                    bMorethanOneStatus = true;
                                }
                            }
                        }
                    }
                }

                // Create a new tool and add it to the popup
                if (mbAllowChange || (mSelectedElement.ElementIndex == CheckedInIndex)) {
                    // Colour change is offered only when changes are allowed or the selected entry
                    // is at CheckedInIndex, the same rule as the direct-click path.
                    ButtonTool tool = popupMenuTool.Tools.AddTool("ChangeColor") as ButtonTool;

                    // Add a group above the item
                    tool.InstanceProps.IsFirstInGroup = true;
                }

                if (element.StatusVisible) {
                    popupMenuTool.Tools.AddTool("HideStatus");
                }
                else {
                    popupMenuTool.Tools.AddTool("ShowStatus");
                }

                // Offered unless the other entries are all hidden and the clicked one is visible,
                // which is already the result this command would give. With no other entries,
                // bFirstVisStatus stays false, so it is left out when the clicked entry is
                // visible.
                if (bMorethanOneStatus || (bFirstVisStatus || !element.StatusVisible)) {
                    popupMenuTool.Tools.AddTool("HideAllExcept");
                }

                // Offered unless the other entries are all visible and the clicked one is hidden,
                // the state this command would produce.
                if (bMorethanOneStatus || (!bFirstVisStatus || element.StatusVisible)) {
                    popupMenuTool.Tools.AddTool("ShowAllExcept");
                }


                if (popupMenuTool.Tools.Count > 0) {
                    if (mBaseRibbonForm != null) {
                        // The parent ribbon form is refreshed, when one is set, before the popup
                        // appears.
                        mBaseRibbonForm.RefreshMergeSavingSelectedTab();
                    }

                    // The popup opens at the current screen cursor position.
                    mToolbarsManager.ShowPopup("LegendContextMenu", Cursor.Position);
                }
            }
        }

        public void ShowColourDialog() {
            if (mSelectedElement != null) {
                LaunchColourDialog(mSelectedElement);
            }
        }

        private void LaunchColourDialog(LegendElement element) {
            // Show The ColorPickerForm near the element
            ColorPickerForm colorPickerForm = null;

            int nHeight = 0;
            int nWidth = 0;

            // A throwaway picker is created at the origin only to read its size, and is disposed
            // at once. The size is then used to place the real dialog just above the element.
            using (colorPickerForm = new ColorPickerForm(new Point(0, 0))) {
                nHeight = colorPickerForm.Height;
                nWidth = colorPickerForm.Width;
            }

            colorPickerForm = null;

            if (element != null) {
                try {
                    int elementIndex = element.ElementIndex;

                    // If the colour cannot be changed, ignore the click 
                    if (mbAllowChange || (elementIndex == CheckedInIndex)) {
                        // If the mouse is clicked in the left half of the screen then 
                        // position the dialogue at the bottom left of the selected element

                        Point ptDisplay = new Point(element.Left, element.Top - nHeight);
                        // By default the dialog's left edge lines up with the element's left edge.
                        // The point is converted from legend coordinates to screen coordinates.
                        ptDisplay = this.PointToScreen(ptDisplay);

                        Rectangle rc = Screen.PrimaryScreen.Bounds;
                        // On the right half of the primary screen, the dialog's right edge is
                        // lined up with the element's right edge instead. For example, with an
                        // element left of 10, width 150 and dialog width 200, the x in legend
                        // coordinates is 10 + 150 - 200 = -40.
                        if (ptDisplay.X > (rc.Width / 2)) {
                            ptDisplay = new Point(element.Left + element.ElementSize.Width - nWidth, element.Top - nHeight);
                            ptDisplay = this.PointToScreen(ptDisplay);
                        }

                        Color originalColour = mDisplayStateList[elementIndex].DrawingColor;

                        using (ColorPickerForm form = new ColorPickerForm(new Point(ptDisplay.X, ptDisplay.Y))) {
                            colorPickerForm = form;

                            // Only an OK result applies the colour, to both the entry and its
                            // display state. The refresh event is raised only in that case.
                            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                                element.LegendColour = form.SelectedColor;
                                mDisplayStateList[elementIndex].DrawingColor = element.LegendColour;

                                OnRefreshModelEvent(new EventArgs());
                            }
                        }
                    }
                }
                catch {
                    if (colorPickerForm != null) {
                        colorPickerForm.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on any entry. It records the entry as the selection before branching, so
        /// later menu commands act on it.
        /// </summary>
        private void Element_ButtonPressEvent(object sender, EventArgs e) {
            LegendElement element = sender as LegendElement;

            if (element != null) {
                mSelectedElement = element;

                if (mbShowMenu) {
                    BuildDisplayContext(element);
                }
                else {
                    // If the colour cannot be changed, ignore the click 
                    if (mbAllowChange || (mSelectedElement.ElementIndex == CheckedInIndex)) {
                        LaunchColourDialog(element);
                    }
                }
            }
        }

        /// <summary>
        /// The event is raised only when something is subscribed, which avoids a null delegate
        /// call.
        /// </summary>
        private void OnRefreshModelEvent(EventArgs e) {
            if (RefreshModelEvent != null) {
                RefreshModelEvent(this, e);
            }
        }

        private void ColourLegend_HelpRequested(object sender, HelpEventArgs hlpevent) {

        }
    }
}
