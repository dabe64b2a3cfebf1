/*
 * Opens dialogs from the shared controls library as live forms and pumps the message loop with
 * Application.DoEvents so their load and layout handlers run. The tests then check each dialog's
 * contents and the placement of its controls through Layout.AssertLaidOut. Helpers find child
 * controls by type anywhere in the control tree or by name among direct children. They also build
 * a small two-row table for the grids to bind to and supply a plain option group for the options
 * form. Several tests drive a dialog as a user would, by clicking buttons or by invoking protected
 * click handlers through reflection, and then check the effect on the bound grid or data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.DatabaseAccess;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.DataContainers;
using TALLENEX.Shared.StruCad.Interfaces;
using Xunit;

namespace TALLENEX.Tests.Controls
{
    /// <summary>
    /// The part's dialogs open with their data under a display, and close again.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// Bare IOptionGroup with settable properties, so the options form can be fed a group built
        /// in the test.
        /// </summary>
        private class OptionGroup : IOptionGroup
        {
            public IList<IOption> IOptions { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public int SystemOptionGroupID { get; set; }
            public string NameKey { get; set; }
            public string DescriptionKey { get; set; }
            public int SortOrder { get; set; }
            public byte System { get; set; }
            public string IconKey { get; set; }
            public bool Show { get; set; }
        }

        /// <summary>
        /// Searches depth-first and tests each child before its own children, so the first match in
        /// control order wins. Returns null when nothing matches.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) return (T)child;
                T found = Find<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        private static Control[] Named(Control parent, params string[] names)
        {
            // Looks only among direct children. ControlCollection's string indexer gives null for
            // a name it does not find, so a missing name leaves a null in the array.
            return names.Select(name => parent.Controls[name]).ToArray();
        }

        private static void ShowAndClose(Form form)
        {
            using (form)
            {
                // Show is called even on a form the test has already shown, and DoEvents lets the
                // form become visible before the check.
                form.Show();
                Application.DoEvents();
                Assert.True(form.Visible);
                form.Close();
                // Pumps the close messages before the using block disposes the form.
                Application.DoEvents();
            }
        }

        private static DataTable MakeTable()
        {
            // Two columns and two rows. The grid tests depend on the column names Mark and Weight
            // and on there being exactly two columns.
            DataTable table = new DataTable("Parts");
            table.Columns.Add("Mark", typeof(string));
            table.Columns.Add("Weight", typeof(double));
            table.Rows.Add("A1", 12.5);
            table.Rows.Add("B2", 3.0);
            return table;
        }

        [Fact]
        public void AboutFormShowsItsDetails()
        {
            AboutForm form = new AboutForm(null);
            form.AddDetailsData("Version", "1.2.3");
            // The second entry reuses the key, and the assertions below expect only the first
            // value to be kept.
            form.AddDetailsData("Version", "ignored");
            form.Show();
            Application.DoEvents();
            ACUltraGrid grid = Find<ACUltraGrid>(form);
            Assert.Equal(1, grid.Rows.Count);
            Assert.Equal("1.2.3", grid.Rows[0].Cells["Value"].Text);
            Layout.AssertLaidOut(form, Named(form, "mGraphicBanner", "mSystemDetailsLabel", "mDetailsGrid", "mContactUsLabel",
                "mLicenseButton", "mSystemInformationButton", "mOKButton"));
            Assert.StartsWith("About", form.Text);
            ShowAndClose(form);
        }

        [Fact]
        public void BackupRestoreLaysOutItsControls()
        {
            // A default ConnectionContext is enough to build the form in Backup mode for the
            // layout checks.
            using (BackupRestore form = new BackupRestore(new ConnectionContext(), BackupRestore.Action.Backup))
            {
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form, Named(form, "mDirectoryLabel", "mDirectory", "mExistingBackupsLabel", "mBackupsView",
                    "mFilenameLabel", "mFileName", "mRefreshButton", "mOKButton", "mCancelButton"));
                Assert.NotEmpty(form.Text);
            }
        }

        [Fact]
        public void WizardLaysOutItsTabsAndButtons()
        {
            using (BaseWizardForm form = new BaseWizardForm())
            {
                // Two tabs give Next a tab after the first to move to.
                form.mTabControl.Tabs.AddRange(new[] { new UltraTab("First"), new UltraTab("Second") });
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form, form.mTabControl, form.mButtonHelp, form.mButtonPrevious, form.mButtonNext, form.mButtonFinish, form.mButtonCancel);
                Assert.NotEmpty(form.Text);
            }
        }

        [Fact]
        public void WizardNextIsEnabledAgainBackOnTheFirstTab()
        {
            using (BaseWizardForm form = new BaseWizardForm())
            {
                form.mTabControl.Tabs.AddRange(new[] { new UltraTab("First"), new UltraTab("Second") });
                form.Show();
                Application.DoEvents();
                // Sets the buttons for the current tab, which is the first, once the form is
                // shown.
                form.SetWizardButtons();
                // Next moves to the second tab, which is also the last, where Next is expected to
                // be disabled.
                form.mButtonNext.PerformClick();
                Assert.False(form.mButtonNext.Enabled);
                // Back on the first tab, Next is enabled again and Finish stays disabled.
                form.mButtonPrevious.PerformClick();
                Assert.True(form.mButtonNext.Enabled);
                Assert.False(form.mButtonFinish.Enabled);
            }
        }

        [Fact]
        public void ColumnMappingFormLaysOutTheColumnsAndButtons()
        {
            using (ACUltraGrid grid = new ACUltraGrid())
            {
                grid.DataSource = MakeTable();
                ACUltraTextBox mapping = new ACUltraTextBox();
                using (BaseColumnMappingForm form = new BaseColumnMappingForm(grid, ref mapping))
                {
                    form.Show();
                    Application.DoEvents();
                    Layout.AssertLaidOut(form, Named(form, "mGraphicBanner", "acUltraLabel1", "lstListBox", "btnAdd", "btnClear",
                        "txtMapping", "btnOK", "btnCancel"));
                    Assert.NotEmpty(form.Text);
                }
            }
        }

        [Fact]
        public void GridOptionsFormHidesTheUncheckedColumn()
        {
            using (UltraGrid grid = new UltraGrid())
            {
                grid.DataSource = MakeTable();
                GridOptionsForm form = new GridOptionsForm(grid);
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form);
                UltraTree tree = Find<UltraTree>(form);
                // Nodes under the first root are keyed by the band key, a plus sign and the column
                // key. Weight starts checked because the column is visible.
                UltraTreeNode node = tree.Nodes.First().Nodes.First(n => n.Key == grid.DisplayLayout.Bands[0].Key + "+Weight");
                Assert.Equal(CheckState.Checked, node.CheckedState);
                // Unchecking the node alone hides the column in the source grid; no OK click is
                // needed.
                node.CheckedState = CheckState.Unchecked;
                Assert.True(grid.DisplayLayout.Bands[0].Columns["Weight"].Hidden);
                ShowAndClose(form);
            }
        }

        [Fact]
        public void GridColumnsShowHideHidesAllColumns()
        {
            using (ACUltraGrid grid = new ACUltraGrid())
            {
                grid.DataSource = MakeTable();
                GridColumnsShowHide form = new GridColumnsShowHide(grid, false);
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form);
                ACUltraGrid list = Find<ACUltraGrid>(form);
                // The list has one row for each column of the bound table, Mark and Weight.
                Assert.Equal(2, list.Rows.Count);
                // Searches only the form's direct controls, so the button must sit directly on the
                // form.
                ACUltraButton hideAll = form.Controls.OfType<ACUltraButton>().First(b => b.Name == "mAllHideButton");
                hideAll.PerformClick();
                Assert.True(grid.DisplayLayout.Bands[0].Columns["Mark"].Hidden);
                Assert.True(grid.DisplayLayout.Bands[0].Columns["Weight"].Hidden);
                ShowAndClose(form);
            }
        }

        [Fact]
        public void GridSummaryDialogAddsTheTickedSummaries()
        {
            using (UltraGrid grid = new UltraGrid())
            {
                grid.DataSource = MakeTable();
                UltraGridColumn weight = grid.DisplayLayout.Bands[0].Columns["Weight"];
                GridSummaryDialog form = new GridSummaryDialog(weight);
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form);
                // Only the sum box is ticked, so only a sum summary is expected. Summary keys are
                // the column key followed by the summary kind, for example WeightSum.
                form.Controls.OfType<ACUltraCheckBox>().First(c => c.Name == "mSumCheckBox").Checked = true;
                form.Controls.OfType<ACUltraButton>().First(b => b.Name == "mOKButton").PerformClick();
                Assert.True(weight.Band.Summaries.Exists("WeightSum"));
                Assert.False(weight.Band.Summaries.Exists("WeightCount"));
                // OK closes and disposes the dialog, which is why the form is not wrapped in
                // using.
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void OptionsFormListsTheOptionsOfTheGroup()
        {
            // The options are listed out of sort order and one is hidden, to check that the grid
            // orders rows by SortOrder and leaves hidden options out.
            List<IOption> options = new List<IOption>
            {
                new Option { Label = "Second", Value = "2", SortOrder = 2, ControlType = 1 },
                new Option { Label = "First", Value = "1", SortOrder = 1, ControlType = 1 },
                new Option { Label = "Hidden", Value = "0", SortOrder = 0, Hidden = true, ControlType = 1 },
            };
            OptionGroup group = new OptionGroup { Name = "General", Description = "General settings", IOptions = options, IconKey = "Options" };

            Options form = new Options(new List<IOptionGroup> { group });
            form.Show();
            Application.DoEvents();
            ACUltraGrid grid = Find<ACUltraGrid>(form);
            // Three options minus the hidden one leaves two rows.
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal("First", grid.Rows[0].Cells["Label"].Text);
            Layout.AssertLaidOut(form, Named(form, "mGroupPicker", "mOptionsDisplayPanel", "mOKButton", "mCancelButton"));
            // The banner and the option grid sit inside the display panel, so the panel's own
            // layout is checked separately.
            Control panel = form.Controls["mOptionsDisplayPanel"];
            Layout.AssertLaidOut(panel, Named(panel, "mOptionsBanner", "mOptionGrid"));
            Assert.NotEmpty(form.Text);
            ShowAndClose(form);
        }


        [Fact]
        public void PrintPreviewFormShowsTheDocument()
        {
            using (UltraPrintDocument document = new UltraPrintDocument(null))
            {
                PrintPreviewForm form = new PrintPreviewForm(document);
                // The preview control must hold the same document instance that was passed to the
                // form.
                Assert.Same(document, form.PreviewControl.Document);
                form.Show();
                Application.DoEvents();
                Layout.AssertLaidOut(form, Named(form, "_BaseForm_Toolbars_Dock_Area_Top", "mThumbnailViewerPanel", "mMainPrintPreviewControl", "mStatusBar"));
                Assert.Equal("Print preview", form.Text);
                ShowAndClose(form);
            }
            // Mono's print status dialog can outlive the preview; it must not stay open for later tests.
            foreach (Form status in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Printing").ToList())
                status.Close();
        }

        [Fact]
        public void ColorPickerFormReturnsTheClickedColour()
        {
            using (ColorPickerForm form = new ColorPickerForm(new Point(10, 10)))
            {
                form.Show();
                Application.DoEvents();
                ACColorPicker picker = Find<ACColorPicker>(form);
                // The picker fills the form's client area exactly.
                Assert.Equal(picker.Size, form.ClientSize);
                Panel red = picker.Controls.OfType<Panel>().First(p => p.BackColor == Color.Red);
                // OnClick is protected on Control, so reflection calls it on the red swatch to
                // stand in for a click without mouse input.
                red.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(red, new object[] { EventArgs.Empty });
                Assert.Equal(Color.Red, form.SelectedColor);
                // One swatch click both records the colour and sets DialogResult to OK.
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void ColourLegendShowsEachStateBesideItsSwatch()
        {
            using (Form host = new Form())
            {
                // The legend is docked in a host form so that it has a size when its elements are
                // laid out.
                ColourLegend legend = new ColourLegend();
                legend.Dock = DockStyle.Fill;
                host.Controls.Add(legend);
                legend.PopulateObjectColours(new List<DisplayState> { new DisplayState("Checked in", Color.Green, true) }, true, false);
                host.Show();
                Application.DoEvents();
                // One state yields exactly one LegendElement, which Single checks.
                LegendElement element = legend.Controls.OfType<LegendElement>().Single();
                Layout.AssertLaidOut(element, Named(element, "mColourPanel", "mLegendLabel"));
            }
        }

        [Fact]
        public void ColourLegendHideAllExceptKeepsOnlyThePressedStateVisible()
        {
            // All three states start visible. The legend writes visibility back onto these same
            // objects, so the assertions read them directly.
            List<DisplayState> states = new List<DisplayState> { new DisplayState("Checked in", Color.Green, true), new DisplayState("Checked out", Color.Red, true), new DisplayState("Issued", Color.Blue, true) };
            using (ColourLegend legend = new ColourLegend())
            {
                // The legend is neither hosted nor shown; populating it is enough to create its
                // elements.
                legend.PopulateObjectColours(states, false, false);
                LegendElement pressed = legend.Controls.OfType<LegendElement>().ElementAt(1);
                // Invokes the private handler for a left click on the second element's colour
                // panel, which marks that state as the pressed one.
                pressed.GetType().GetMethod("ColourPanel_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(pressed, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });

                // HideAllExceptThis leaves only the pressed state visible, and ShowAllExceptThis
                // then inverts that, hiding only the pressed state.
                legend.ModifyLegendVisibility(TALLENEX.Shared.StruCad.Constants.MemberVisibility.enHideAllExceptThis);
                Assert.Equal(new[] { false, true, false }, states.Select(s => s.Visible));
                legend.ModifyLegendVisibility(TALLENEX.Shared.StruCad.Constants.MemberVisibility.enShowAllExceptThis);
                Assert.Equal(new[] { true, false, true }, states.Select(s => s.Visible));
            }
        }
    }
}
