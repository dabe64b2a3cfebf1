/*
 * Copies the choices made on this options form into the persisted StruWalkerSettings and runs the
 * tail-information tree, whose checked root nodes, in their tree order, make up the weld tail
 * template. OkButton_Click writes the settings file first and then StruWalkerSettings, which is
 * saved only after every control has been read. Length fields are parsed as invariant-culture
 * numbers when the chosen units are metric, and otherwise through Length.Parse and converted to
 * millimetres. The drag handlers share one drop-highlight draw filter. DragOver records the target
 * node and the line position, DragDrop reads them back to move the nodes, and each way a drag ends
 * clears the highlight. After a drop or a check change, the template text box is rebuilt from the
 * tree.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.StruCad;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinTree;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
	public partial class StruWalkerOptionsForm : BaseFormLite
	{
      #region Private methods

      /// <summary>
      /// Reads every options control and assigns it to StruWalkerSettings.Default in one pass, then
      /// calls Save. If any cast or parse throws partway through, the settings already assigned
      /// stay changed in memory but Save is never reached.
      /// </summary>
      private void SaveOptionValuesToStruWalkerSettings()
      {
         // Each enum but the imperial precision (the Nth value of its enum) is cast straight from
         // the combo's SelectedIndex, so combo item order must match the enum's numeric values. A
         // SelectedIndex of -1 would store a value outside the enum.
         StruWalkerSettings.Default.ColorScheme = (Office2007ColorScheme)mColourSchemeComboEditor.SelectedIndex;

         // Language is stored as the raw combo index, with no enum cast.
         StruWalkerSettings.Default.Language = mLanguageComboEditor.SelectedIndex;
         StruWalkerSettings.Default.DisplayMiniToolbar = mMiniToolbarCheckBox.Checked;
         StruWalkerSettings.Default.RenderAPI = (RenderAPI)mRenderAPIComboEditor.SelectedIndex;
         StruWalkerSettings.Default.OpenGLSafeMode = mSafeModeCheckBox.Checked;
         StruWalkerSettings.Default.LiteMode = mLiteModeCheckBox.Checked;
         StruWalkerSettings.Default.CadViewAnimation = mAnimatedViewsCheckBox.Checked;
         StruWalkerSettings.Default.FilterModelOnLoad = mFilterModelCheckBox.Checked;

         StruWalkerSettings.Default.Units = (UnitsOfMeasurement)mUnitsComboEditor.SelectedIndex;
         StruWalkerSettings.Default.UnitsOfMass = (UnitsOfMass)mUnitsOfMassComboEditor.SelectedIndex;
         // The combo index selects the Nth entry of the array from Enum.GetValues, so combo order
         // must follow that array's order rather than the enum's numeric values. An index of -1,
         // or one past the last value, makes Array.GetValue throw.
         StruWalkerSettings.Default.ImperialPrecision = (ImperialDenominators)Enum.GetValues(typeof(ImperialDenominators)).GetValue(mImperialPrecisionComboEditor.SelectedIndex);

         StruWalkerSettings.Default.DisplayAxes = mDisplayAxesCheckBox.Checked;
         StruWalkerSettings.Default.DisplayGrid = mDisplayGridCheckBox.Checked;
         StruWalkerSettings.Default.DisplayPlanes = mDisplayPlanesCheckBox.Checked;
         StruWalkerSettings.Default.DisplayGroundPlane = mDisplayGroundPlaneCheckBox.Checked;

         StruWalkerSettings.Default.DisplayShadows = mDisplayShadowsCheckBox.Checked;
         StruWalkerSettings.Default.DisplayReflections = mDisplayReflectionsCheckBox.Checked;
         StruWalkerSettings.Default.DisplayTerrain = mDisplayTerrainCheckBox.Checked;

         StruWalkerSettings.Default.HighlightColor = mHighlightColorColorPicker.Color;
         StruWalkerSettings.Default.EdgeColour = mEdgeColourColorPicker.Color;
         StruWalkerSettings.Default.GridColour = mGridColourColorPicker.Color;
         StruWalkerSettings.Default.AxesColour = mAxesColourColorPicker.Color;
         StruWalkerSettings.Default.GroundPlaneColour = mGroundPlaneColourColorPicker.Color;
         StruWalkerSettings.Default.BackgroundColour = mSolidBackgroundColorPicker.Color;
         StruWalkerSettings.Default.BackgroundGradient = mBackgroundGradientCheckBox.Checked;
         StruWalkerSettings.Default.TopColour = mTopColourColorPicker.Color;
         StruWalkerSettings.Default.BottomColour = mBottomColourColorPicker.Color;

         StruWalkerSettings.Default.DisplayClashes = mDisplayClashesCheckBox.Checked;
         StruWalkerSettings.Default.DisplayClashResultLabels = mDisplayClashResultLabelsCheckBox.Checked;
         StruWalkerSettings.Default.ClashResultsAlwaysOnTop = mClashResultsAlwaysOnTopCheckBox.Checked;
         StruWalkerSettings.Default.ClashNotReviewedColour = mClashNotReviewedColourColorPicker.Color;
         StruWalkerSettings.Default.ClashReviewedColour = mClashReviewedColourColorPicker.Color;
         StruWalkerSettings.Default.ClashLoggedColour = mClashLoggedColourColorPicker.Color;
         StruWalkerSettings.Default.ClashNoActionColour = mClashNoActionColourColorPicker.Color;
         StruWalkerSettings.Default.ClashCriticalColour = mClashCriticalColourColorPicker.Color;
         StruWalkerSettings.Default.ClashResolvedColour = mClashResolvedColourColorPicker.Color;

         StruWalkerSettings.Default.WeldScribeMarkBlock = (DstvScribeBlockEnum)mWeldScribeMarkBlockComboEditor.SelectedIndex;
         StruWalkerSettings.Default.WeldTextMarkBlock = (DstvScribeBlockEnum)mWeldTextMarkBlockComboEditor.SelectedIndex;
         StruWalkerSettings.Default.ExcludeAllSiteOrShopWelds = (ExcludeAll)mExcludeAllSiteOrShopWeldsComboEditor.SelectedIndex;
         StruWalkerSettings.Default.ExcludeWeldFilterType = (ExcludeFilterType)mExcludeWeldFilterTypeComboEditor.SelectedIndex;
         StruWalkerSettings.Default.RootOpeningInWeldMark = mRootOpeningInWeldMarkCheckBox.Checked;
         StruWalkerSettings.Default.IncludeAllWeldSizes = mIncludeAllWeldSizesCheckBox.Checked;
         // The editor's Value is an object, and casting it to int only succeeds if it holds a
         // boxed int.
         StruWalkerSettings.Default.NumberOfDecimalPlacesInWeldMark = (int)mNumberOfDecimalPlacesInWeldMarkNumericEditor.Value;

         // The list is cleared and rebuilt, so rows deleted from the grid drop out of the
         // settings. Each row becomes "cell0_cell1_True" or "cell0_cell1_False". Cell 2 must hold
         // a bool, or the unboxing cast throws.
         StruWalkerSettings.Default.ExcludedWeldSizeList.Clear();
         foreach (UltraDataRow aRow in mExcludeWeldsDataSource.Rows)
         {
            StruWalkerSettings.Default.ExcludedWeldSizeList.Add(string.Format("{0}_{1}_{2}", aRow.GetCellValue(0),
                                                                              aRow.GetCellValue(1),
                                                                              (bool) aRow.GetCellValue(2)
                                                                              	? bool.TrueString
                                                                              	: bool.FalseString));
         }

         StruWalkerSettings.Default.LayoutSIForText = mLayoutSIForTextCheckBox.Checked;
         StruWalkerSettings.Default.LayoutScribeMarkBlock = (DstvScribeBlockEnum)mLayoutScribeMarkBlockComboEditor.SelectedIndex;
         StruWalkerSettings.Default.LayoutTextMarkBlock = (DstvTextBlockEnum)mLayoutTextMarkBlockComboEditor.SelectedIndex;

         // Units was assigned a few lines above from the combo, so this branch follows the user's
         // new selection and not the previously saved units.
         if (StruWalkerSettings.Default.Units == UnitsOfMeasurement.Metric)
         {
            // With the invariant culture, the masked text must use '.' as its decimal separator.
            // Empty or non-numeric text throws a FormatException, which aborts the save before
            // Save is called.
            StruWalkerSettings.Default.PlateCentrelineLength =
               double.Parse(mPlateCentrelineLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.OthersCentrelineLength =
               double.Parse(mOtherCentrelineLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.CountermarkerLength =
               double.Parse(mCountermarkerLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.ScribinglineMinLength =
               double.Parse(mScribinglineMinLengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.ScribinglineLength =
               double.Parse(mScribinglineLinelengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.ScribinglineSpacelength =
               double.Parse(mScribinglineSpacelengthMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
         }
         else
         {
            // For non-metric units, each field's text goes through Length.Parse and is stored as
            // that value's Millimeters.
            StruWalkerSettings.Default.PlateCentrelineLength =
               Length.Parse(mPlateCentrelineLengthMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.OthersCentrelineLength =
               Length.Parse(mOtherCentrelineLengthMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.CountermarkerLength = Length.Parse(mCountermarkerLengthMaskedEdit.Value.ToString())
               .Millimeters;
            StruWalkerSettings.Default.ScribinglineMinLength =
               Length.Parse(mScribinglineMinLengthMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.ScribinglineLength =
               Length.Parse(mScribinglineLinelengthMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.ScribinglineSpacelength =
               Length.Parse(mScribinglineSpacelengthMaskedEdit.Value.ToString()).Millimeters;
         }

         // These flags are copied directly; they are independent of the units branch.
         StruWalkerSettings.Default.MarksUBackside = mMarkUBacksideCheckBox.Checked;
         StruWalkerSettings.Default.MarksBlindMiddle = mMarksBlindMiddleCheckBox.Checked;
         StruWalkerSettings.Default.ExtendedScribing = mExtendedScribingCheckBox.Checked;
         StruWalkerSettings.Default.IncludeIProfiles = mICheckBox.Checked;
         StruWalkerSettings.Default.IncludeBProfiles = mBCheckBox.Checked;
         StruWalkerSettings.Default.IncludeUProfiles = mUCheckBox.Checked;
         StruWalkerSettings.Default.IncludeMProfiles = mMCheckBox.Checked;
         StruWalkerSettings.Default.IncludeLProfiles = mLCheckBox.Checked;
         StruWalkerSettings.Default.IncludeROProfiles = mROCheckBox.Checked;

         // This repeats the metric/non-metric split above for the distance, text-height and tool
         // fields, with the same parse rules and the same failure behaviour.
         if (StruWalkerSettings.Default.Units == UnitsOfMeasurement.Metric)
         {
            StruWalkerSettings.Default.MinimumEdgeDistance =
               double.Parse(mMinimumEdgeDistanceMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.MinimumHoleDistance =
               double.Parse(mMinimumHoleDistanceMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.MinimumTextHeight =
               double.Parse(mMinimumTextHeightMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.PreferredTextHeight =
               double.Parse(mPreferredTextHeightMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.ToolDiameter =
               double.Parse(mToolDiameterMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
            StruWalkerSettings.Default.ToolSafetyMargin =
               double.Parse(mToolSafetyMarginMaskedEdit.Value.ToString(), CultureInfo.InvariantCulture);
         }
         else
         {
            StruWalkerSettings.Default.MinimumEdgeDistance =
               Length.Parse(mMinimumEdgeDistanceMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.MinimumHoleDistance =
               Length.Parse(mMinimumHoleDistanceMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.MinimumTextHeight = Length.Parse(mMinimumTextHeightMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.PreferredTextHeight =
               Length.Parse(mPreferredTextHeightMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.ToolDiameter = Length.Parse(mToolDiameterMaskedEdit.Value.ToString()).Millimeters;
            StruWalkerSettings.Default.ToolSafetyMargin = Length.Parse(mToolSafetyMarginMaskedEdit.Value.ToString()).Millimeters;
         }

         StruWalkerSettings.Default.AddTailInformation = mAddTailInformationCheckBox.Checked;
         StruWalkerSettings.Default.IndicateAdditionalSides = mIndicateAdditionalSidesCheckBox.Checked;
         // The template text is saved as it stands in the text box, including any manual edits
         // made after the last rebuild.
         StruWalkerSettings.Default.WeldTailInformationTemplate = mTailInfoTemplateTextBox.Text;

         // Entries are written in the current tree order, so a drag reorder is persisted. A node
         // with key K becomes "K_1" if it is checked and "K_0" otherwise.
         StruWalkerSettings.Default.WeldTailInformationValues.Clear();
         foreach (UltraTreeNode aNode in mTailInformationTree.Nodes)
            StruWalkerSettings.Default.WeldTailInformationValues.Add(string.Format("{0}_{1}", aNode.Key, (aNode.CheckedState == CheckState.Checked) ? 1 : 0));

         StruWalkerSettings.Default.UseDashedScribeLines = mUseDashedScribeLinesCheckBox.Checked;
         StruWalkerSettings.Default.DrillHolesAtNotchRoundingRadius = mDrillHolesAtNotchRoundingRadiusCheckBox.Checked;
         // Unlike the length fields above, the notch radius always goes through Length.Parse,
         // whatever units are selected.
         StruWalkerSettings.Default.DefaultNotchRoundingRadius = Length.Parse(mDefaultNotchRoundingRadiusEdit.Value.ToString()).Millimeters;
         // Both angle editors are unboxed as double, so their Value must hold a boxed double.
         StruWalkerSettings.Default.MachineMitreMinCutAngle = (double)mMachineMitreMinCutAngleEdit.Value;
         StruWalkerSettings.Default.MachineMitreMaxCutAngle = (double)mMachineMitreMaxCutAngleEdit.Value;

			// Save is reached only when none of the parses or casts above has thrown.
			StruWalkerSettings.Default.Save();
      }

      /// <summary>
      /// Rebuilds the template text from the checked root nodes in tree order. Each node adds
      /// "[text] ". For example, with A and C checked and B unchecked, the result is "[A] [C] ",
      /// including the trailing space. If no node is checked, the text is empty. This replaces
      /// anything typed into the box.
      /// </summary>
      private void PopulateTailInformationTemplate()
      {
         string newText = string.Empty;
         foreach (UltraTreeNode aNode in mTailInformationTree.Nodes)
         {
            if (aNode.CheckedState == CheckState.Checked)
               newText += string.Format("[{0}] ", aNode.Text);
         }

         mTailInfoTemplateTextBox.Text = newText;
      }

      #endregion Private methods

      /// <summary>
      /// The settings file is written before StruWalkerSettings. An exception in the first call
      /// stops the second from running.
      /// </summary>
      private void OkButton_Click(object sender, EventArgs e)
      {
         SaveOptionValuesToSettingsFile();
         SaveOptionValuesToStruWalkerSettings();
      }

      /// <summary>
      /// The handler is skipped while mFormLoading is set, so selections made while the form is
      /// being set up don't trigger it. The form's units are updated before the unit option values
      /// are initialised for the newly selected units.
      /// </summary>
      private void UnitsComboEditor_ValueChanged(object sender, EventArgs e)
      {
         if (!mFormLoading)
         {
            // The SelectedIndex is cast straight to UnitsOfMeasurement, using the same
            // index-to-value rule as the save method.
            UpdateFormUnits((UnitsOfMeasurement) mUnitsComboEditor.SelectedIndex);
            InitialiseUnitOptionValuesFromStruWalkerSettings((UnitsOfMeasurement)mUnitsComboEditor.SelectedIndex);
         }
      }

      /// <summary>
      /// Starts a move drag that carries the tree's SelectedNodes collection. DragDrop later
      /// retrieves it by the SelectedNodesCollection type.
      /// </summary>
      private void TailInformationTree_SelectionDragStart(object sender, EventArgs e)
      {
         mTailInformationTree.DoDragDrop(mTailInformationTree.SelectedNodes, DragDropEffects.Move);
      }

      private void TailInformationTree_DragDrop(object sender, DragEventArgs e)
      {
         // ParentNode and ChildNode are only per-iteration holders for the node being moved.
         UltraTreeNode ParentNode, ChildNode;
         SelectedNodesCollection aSelectedNodesCollection;
         UltraTreeNode lHightLightedDropNode;

         // The drop target is the node the draw filter recorded during DragOver, not the node
         // under the cursor at the time of the drop.
         lHightLightedDropNode = mTailInformationTreeDropHightLightDrawFilter.DropHightLightNode;

         //Get the active selectedNodecollection
         aSelectedNodesCollection = (SelectedNodesCollection) e.Data.GetData(typeof (SelectedNodesCollection));

         //Clone the active selectedNodecollection so as not to impact messing up iteration off the parent if it already had selected nodes
         aSelectedNodesCollection = aSelectedNodesCollection.Clone() as SelectedNodesCollection;

         //Sort by position to preserver the order for multi-repositioning below/after the lHightLightedDropNode
         aSelectedNodesCollection.SortByPosition();

         // If the filter's position is neither BelowNode nor AboveNode, nothing moves, but the
         // highlight is still cleared and the template rebuilt.
         switch (mTailInformationTreeDropHightLightDrawFilter.DropLinePosition)
         {
            case DropLinePositionEnum.BelowNode:
               // Each moved node becomes the anchor for the next one, so the nodes land in their
               // sorted order. For example, dropping A and B below X gives X, A, B instead of X,
               // B, A.
               for (var index = 0; index <= aSelectedNodesCollection.Count - 1; index++)
               {
                  ParentNode = aSelectedNodesCollection[index];
                  ParentNode.Reposition(lHightLightedDropNode, NodePosition.Next); //previous line reposition correctly
                  lHightLightedDropNode = ParentNode; // reset the parent to the current repositioned node
               }
               break;
            case DropLinePositionEnum.AboveNode:
               // Every node is placed directly before the same target. Placing A before X and then
               // B before X gives A, B, X, which keeps the sorted order without moving the anchor.
               for (var index = 0; index <= aSelectedNodesCollection.Count - 1; index++)
               {
                  ChildNode = aSelectedNodesCollection[index];
                  ChildNode.Reposition(lHightLightedDropNode, NodePosition.Previous); //repositions the node above the current destination node
               }
               break;
         }

         // The highlight is cleared before the template is rebuilt, so the drop line no longer
         // shows once the nodes have moved.
         mTailInformationTreeDropHightLightDrawFilter.ClearDropHighlight();
         PopulateTailInformationTemplate();
      }

      private void TailInformationTree_DragOver(object sender, DragEventArgs e)
      {
         UltraTreeNode lHightLightedDropNode;

         //Get the point where the cursor was released
         Point releasePoint = mTailInformationTree.PointToClient(new Point(e.X, e.Y));

         // The cursor is converted from screen coordinates to tree-client coordinates because
         // GetNodeFromPoint works in tree-client coordinates.
         lHightLightedDropNode = mTailInformationTree.GetNodeFromPoint(releasePoint);

         if (lHightLightedDropNode == null) // If we are not over a valid node since we may be the start of the grid, simply return
         {
            // Setting the effect to None shows the no-drop cursor. Clearing the highlight stops a
            // stale target from being used if the drop happens here.
            e.Effect = DragDropEffects.None;
            mTailInformationTreeDropHightLightDrawFilter.ClearDropHighlight();
            return;
         }

         // Indicate the lHightLightedDropNode that we are dragging over so the appropriate line can be drawen by the drawfilter to indicate the drop location
         mTailInformationTreeDropHightLightDrawFilter.SetDropHighlightNode(lHightLightedDropNode, releasePoint);

         // Move matches the effect requested in SelectionDragStart, so the drop is accepted.
         e.Effect = DragDropEffects.Move;
      }

      /// <summary>
      /// Escape cancels the drag, so DragDrop never runs. The highlight has to be cleared here
      /// instead.
      /// </summary>
      private void TailInformationTree_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
      {
         if (e.EscapePressed)
         {
            e.Action = DragAction.Cancel;

            mTailInformationTreeDropHightLightDrawFilter.ClearDropHighlight();
         }
      }

      private void TailInformationTree_DropHightLightDrawFilterInvalidate(object sender, EventArgs e)
      {
         // The dropHighLightDrawFilter instance is requesting the tree to be Invalidated, since this happens when the drop line position changed
         mTailInformationTree.Invalidate();
      }

      /// <summary>
      /// Only the above and below positions are allowed, so a drop can reorder nodes but never nest
      /// one node under another. With the edge sensitivity set to half the node height, every point
      /// over a node falls into one of those two zones. For example, a 20-pixel node gets a
      /// sensitivity of 10.
      /// </summary>
      private void TailInformationTree_DropHightLightDrawFilterQueryStateAllowedForNode(object sender, UltraTreeDropHightLightDrawFilter.QueryStateAllowedForNodeEventArgs e)
      {
         e.StatesAllowed = DropLinePositionEnum.AboveNode | DropLinePositionEnum.BelowNode;
         mTailInformationTreeDropHightLightDrawFilter.EdgeSensitivity = e.Node.Bounds.Height/2;
      }

      /// <summary>
      /// Leaving the tree mid-drag clears the highlight so that no drop line is left drawn.
      /// </summary>
      private void TailInformationTree_DragLeave(object sender, EventArgs e)
      {
         mTailInformationTreeDropHightLightDrawFilter.ClearDropHighlight();
      }

      /// <summary>
      /// Checking or unchecking a node rebuilds the template text, keeping it in step with the
      /// tree.
      /// </summary>
      private void TailInformationTree_AfterCheck(object sender, NodeEventArgs e)
      {
         PopulateTailInformationTemplate();
      }

      private void mDrillHolesAtNotchRoundingRadiusLabel_Click(object sender, EventArgs e)
      {

      }

      private void mMachineMitreCutMinAngleEdit_ValueChanged(object sender, EventArgs e)
      {

      }

      private void mMachineMitreCutMaxAngleEdit_ValueChanged(object sender, EventArgs e)
      {

      }
	}
}
