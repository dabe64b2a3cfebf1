// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid): grid enumerations.
// Each starts with Default, the "not set" value that lets a band or column fall back to the layout's setting.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    public enum Activation { AllowEdit, NoEdit, Disabled }

    public enum AllowAddNew { Default, No }

    public enum AllowColMoving { Default, NotAllowed }

    public enum AllowColSizing { Default, None, Free }

    public enum AllowColSwapping { Default, NotAllowed }

    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }

    public enum CellClickAction { Default, EditAndSelectText, RowSelect }

    public enum ColumnStyle { Default, Button, CheckBox, Color, DropDownList, Image }

    public enum GridRowType { DataRow }

    public enum HeaderClickAction { Default, SortSingle, SortMulti }

    public enum HeaderPlacement { Default, FixedOnTop, OncePerGroupedRowIsland }

    public enum Nullable { Automatic, EmptyString }

    public enum RowSizing { Default, Fixed, AutoFree }

    public enum ScrollBounds { Default, ScrollToFill }

    public enum ScrollStyle { Default, Immediate }

    public enum Scrollbars { Default, Vertical }

    public enum SelectType { Default, None, Single, Extended }

    public enum TabNavigation { NextCell, NextControl, NextControlOnLastCell, NextRow }

    public enum ViewStyle { MultiBand, SingleBand }

    public enum ViewStyleBand { Vertical, OutlookGroupBy }

    public enum AllowRowSummaries { Default, False, True }

    public enum RowFilterMode { Default, AllRowsInBand }

    public enum ExcludeFromColumnChooser { Default, True }

    public enum MergedCellStyle { Default, Never, Always }

    public enum MergedCellEvaluationType { Default, MergeSameText, MergeSameTextAndPreviousRowsAreSame }

    public enum MergedCellContentArea { Default, VisibleRect }

    public enum SummaryType { Average, Count, Formula, Maximum, Minimum, Sum }

    public enum SummaryPosition { Default, UseSummaryPositionColumn }

    public enum UltraComboStyle { DropDown, DropDownList }

    public enum ButtonDisplayStyle { Default, Always }

    public enum CellDisplayStyle { Default, FullEditorDisplay }

    /// <summary>
    /// Internal here and lacking a Disabled value, whereas the library's SortIndicator is public,
    /// includes Disabled, and is exposed publicly on UltraGridColumn.
    /// </summary>
    internal enum SortIndicator { None, Ascending, Descending }

    /// <summary>Which parts of a layout Save and Load carry.</summary>
    [Flags]
    public enum PropertyCategories
    {
        ColumnFilters = 1,
        All = -1,
    }
}
