/*
 * Shows a list of option groups for editing, with a group picker, a banner and an options grid.
 * The list, an optional lookup table and a starting group ID are set by a constructor, and the
 * list is read again on every refresh. At load the picker is filled with group IDs and names. The
 * starting group's description goes into the banner, and its visible options are bound to the
 * grid, each row getting a cell editor chosen from its control type. When the picker changes, the
 * banner and grid are rebuilt for the new group. Clicks on grid buttons and on image cells are
 * passed on to subscribers through OptionButtonPressed.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using TALLENEX.Shared.Controls.Forms;
using Infragistics.Win.UltraWinGrid;
using System.Drawing;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.StruCad.Interfaces;
using System.Text;
using System.Reflection;

namespace TALLENEX.Shared.Controls
{
  public partial class Options : BaseForm
  {
    /// <summary>
    /// Created by every public constructor; the private constructor leaves it null.
    /// </summary>
    private ToolTipContextHelperForGrid mToolTipContextHelperForGrid = null ;

    /// <summary>
    /// The groups being edited. PopulateOptions changes their labels and values in place, so
    /// callers see those edits. Load skips all group work when this is null, but other methods
    /// index into it without a null check.
    /// </summary>
    private List<IOptionGroup> mCurrentOptionsData = null ;

    /// <summary>
    /// Keyed by IOption.LookupName. When null, combo box and value list options get no items and no
    /// default value.
    /// </summary>
    private Dictionary<string, ILookup> mCurrentLookups = null ;

    /// <summary>
    /// Group ID shown when the form loads. It defaults to General when the constructor is not given
    /// one.
    /// </summary>
    private SystemOptionGroupIdentifiers mCurrentOptionGroupSelected = SystemOptionGroupIdentifiers.General ;

    /// <summary>
    /// With no options list, Load only sets the banner images and never fills the picker or the
    /// grid.
    /// </summary>
    private Options()
    {
      InitializeComponent() ;
    }

    public Options(List<IOptionGroup> optionsData)
    {
      InitializeComponent() ;

      mCurrentOptionsData = optionsData ;

      // Must follow InitializeComponent, because mOptionGrid is created there.
      mToolTipContextHelperForGrid = new ToolTipContextHelperForGrid(mOptionGrid, mToolTipManager) ;
    }

    public Options(List<IOptionGroup> optionsData, Dictionary<string, ILookup> lookups)
    {
      InitializeComponent() ;

      mCurrentOptionsData = optionsData ;

      mCurrentLookups = lookups ;

      mToolTipContextHelperForGrid = new ToolTipContextHelperForGrid(mOptionGrid, mToolTipManager) ;
    }

    public Options(List<IOptionGroup> optionsData, SystemOptionGroupIdentifiers selectedGroup)
    {
      InitializeComponent() ;

      mCurrentOptionGroupSelected = selectedGroup ;

      mCurrentOptionsData = optionsData ;

      mToolTipContextHelperForGrid = new ToolTipContextHelperForGrid(mOptionGrid, mToolTipManager) ;
    }

    public Options(List<IOptionGroup> optionsData, 
                    Dictionary<string, ILookup> lookups, 
                    SystemOptionGroupIdentifiers selectedGroup)
    {
      InitializeComponent() ;

      mCurrentOptionGroupSelected = selectedGroup ;

      mCurrentOptionsData = optionsData ;

      mCurrentLookups = lookups ;

      mToolTipContextHelperForGrid = new ToolTipContextHelperForGrid(mOptionGrid, mToolTipManager) ;
    }

    #region Public Events
    /// <summary>
    /// Raised with a lookup name or a cell's text, the button position (Primary or Secondary) and
    /// the grid row. It is raised only when a subscriber exists.
    /// </summary>
    public event OptionButtonEventHandler OptionButtonPressed ;
    #endregion

    #region Private Methods
    /// <summary>
    /// Dictionary.Add throws if two groups share a SystemOptionGroupID, so group IDs must be
    /// unique.
    /// </summary>
    private void PopulateOptionGroup()
    {
      Dictionary<int, string> groupNames = new Dictionary<int, string>() ;

      foreach (IOptionGroup group in mCurrentOptionsData)
      {
        groupNames.Add(group.SystemOptionGroupID, group.Name) ;
      }

      mGroupPicker.PopulateGroups(groupNames) ;

      // The banner first shows the General group. Load then replaces it with the selected group's
      // description.
      if (mCurrentOptionsData.Count > 0)
      {
        PopulateGroupDescription(FindIndexFromGroup((int)SystemOptionGroupIdentifiers.General)) ;
      }
    }

    /// <summary>
    /// An empty description leaves the banner exactly as it was, with its old text, icon and
    /// images. The Black and Blue schemes share the blue text colour. A scheme other than the four
    /// tested keeps the previous text colour and right panel image.
    /// </summary>
    private void PopulateGroupDescription(int index)
    {
      string description = mCurrentOptionsData[index].Description ;

      if (description != string.Empty)
      {
        if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black 
            || Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue)
        {
          mOptionsBanner.TextColor = UserInterface.DefaultBlueTextColour ;

          mOptionsBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.BlueRightPanel) ;
        }
        else if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Silver)
        {
          mOptionsBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.SilverRightPanel) ;
          mOptionsBanner.TextColor = Color.Black;
        }
        else if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Aqua)
        {
          mOptionsBanner.RightPanelImage = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.AquaRightPanel) ;
          mOptionsBanner.TextColor = Color.Black ;
        }

        // The icon key is joined with the large-image suffix to choose the big version of the
        // group icon.
        mOptionsBanner.IconImage = 
          SystemImageHandler.GetImage(mCurrentOptionsData[index].IconKey + SystemImageHandler.LargeImage) ;

        mOptionsBanner.LabelValue = description ;
      }
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Returns a new list holding every option of the group, hidden ones included. An unknown ID
    /// falls back to the first group, and the call throws when there are no groups.
    /// </summary>
    public List<IOption> FindOptionsFromGroup(int optionGroup)
    {
      return mCurrentOptionsData[FindIndexFromGroup(optionGroup)].IOptions.ToList() ;
    }

    /// <summary>
    /// Linear search that returns the list position, not the ID. For example, with group IDs [3, 1,
    /// 5], ID 5 gives 2. An ID that is not found fires a debug assertion and returns 0, so release
    /// builds quietly use the first group.
    /// </summary>
    public int FindIndexFromGroup(int optionGroup)
    {
      int count = 0 ;

      foreach (IOptionGroup group in mCurrentOptionsData)
      {
        if (group.SystemOptionGroupID == optionGroup)
        {
          return count ;
        }

        count++ ;
      }

      System.Diagnostics.Debug.Assert(false, "System option group ID not found") ;

      return 0 ;
    }
    #endregion

    #region Event Handlers
    private void Options_Load(object sender, EventArgs e)
    {
      // Set the banner images
      mOptionsBanner.BackgroundImageBlue = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.BlueGradientBanner) ;
      
      mOptionsBanner.BackgroundImageBlack = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.BlackGradientBanner) ;
        
      mOptionsBanner.BackgroundImageSilver = SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.SilverGradientBanner) ;

      mOptionsBanner.BackgroundImageLayout = ImageLayout.Tile ;

      // The picker's active index is set straight from the group ID, so the code treats picker
      // indexes and group IDs as the same numbers.
      if (mCurrentOptionsData != null)
      {
        // Fill the group picker with group names
        PopulateOptionGroup() ;

        // We would like to call this 1st time without index changed (nothing selected)
        PopulateOptions(FindIndexFromGroup((int)mCurrentOptionGroupSelected));
                
        // Select the group node to be displayed
        mGroupPicker.ActiveIndex = ((int)mCurrentOptionGroupSelected) ;
                
        // Fill the banner with the description of this option group
        PopulateGroupDescription(FindIndexFromGroup((int)mCurrentOptionGroupSelected)) ;

        // Fill the options grid with appropriate options
        PopulateOptions(FindIndexFromGroup((int)mCurrentOptionGroupSelected)) ;
      }

      // This is wired only after the initial selection, so setting ActiveIndex above cannot start
      // the handler. That is why the banner and grid are filled explicitly first.
      mGroupPicker.GroupChangedEvent += new GroupChangedEventHandler(GroupPicker_mGroupChangedEvent) ;
    }

    /// <summary>
    /// An ActiveIndex of -1 means nothing is selected, which is the designer's starting value, so
    /// nothing is refreshed. Any other index is passed on as a group ID.
    /// </summary>
    void GroupPicker_mGroupChangedEvent(object sender, EventArgs e)
    {
      if (mGroupPicker.ActiveIndex >= 0)
      {
        PopulateGroupDescription(FindIndexFromGroup(mGroupPicker.ActiveIndex)) ;

        PopulateOptions(FindIndexFromGroup(mGroupPicker.ActiveIndex)) ;
      }
    }

    /// <summary>
    /// Makes cell borders transparent and hides the column headers, so the grid reads as a plain
    /// label/value list.
    /// </summary>
    private void OptionGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
    {
      e.Layout.Override.CellAppearance.BorderAlpha = Alpha.Transparent ;

      e.Layout.Bands[0].ColHeadersVisible = false ;
    }

    /// <summary>
    /// Passed to every cell editor built in PopulateOptions. Only ACUltraTextBox senders open a
    /// file dialog; button clicks from other editors are ignored here.
    /// </summary>
    private void Options_EditorButtonClick(object sender, EditorButtonEventArgs e)
    {
      ACUltraTextBox aCUltraTextBox = sender as ACUltraTextBox ;

      if (aCUltraTextBox != null)
      {
        aCUltraTextBox.LaunchFileDialog() ;
      }
    }

    /// <summary>
    /// Cells tagged with the secondary container key report their own text, which PopulateOptions
    /// sets to the ellipsis caption. All other cells report the row's LookupName instead, and a
    /// missing or empty name raises nothing.
    /// </summary>
    private void OptionGrid_ClickCellButton(object sender, CellEventArgs e)
    {
      if (e.Cell.Tag != null && e.Cell.Tag.ToString() == OptionColumns.SecondaryControlContainerColumnKey)
      {
        if (OptionButtonPressed != null)
        {
          OptionButtonPressed(
            this, 
            new OptionButtonClickedEventArgs(
              e.Cell.Text, 
              OptionButtonClickedEventArgs.ControlPosition.Secondary,
              e.Cell.Row)) ;
        }
      }
      else
      {
        if (e.Cell.Row.Cells[OptionColumns.LookupNameColumnKey].Value != null)
        {
          string lookupName = e.Cell.Row.Cells[OptionColumns.LookupNameColumnKey].Value.ToString() ;

          if (!string.IsNullOrEmpty(lookupName))
          {
            if (OptionButtonPressed != null)
            {
              OptionButtonPressed(
                this, 
                new OptionButtonClickedEventArgs(
                  lookupName, 
                  OptionButtonClickedEventArgs.ControlPosition.Primary,
                  e.Cell.Row)) ;
            }
          }
        }
      }
    }

    /// <summary>
    /// Only image-style cells raise the event, and only while the picker's active index equals 6.
    /// </summary>
    private void mOptionGrid_ClickCell(object sender, ClickCellEventArgs e)
    {
      if (e.Cell.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.Image)
      {
        if (mGroupPicker.ActiveIndex == 6 && OptionButtonPressed != null)
        {
          OptionButtonPressed(
            this, 
            new OptionButtonClickedEventArgs(
              e.Cell.Text, 
              OptionButtonClickedEventArgs.ControlPosition.Primary,
              e.Cell.Row)) ;
        }
      }
    }
    #endregion

    /// <summary>
    /// Picks the blue header image for the Blue and Black schemes and the silver one otherwise. Any
    /// failure while reading the embedded resource is swallowed, and null is returned.
    /// </summary>
    private static Image GetHeaderImage()
    {
      Image headerImage = null ;

      try
      {
        if (GetColorSchemeBlue())
        {
          headerImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.OptionsHeaderBlue.png")) ;
        }
        else
        {
          headerImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.OptionsHeaderSilver.png")) ;
        }
      }
      catch
      {
      }

      return headerImage;
    }

    private static bool GetColorSchemeBlue()
    {
      return Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue || Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black;
    }

    #region Custom Grid Stuff
    /// <summary>
    /// An index out of range, or a group with null IOptions, leaves the grid unchanged. Hidden
    /// options are dropped and the rest are sorted by SortOrder. The row loop below runs this same
    /// query again and assumes it yields the rows in the bound order, so rowsIndex matches each
    /// option to its grid row.
    /// </summary>
    public void PopulateOptions(int groupIndex)
    {
      if(groupIndex >= 0 && groupIndex < mCurrentOptionsData.Count)
      {
        if (mCurrentOptionsData[groupIndex].IOptions != null)
        {
          Image headerImage = GetHeaderImage();

          IOrderedEnumerable<IOption> iOrderSystemOptions = mCurrentOptionsData[groupIndex].IOptions
                                                                .Where(options => !options.Hidden)
                                                                .OrderBy(options => options.SortOrder);

          List<IOption> systemOptions = iOrderSystemOptions.ToList() ;

          // Labels are indented before binding, so the grid shows the hierarchy.
          InsertIndents(systemOptions) ;

          // The DataSource is cleared first so that binding a new list always rebuilds the rows
          // and columns.
          mOptionGrid.DataSource = null ;

          mOptionGrid.DataSource = systemOptions ;

          // SetupGrid has to run after binding, because it configures the columns the binding
          // creates.
          SetupGrid() ;

          int rowsIndex = 0 ;

          foreach (IOption option in iOrderSystemOptions)
          {
            ICellEditor cellEditorPrimary = null;

            ICellEditor cellEditor = CellEditorFormatSelector.GetCellEditor(option.ControlType, headerImage, Options_EditorButtonClick); 

            // Only a positive SecondaryControlType gets a second editor, stored in
            // cellEditorPrimary, for the secondary container column.
            if (option.SecondaryControlType > 0)
            {
              cellEditorPrimary = CellEditorFormatSelector.GetCellEditor(option.SecondaryControlType, headerImage , Options_EditorButtonClick); 
            }

            if (option.ControlType == (int)ControlTypes.ReadOnly)
            {
              mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.ValueColumnKey].Activation = Activation.Disabled ;
            }

            #region LookupTypes
            if (option.ControlType == (int)ControlTypes.ValueList
              || option.ControlType == (int)ControlTypes.ComboBox)
            {
              if(mCurrentLookups != null && mCurrentLookups.ContainsKey(option.LookupName))
              {
                ILookup lookup = mCurrentLookups[option.LookupName];

                if (option.ControlType == (int)ControlTypes.ComboBox)
                {
                  ((ACUltraCombo)cellEditor).DataSource = lookup.LookupValues ;

                  // If the first lookup value has an empty Description, the drop-down shows only
                  // the Name column. Otherwise it shows Name and Description.
                  if (lookup.LookupValues.Count > 0
                    && string.IsNullOrEmpty(lookup.LookupValues[0].Description))
                  {
                    HideOptionColumns((UltraGridBase)cellEditor, new List<string>(){LookupValueColumns.NameColumnKey}) ;
                  }
                  else
                  {
                    HideOptionColumns((UltraGridBase)cellEditor, new List<string>(){LookupValueColumns.NameColumnKey, LookupValueColumns.DescriptionColumnKey}) ;
                  }
                }
                else if (option.ControlType == (int)ControlTypes.ValueList)
                {
                  // Each item stores LookupValueKey as its value and shows Name. The cell then
                  // becomes a drop-down list limited to these items.
                  ValueList valueListCollection = new ValueList() ;

                  foreach (ILookupValue lookupValue in lookup.LookupValues)
                  {
                    valueListCollection.ValueListItems.Add(lookupValue.LookupValueKey, lookupValue.Name) ;
                  }

                  mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.ValueColumnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList ;
                  mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.ValueColumnKey].ValueList = valueListCollection ;
                }

                // An empty value takes the lookup's default key. This writes into the option
                // itself, not just into the grid.
                if (String.IsNullOrEmpty(option.Value))
                {
                  option.Value = SetDefaultOptionValue(lookup.LookupValues) ;
                }
              }
            }
            #endregion

            cellEditor.CreateColumnCellEditor(mOptionGrid.Rows[rowsIndex], OptionColumns.ValueColumnKey);
            // The value tag makes OptionGrid_ClickCellButton use the LookupName branch for this
            // cell.
            mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.ValueColumnKey].Tag = OptionColumns.ValueColumnKey;

            if (cellEditorPrimary != null)
            {
              cellEditorPrimary.CreateColumnCellEditor(mOptionGrid.Rows[rowsIndex], OptionColumns.SecondaryControlContainerColumnKey);
              // The secondary cell shows the ellipsis caption, and OptionGrid_ClickCellButton
              // reports that text.
              mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.SecondaryControlContainerColumnKey].Value = StruCadSystemStrings.EllipsisCaption;
              mOptionGrid.Rows[rowsIndex].Cells[OptionColumns.SecondaryControlContainerColumnKey].Tag = OptionColumns.SecondaryControlContainerColumnKey;
            }

            ToolTipContextHelperForGrid.PrepareCellTipInfoImage(mOptionGrid.Rows[rowsIndex], SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.ResizeOptionGrid));

            SetLabelFontSize(mOptionGrid.Rows[rowsIndex]);

            rowsIndex ++;
          }

          // Deactivates the first row so no row appears active when the grid first shows.
          if (mOptionGrid.Rows.Count > 0)
          {
            mOptionGrid.Rows[0].Activated = false ;
          }
        }
      }
    }

    /// <summary>
    /// The font cell must hold a string of digits, such as "12", which sets the label to 12 points.
    /// Values that are not strings, or do not parse, leave the font unchanged.
    /// </summary>
    private void SetLabelFontSize(UltraGridRow row)
    {
      if (row.Cells[OptionColumns.FontColumnKey].Value != null)
      {
        int fontSize = 0 ;

        if(int.TryParse(row.Cells[OptionColumns.FontColumnKey].Value as string, out fontSize))
        {
          row.Cells[OptionColumns.LabelColumnKey].Appearance.FontData.SizeInPoints = fontSize ;
        }
      }
    }

    /// <summary>
    /// Shows only the five layout columns in fixed positions. The two margin columns, the label
    /// column and the secondary column get locked widths, so ResizeAllColumns gives the leftover
    /// width to the Value column.
    /// </summary>
    private void SetupGrid()
    {
      mOptionGrid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree ;

      HideOptionColumns(mOptionGrid, new List<string>() { OptionColumns.LeftMarginColumnKey, OptionColumns.LabelColumnKey, OptionColumns.ValueColumnKey, OptionColumns.SecondaryControlContainerColumnKey, OptionColumns.RightMarginColumnKey }) ;

      mOptionGrid.DisplayLayout.Override.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVista ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.ValueColumnKey].ButtonDisplayStyle = ButtonDisplayStyle.Always ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.SecondaryControlContainerColumnKey].ButtonDisplayStyle = ButtonDisplayStyle.Always ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LeftMarginColumnKey].Header.VisiblePosition = OptionColumns.LeftMarginColumnPosition ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LabelColumnKey].Header.VisiblePosition = OptionColumns.LabelColumnPosition ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.ValueColumnKey].Header.VisiblePosition = OptionColumns.ValueColumnPosition ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.SecondaryControlContainerColumnKey].Header.VisiblePosition = OptionColumns.SecondaryControlContainerColumnPosition ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.RightMarginColumnKey].Header.VisiblePosition = OptionColumns.RightMarginColumnPosition ;

      mOptionGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns ;

      mOptionGrid.DisplayLayout.Bands[0].Override.AllowAddNew = AllowAddNew.No ;

      mOptionGrid.DisplayLayout.Bands[0].Override.AllowDelete = DefaultableBoolean.False ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LabelColumnKey].CellActivation = Activation.Disabled ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.SecondaryControlContainerColumnKey].CellActivation = Activation.Disabled ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LeftMarginColumnKey].CellActivation = Activation.NoEdit ;

      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.RightMarginColumnKey].CellActivation = Activation.NoEdit ;

      mOptionGrid.DisplayLayout.Bands[0].Override.CellClickAction = CellClickAction.EditAndSelectText ;

      // A cleared value is stored as an empty string instead of null.
      mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.ValueColumnKey].Nullable = Infragistics.Win.UltraWinGrid.Nullable.EmptyString ;

      mOptionGrid.DrawFilter = new NoFocusRect() ;

      LockColumnWidth(mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LeftMarginColumnKey], OptionColumns.MarginWidth) ;

      LockColumnWidth(mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.SecondaryControlContainerColumnKey], OptionColumns.SecondaryControlContainerColumnWidth) ;

      LockColumnWidth(mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.LabelColumnKey], OptionColumns.LabelColumnWidth) ;

      LockColumnWidth(mOptionGrid.DisplayLayout.Bands[0].Columns[OptionColumns.RightMarginColumnKey], OptionColumns.MarginWidth) ;
    }

    /// <summary>
    /// This concatenates spaces to the start of our labels to reflect option hierarchy in our options dialog
    /// Each indent level prepends four spaces
    /// </summary>
    /// <param name="systemOptions">List of options</param>
    private void InsertIndents(List<IOption> systemOptions)
    {
      // Labels that already start with a space are skipped, so returning to a group does not
      // indent it twice. For example, Indent 2 with "Units" becomes eight spaces followed by
      // "Units". A label that naturally starts with a space is never indented.
      foreach (IOption option in systemOptions)
      {
        if (option.Indent > 0 && !option.Label.StartsWith(" "))
        {
          StringBuilder indents = new StringBuilder() ;

          for (int i = 0; i < option.Indent; i++ )
          {
            indents.Append(@"    ") ;
          }

          option.Label = indents.ToString() + option.Label ;
        }
      }
    }

    /// <summary>
    /// Simply returns the default lookup value
    /// </summary>
    private string SetDefaultOptionValue(List<ILookupValue> lookUpValues)
    {
      // The last value with Default greater than zero wins. For example, with Default flags [0, 1,
      // 1], the third key is returned. If none is flagged, the result is an empty string.
      string defaultValue = string.Empty;

      foreach(ILookupValue value in lookUpValues)
      {
        if(value.Default > 0)
        {
          defaultValue = value.LookupValueKey.ToString();
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// The list names the columns to keep visible, and every other column in band 0 is hidden.
    /// Column headers are hidden too.
    /// </summary>
    private void HideOptionColumns(UltraGridBase baseControl, List<string> visibleColumns)
    {
      if(baseControl != null && visibleColumns != null)
      {
        baseControl.DisplayLayout.Bands[0].ColHeadersVisible = false ;

        foreach (UltraGridColumn column in baseControl.DisplayLayout.Bands[0].Columns)
        {
          baseControl.DisplayLayout.Bands[0].Columns[column.Key].Hidden = visibleColumns.Contains(column.Key) == false ;
        }
      }
    }

    /// <summary>
    /// Setting Width, MinWidth and MaxWidth to the same value and locking it stops both users and
    /// auto-fit from resizing the column.
    /// </summary>
    private void LockColumnWidth(UltraGridColumn column, int width)
    {
      if(column != null)
      {
        column.Width = width ;

        column.LockedWidth = true ;

        column.MaxWidth = width ;

        column.MinWidth = width ;
      }
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      // A new delegate with the same target and method matches the one added in Load, so this
      // removes it. If Load never ran, the removal does nothing.
      mGroupPicker.GroupChangedEvent -= new GroupChangedEventHandler(GroupPicker_mGroupChangedEvent) ;

      if (disposing && components != null)
      {
        components.Dispose() ;
      }

      base.Dispose(disposing) ;
    }
  }
}
