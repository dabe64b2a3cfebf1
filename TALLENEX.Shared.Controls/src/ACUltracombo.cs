/*
 * An Infragistics grid-style combo that adds column-header localisation, an optional column-picker
 * button, a full-width drop-down and a right-click hook to the hosting BaseForm.
 * InitializeComponent wires BeforeDropDown, Click and InitializeLayout, and the constructor adds
 * EditorButtonClick. When the layout initialises, the handler first scans visible columns for
 * header tags without translations and writes any findings to a temporary file. It then calls
 * LocaliseColumnHeader, which raises the Before and After events around each caption change.
 * CreateColumnCellEditor turns the combo into a list-only lookup editor and attaches it to one
 * cell of a host grid row.
 */
using System;
using System.ComponentModel;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Controls.Forms;
using Infragistics.Win.Misc;
using System.IO;
using TALLENEX.Shared.StruCad.Constants;
using Infragistics.Win.UltraWinEditors;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraCombo : UltraCombo, ICellEditor
    {
        /// <summary>
        /// Key of the column-picker editor button. EditorButton_Click matches on it to tell that
        /// button apart from any other editor button.
        /// </summary>
        private static readonly string ShowColumnPickerKey = "ShowColumnPicker";

        /// <summary>
        /// Starts empty rather than null. Nothing in this class reads it.
        /// </summary>
        private string mBindingColumnName = string.Empty;

        private bool mbShowColumnBrowser = false;

        /// <summary>
        /// Read in BeforeDropDown each time the list opens, so a change takes effect on the next
        /// drop-down with no other refresh.
        /// </summary>
        private bool mbDropDownFullWidth = false;

        private System.ComponentModel.IContainer components = null;

        public ACUltraCombo()
        {            
            this.InitializeComponent();

            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

            // This handler responds to the button that ShowColumnBrowser adds to ButtonsRight.
            this.EditorButtonClick += new EditorButtonEventHandler(EditorButton_Click);
        }

        [Category("Custom"), Description("The column from the datasource that this control should bind to"), Browsable(true)]
        public string BindingColumnName
        {
            get { return this.mBindingColumnName; }
            set { this.mBindingColumnName = value; }
        }

        [Category("Custom"), Description("Allows the launch of the column picker from an additional button to control the columns displayed"), Browsable(true)]
        public bool ShowColumnBrowser
        {
            get { return this.mbShowColumnBrowser; }
            set
            {
                this.mbShowColumnBrowser = value;
                // Removes every right-side button, not only the picker, whenever the property is
                // set, even to false. Because the clear runs first, setting true twice still
                // leaves exactly one picker button.
                this.ButtonsRight.Clear();
                if (this.mbShowColumnBrowser)
                {
                    EditorButton button = new EditorButton(ShowColumnPickerKey);
                    // The caption comes from the shared string table rather than being fixed here.
                    button.Text = StruCadSystemStrings.ShortColumnsCaption;
                    this.ButtonsRight.Add(button);
                }
            }
        }

        [Category("Custom"), Description("Sets the drop down width to the full run-time width of the control"), Browsable(true)]
        public bool DropFullWidth
        {
            get { return this.mbDropDownFullWidth; }
            set { this.mbDropDownFullWidth = value; }
        }

        /// <summary>
        /// Both events are raised per column from LocaliseColumnHeader. A Before handler can set
        /// SkipLocalisation to keep the existing caption, and the After event fires either way.
        /// </summary>
        public event BeforeColumnHeaderLocalisationEventHandler BeforeColumnHeaderLocalisation;
        public event AfterColumnHeaderLocalisationEventHandler AfterColumnHeaderLocalisation;
        public void LocaliseColumnHeader()
        {
            // Skipped at design time, so the designer keeps its captions and no string lookups run
            // there.
            if (DesignMode == false)
            {
                foreach (UltraGridBand band in this.DisplayLayout.Bands)
                {
                    foreach (UltraGridColumn column in band.Columns)
                    {
                        // Columns with a null or empty key raise neither event and keep their
                        // caption.
                        if (string.IsNullOrEmpty(column.Key) == false)
                        {
                            BeforeColumnLocalisationEventArgs eventArgs = new BeforeColumnLocalisationEventArgs(column);
                            if (this.BeforeColumnHeaderLocalisation != null)
                            {
                                this.BeforeColumnHeaderLocalisation(this, eventArgs);
                            }

                            if (eventArgs.SkipLocalisation == false)
                                {
                                // Builds the lookup key from the column key: percent signs become
                                // "Percent", spaces are removed and "Caption" is appended. For
                                // example, the key "Margin %" becomes "Margin Percent", then
                                // "MarginPercent", and is looked up as "MarginPercentCaption".
                                column.Header.Caption = SystemStringHandler.GetString(column.Key.Replace("%","Percent").Replace(" ", "") + "Caption");
                                string percentString = string.Empty;
                                if (string.IsNullOrEmpty(percentString) == false)
                                {
                                    column.Header.Caption = column.Header.Caption + " (" + percentString + ")";
                                }
                            }

                            if (this.AfterColumnHeaderLocalisation != null)
                            {
                                this.AfterColumnHeaderLocalisation(this, new AfterColumnLocalisationEventArgs(column));
                            }
                        }
                    }
                }
            }
        }

        private void EditorButton_Click(object sender, EditorButtonEventArgs e)
        {
            if (e.Button.Key == ShowColumnPickerKey)
            {
                // The picker dialog is opened only when a data source is set.
                if (this.DataSource != null)
                {
                    // ShowDialog blocks until the picker closes, and then the using block disposes
                    // it.
                    using (GridColumnsShowHide grid = new GridColumnsShowHide(this, false))
                    {
                        grid.ShowDialog();
                    }
                }
            }
        }

        private void ACUltraCombo_BeforeDropDown(object sender, CancelEventArgs e)
        {
            if (this.mbDropDownFullWidth)
            {
                // Matches the list to the control's current width. For example, a combo resized to
                // 300 pixels opens a 300-pixel drop-down.
                this.DropDownWidth = this.Width;
            }
        }

        private void ACUltraCombo_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MouseEventArgs me = e as System.Windows.Forms.MouseEventArgs;

            // Unlike ACUltraComboEditor, this has no MDI-parent check, so any BaseForm ancestor
            // receives the call.
            if (me != null && me.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Windows.Forms.Control parentControl = this.Parent;
                BaseForm baseForm = null;

                // Climbs the parent chain until the first BaseForm is found or Parent returns
                // null.
                while (parentControl != null && baseForm == null)
                {
                    baseForm = parentControl as BaseForm;
                    parentControl = parentControl.Parent;
                }

                if (baseForm != null)
                {
                    baseForm.LaunchRefreshComboContext();
                }
            }

        }
        /// <summary>
        /// Configures this combo as the editor of one cell in a host grid row. The lookup value,
        /// name and description keys are used directly, so the bound list must supply those columns
        /// in its first band. The disabled fore colour is set on the whole row's cell appearance,
        /// not only on the edited cell.
        /// </summary>
        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
            // Set the disabled text colour to black
            row.CellAppearance.ForeColorDisabled = System.Drawing.Color.Black;

            // Force the user to select one from the list. No adding allowed. 
            this.DropDownStyle = UltraComboStyle.DropDownList;

            // Clear the data member
            this.DataMember = string.Empty;

            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;

            // Bind the value and display members to the lookup columns
            this.ValueMember = LookupValueColumns.LookupValueColumnKey;
            this.DisplayMember = LookupValueColumns.NameColumnKey;

            // Make the dropdown theme match that of the grid. 
            this.UseOsThemes = DefaultableBoolean.True;

            // The description column is disabled for value cells
            if (columnKey == OptionColumns.ValueColumnKey)
            {
                // The description column is looked up by key in band 0 and must exist when
                // columnKey is the value column.
                this.DisplayLayout.Bands[0].Columns[LookupValueColumns.DescriptionColumnKey].CellActivation = Activation.Disabled;
                this.DisplayLayout.Bands[0].Columns[LookupValueColumns.DescriptionColumnKey].CellAppearance.ForeColorDisabled = System.Drawing.Color.Black;
            }

            // Extend the last column to fill the dropdown
            this.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;

            // Apply the combo box editor to the correct cell and set the Dropdown list style
            row.Cells[columnKey].EditorControl = this;
            row.Cells[columnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
        }

        /// <summary>
        /// Runs whenever the grid raises InitializeLayout. Any exception in the translation scan is
        /// swallowed by the empty catch, so localisation below still runs.
        /// </summary>
        private void ACUltraCombo_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Check for missing translations
            try
            {
                // The scan runs only when the first band shows column headers. Otherwise only
                // localisation happens. A missing band 0 ends up in the catch.
                if (this.DisplayLayout.Bands[0].ColHeadersVisible == true)
                {
                    // Create the missing translation search
                    bool CreateLogFile = false;

                    string FormName = string.Empty;
                    // If the control is not on a form yet, FormName stays empty and the report
                    // file name gets two underscores in a row.
                    if (this.FindForm() != null)
                    {
                        FormName = this.FindForm().Name;
                    }
                    string ControlName = this.Name;

                    string MissingTranslations = string.Empty;

                    foreach (Infragistics.Win.UltraWinGrid.UltraGridBand band in this.DisplayLayout.Bands)
                    {
                        string BandString = "Band[" + band.Index.ToString() + "]";

                        // Every column, hidden or not, gets a centred header below. Only visible
                        // columns that are not excluded from the column chooser are checked for
                        // translations.
                        foreach (UltraGridColumn col in band.Columns)
                        {
                            // Ignore hidden columns
                            if (col.ExcludeFromColumnChooser != ExcludeFromColumnChooser.True && col.Hidden == false)
                            {
                                // Look for translations
                                if (col.Header.Tag != null && col.Header.Tag is string)
                                {
                                    // A null lookup result marks the tag as untranslated and
                                    // forces the report to be written. The report line shows the
                                    // tag with "Caption" appended.
                                    string TranslatedValue = SystemStringHandler.GetString(col.Header.Tag.ToString());
                                    if (TranslatedValue == null)
                                    {
                                        CreateLogFile = true;
                                        MissingTranslations = MissingTranslations + "band:\t" + BandString + "\tcolkey:\t" + col.Key + "\theadertag:\t" + col.Header.Tag.ToString() + "Caption\r\n";
                                    }
                                    else
                                    {
                                        // A result wrapped in square brackets is also added to the
                                        // report text.
                                        if (TranslatedValue.StartsWith("[") && TranslatedValue.EndsWith("]"))
                                        {
                                            MissingTranslations = MissingTranslations + "band:\t" + BandString + "\tcolkey:\t" + col.Key + "\theadertag:\t" + col.Header.Tag.ToString() + "Caption\r\n";
                                        }
                                    }
                                }
                                else
                                {
                                    // Bool tags are not checked to avoid significant erronious line count. Only add the incorrect usage of tags 
                                    if (col.Header.Tag is bool)
                                    {
                                    }
                                    else
                                    {
                                        // A column whose tag is neither a string nor a bool,
                                        // including a null tag, is reported by band and key only.
                                        CreateLogFile = true;
                                        MissingTranslations = MissingTranslations + "band:\t" + BandString + "\tcolkey:\t" + col.Key + "\r\n";
                                    }
                                }
                            }

                            // horizontal alignment set
                            col.Header.Appearance.TextHAlign = HAlign.Center;
                        }
                    }

                    // If we find a missing translation then make a log file
                    if (CreateLogFile == true)
                    {
                        // The report goes to the application temporary folder and is named per
                        // form and control, so each combo writes only its own file.
                        string pathName = Path.Combine(ApplicationFolders.GetTemporaryFolder(), "Missing_Tranlsations_" + FormName + "_" + ControlName + ".txt");

                        // Delete the existing file and save the new one
                        if (File.Exists(pathName))
                        {
                            // Deleting first makes AppendAllText create a fresh file instead of
                            // adding to an earlier report.
                            File.Delete(pathName);
                        }
                        File.AppendAllText(pathName, MissingTranslations);
                    }
                }
            }
            catch
            {
            }

            //Localise Column headers
            LocaliseColumnHeader();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the three handlers from the constructor, so they are attached before any data
        /// source is bound.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ACUltraCombo
            // 
            this.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.Size = new System.Drawing.Size(100, 18);
            this.BeforeDropDown += new System.ComponentModel.CancelEventHandler(this.ACUltraCombo_BeforeDropDown);
            this.Click += new System.EventHandler(this.ACUltraCombo_Click);
            this.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ACUltraCombo_InitializeLayout);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
