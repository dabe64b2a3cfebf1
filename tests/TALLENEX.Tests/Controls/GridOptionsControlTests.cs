/*
 * Drives the grid options control against a real grid on a shown form and checks that each menu
 * command changes that grid. The test builds a two-row table, binds it to the grid, binds the
 * control to the grid, and then shows the form and pumps messages before it reads band 0. The
 * commands then run in turn on the same grid. Some run through a reflected click on their toolbar
 * tool and some through the control's checked-state setter. Each step leaves the grid in the state
 * the next one starts from.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using TALLENEX.Shared.Controls;
using Xunit;

namespace TALLENEX.Tests.Controls
{
    /// <summary>
    /// The commands of the grid options menu act on the grid it is bound to.
    /// </summary>
    public class GridOptionsControlTests
    {
        /// <summary>
        /// Toolbar tools have no public way to raise a click, so the non-public OnClicked of
        /// ToolBase is called by reflection on the tool found under the given key.
        /// </summary>
        private static void Click(ACGridOptionsControl options, string key)
        {
            ToolBase tool = options.ToolbarsManager.Tools[key];
            typeof(ToolBase).GetMethod("OnClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);
        }

        [Fact]
        public void CommandsActOnTheBoundGrid()
        {
            DataTable table = new DataTable("Parts");
            table.Columns.Add("Mark", typeof(string));
            table.Columns.Add("Weight", typeof(double));
            table.Rows.Add("A1", 12.5);
            table.Rows.Add("B2", 3.0);

            using (Form host = new Form())
            {
                ACUltraGrid grid = new ACUltraGrid();
                grid.Name = "PartsGrid";
                ACGridOptionsControl options = new ACGridOptionsControl();
                host.Controls.Add(grid);
                host.Controls.Add(options);
                grid.DataSource = table;
                options.BoundGrid = grid;
                host.Show();
                Application.DoEvents();
                // Band 0 is read only after the form is shown and DoEvents has run, so by then the
                // grid has bound the table.
                UltraGridBand band = grid.DisplayLayout.Bands[0];
                Assert.All(options.ToolbarsManager.Tools, tool => Assert.False(string.IsNullOrEmpty(tool.SharedProps.Caption), tool.Key + " has no caption"));

                Click(options, "SelectAll");
                Assert.Equal(2, grid.Selected.Rows.Count);

                bool copied = false;
                options.CopyShortcutDetected += delegate { copied = true; };
                Click(options, "CopyToClipboard");
                Assert.True(copied);
                // The copied text holds tab-separated cells, so the first row reads "A1", a tab,
                // then "12.5".
                Assert.Contains("A1\t12.5", Clipboard.GetText());

                options.SetToolChecked("GroupBy", true);
                Assert.False(grid.DisplayLayout.GroupByBox.Hidden);
                options.SetToolChecked("GroupBy", false);
                Assert.True(grid.DisplayLayout.GroupByBox.Hidden);

                options.SetToolChecked("FilterColumns", true);
                Assert.True(options.FilterColumnsEnabled);
                Assert.Equal(DefaultableBoolean.True, band.Columns["Weight"].AllowRowFiltering);

                // The auto-fit style is set to None first, so the checked tool must change it to
                // ResizeAllColumns rather than find it already set.
                grid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
                options.SetToolChecked("AutoFitColumns", true);
                Assert.Equal(AutoFitStyle.ResizeAllColumns, grid.DisplayLayout.AutoFitStyle);

                // A new GUID in the file name keeps each run's layout file apart. The name has no
                // directory, so the file goes in the current directory.
                string layout = "GridOptionsControlTests" + Guid.NewGuid().ToString("N") + ".layout";
                options.SaveGridLayout(layout);
                band.Columns["Weight"].Hidden = true;
                // Weight is hidden after the save, so its showing again proves the load restored
                // the saved layout. A name that was never saved makes LoadGridLayout return false.
                Assert.True(options.LoadGridLayout(layout));
                Assert.False(grid.DisplayLayout.Bands[0].Columns["Weight"].Hidden);
                Assert.False(options.LoadGridLayout("missing" + layout));
            }
        }
    }
}
