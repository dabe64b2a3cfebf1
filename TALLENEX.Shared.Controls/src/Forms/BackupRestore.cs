/*
 * A dialog that lets the user pick a directory and then either name a new database backup or
 * choose an existing backup file to restore. Listing the directory and checking that it exists
 * both go through stored procedures on the supplied connection, not local file calls. On load, and
 * again after browsing or refreshing, the list is refilled, and in backup mode a unique file name
 * is proposed from the catalog name and today's date. OK validates the choice and keeps the dialog
 * open by setting DialogResult back to None when a check fails. Callers read the chosen directory
 * and file name back through the public properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using TALLENEX.Shared.DatabaseAccess;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinEditors;


namespace TALLENEX.Shared.Controls.Forms
{
    public partial class BackupRestore : BaseForm
    {     
        /// <summary>
        /// Chooses the dialog's mode. It decides the caption, whether the file name box can be
        /// edited, what OK checks and whether a name is proposed.
        /// </summary>
        public enum Action
        {
            Backup,
            Restore
        }

        /// <summary>
        /// Write-only. In Restore mode, Load replaces Text with the restore caption, so a value set
        /// before the dialog is shown is overwritten.
        /// </summary>
        public string TitleCaption
        {
            set { this.Text = value; }
        }

        /// <summary>
        /// Setting this before the dialog is shown makes Load list the backups in that directory.
        /// </summary>
        public string BackupRestoreDirectory
        {
            get { return mDirectory.Text; }
            set { mDirectory.Text = value; }
        }

        /// <summary>
        /// In backup mode this is the proposed or typed name. In restore mode the box is disabled
        /// and is filled from the selected list item.
        /// </summary>
        public string BackupRestoreFileName
        {
            get { return mFileName.Text; }
        }

        /// <summary>
        /// Joins the current culture's short date and short time patterns with a space, for example
        /// "dd/MM/yyyy HH:mm" in an en-GB culture.
        /// </summary>
        private static string DateFormat
        {
            get
            {
                return string.Format("{0}{1}",
                    System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                    " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            }
        }

        /// <summary>
        /// Custom numeric format for the Size column, which holds kilobytes: 1234 shows as "1,234
        /// KB", and because the last placeholder is 0, zero shows as "0 KB".
        /// </summary>
        private static string FileSizeFormat
        {
            get { return "#,###,##0 KB"; }
        }


        /// <summary>
        /// The context is used for every stored procedure call and for the folder browser. The null
        /// check runs after InitializeComponent, so the controls already exist when it throws.
        /// </summary>
        public BackupRestore(ConnectionContext context, Action action)
        {
            InitializeComponent();         

            if (context == null)
            {
                throw new ArgumentNullException();
            }

            mConnectionContext = context;         
            mAction = action;
        }

        /// <summary>
        /// The keys must match the sub-item columns created in InitializeComponent.
        /// </summary>
        private void SetupFileView()
        {
            mBackupsView.SubItemColumns["DateModified"].Format = BackupRestore.DateFormat;
            mBackupsView.SubItemColumns["Size"].Format = BackupRestore.FileSizeFormat;
            mBackupsView.SubItemColumns["Size"].SubItemAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        }

        /// <summary>
        /// Clears the list and, only when the directory text is not empty, calls p_Support_FileList
        /// with the directory and the backup extension as a filter; each row supplies Name,
        /// LastWriteTime and Length. Any failure, including a null table or a column of another
        /// type, is caught and shown as one error message, leaving the list empty. An empty
        /// directory leaves the list empty without a message.
        /// </summary>
        private void PopulateBackupsView()
        {
            // The catch does not rethrow, so the hourglass is switched off at the end on both the
            // success and the error path.
            WinHourGlass hourGlass = new WinHourGlass();

            mBackupsView.Items.Clear();

            if (mDirectory.Text.Length != 0)
            {           
                try
                {
                    using (SQL sql = new SQL(mConnectionContext, CommandType.StoredProcedure, "p_Support_FileList"))
                    {
                        SqlParameter parameter = new SqlParameter();
                        parameter.ParameterName = "directory";
                        parameter.Value = mDirectory.Text;
                        sql.Add(parameter);

                        parameter = new SqlParameter();
                        parameter.ParameterName = "filter";
                        parameter.Value = StruCad.Constants.Files.DatabaseBackupFileExtension;
                        sql.Add(parameter);

                        DataTable dataTable = sql.Execute(SQL.ResultType.DataTable) as DataTable;

                        if (dataTable == null)
                        {
                            // Turned into the generic "cannot get backups" message by the catch
                            // below.
                            throw(new Exception());
                        }

                        UltraListViewItem[] items = new UltraListViewItem[dataTable.Rows.Count];

                        int itemIndex = 0;

                        foreach(DataRow dataRow in dataTable.Rows)
                        {
                            string fileName = dataRow["Name"] as string;
                            // Only the bare file name is kept, because GetBackupName and
                            // OKButton_Click compare item values with plain file names.
                            fileName = System.IO.Path.GetFileName(fileName); //path not needed 
                            DateTime lastWriteTime = (DateTime)dataRow["LastWriteTime"];
                            long length = (long)dataRow["Length"];

                            // One sub-item per column. The indices below assume Size is column 0
                            // and DateModified is column 1, the order of the AddRange in
                            // InitializeComponent.
                            UltraListViewSubItem[] subItems = new UltraListViewSubItem[mBackupsView.SubItemColumns.Count];

                            for (int subItemIndex = 0; subItemIndex < subItems.Length; ++subItemIndex)
                            {
                                subItems[subItemIndex] = new UltraListViewSubItem();
                            }

                            // Rounds up to whole kilobytes: 1 byte shows as 1 KB, 2049 bytes as 3
                            // KB, and 0 bytes stays 0.
                            subItems[0].Value = (long)Math.Ceiling(length / (double)1024); //file length in KB not bytes
                            subItems[1].Value = lastWriteTime;                       

                            UltraListViewItem item = new UltraListViewItem(fileName, subItems);

                            item.Appearance.Image = SystemImageHandler.GetImage("documentplain16");

                            items[itemIndex] = item;
                            ++itemIndex;
                        }
                        // All items are added in one batch after every row is built, so a row that
                        // throws means none are added.
                        mBackupsView.Items.AddRange(items);
                    }
                }
                catch
                {
                    string message = ErrorStringHandler.GetString("CannotGetCurrentBackupsError");
                    MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            hourGlass.Enabled = false;
        }

        /// <summary>
        /// Asks p_DirectoryExists through a bit output parameter. The parameter is read only when
        /// the scalar result is not null; otherwise the method returns false. Exceptions from the
        /// call are not caught here and reach the calling handler.
        /// </summary>
        private bool DirectoryValid()
        {
            bool directoryExists = false;
            using (SQL sql = new SQL(mConnectionContext, CommandType.StoredProcedure, "p_DirectoryExists"))
            {
                SqlParameter parameter = new SqlParameter();
                parameter.ParameterName = "directory";
                parameter.Value = mDirectory.Text;
                sql.Add(parameter);

                SqlParameter returnParameter = new SqlParameter("@directoryExists", SqlDbType.Bit);
                returnParameter.Direction = ParameterDirection.Output;
                sql.Add(returnParameter);

                object returnValue = sql.Execute(SQL.ResultType.Scalar);

                if (returnValue != null)
                {
                    directoryExists = (bool)returnParameter.Value;
                }
            }
            return directoryExists;
        }

        /// <summary>
        /// Takes the value of the first connection string segment that starts exactly with "Initial
        /// Catalog", adds "_" and today's short date with '/' removed (other separators stay), then
        /// the backup extension. It returns an empty string when there is no such segment or the
        /// segment does not split into exactly two parts on '='.
        /// </summary>
        private string GetBackupName()
        {
            string backupFilename = String.Empty;
            string[] connectionString = mConnectionContext.ConnectionString.Split(';');
            foreach (string s in connectionString)
            {
                if (s.StartsWith("Initial Catalog"))
                {
                    string[] files = s.Split('=');
                    if (files.GetLength(0) == 2)
                    {
                        backupFilename = files[1];
                        string dateString = System.DateTime.Now.ToShortDateString();
                        dateString = dateString.Replace("/", String.Empty);
                        backupFilename = backupFilename + "_" + dateString;                       
                    }
                    break;
                }
            }
            if (backupFilename.Length > 0)
            {
                bool nameOk = false;
                string fileName = backupFilename + StruCad.Constants.Files.DatabaseBackupFileExtension;
                int index = 1;


                while (nameOk == false)
                {
                    // Inverted sense: found stays true when the candidate is not in the list and
                    // becomes false on a case-insensitive clash.
                    bool found = true;

                    foreach (UltraListViewItem item in mBackupsView.Items)
                    {
                        string tempName = item.Value as string;

                        if (fileName.ToUpper() == tempName.ToUpper())
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        // index starts at 1 and is raised before use, so the first retry is
                        // Name_date_2 plus the extension, then _3, and so on until a name is free.
                        ++index;
                        //try another extension
                        fileName = backupFilename +
                            "_" + index.ToString() +
                            StruCad.Constants.Files.DatabaseBackupFileExtension;
                    }
                    else
                    {
                        nameOk = true;
                        backupFilename = fileName;
                    }
                }
            }
			  return backupFilename;
           }


        /// <summary>
        /// Order matters: the columns are formatted, then the list is filled, and only then is a
        /// name proposed, because GetBackupName checks the filled list for clashes.
        /// </summary>
        private void BackupRestore_Load(object sender, EventArgs e)
        {
            SetupFileView();

            if (mAction == Action.Restore)
            {
                this.Text = StruCadSystemStrings.RestoreDatabaseCaption;
                mFileName.Enabled = false;
            }          

            PopulateBackupsView();

            if (mAction == Action.Backup)
            {
                mFileName.Text = GetBackupName();               
            }
        }

        /// <summary>
        /// On OK the directory is replaced, the list is reloaded and, in backup mode, a new name is
        /// proposed. Cancel leaves everything as it was.
        /// </summary>
        private void Directory_EditorButtonClick(object sender, EditorButtonEventArgs e)
        {
            using (SQLFolderBrowserForm browserForm = new SQLFolderBrowserForm(mConnectionContext))
            {
                if (browserForm.ShowDialog() == DialogResult.OK)
                {
                    mDirectory.Text = browserForm.Folder;                  
                    PopulateBackupsView();

                    if (mAction == Action.Backup)
                    {
                        mFileName.Text = GetBackupName();                       
                    }
                }
            }
        }

        /// <summary>
        /// The OK button's DialogResult is OK, so the form closes unless a check sets it back to
        /// None. Backup mode checks, in this order, that the name is not empty, that it is not
        /// already listed (ignoring case) and that the directory exists; the server is asked only
        /// when the first two pass. Restore mode only requires a selected item.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            if (mAction == Action.Backup)
            {
                if (mFileName.Text.Length == 0)
                {
                    ErrorHandler.Instance.ReportErrorMessageBoxNoLog("SupplyFileNameError", string.Empty, 
                        TALLENEX.Shared.StruCad.ErrorHandler.ErrorLevel.Information);
                    this.DialogResult = DialogResult.None;
                }
                else
                {
                    bool found = false;

                    foreach (UltraListViewItem item in mBackupsView.Items)
                    {
                        string name = item.Value as string;

                        if(mFileName.Text.ToUpper() == name.ToUpper())
                        {
                            found = true;
                            break;
                        }
                    }
                    
                    if(found)
                    {
                        ErrorHandler.Instance.ReportErrorMessageBoxNoLog("FileNameAlreadyExistsError", string.Empty, 
                            TALLENEX.Shared.StruCad.ErrorHandler.ErrorLevel.Information);
                        this.DialogResult = DialogResult.None;
                    }
                    else if (!DirectoryValid())
                    {
                        ErrorHandler.Instance.ReportErrorMessageBoxNoLog("DirectoryNotExistError", mDirectory.Text,
                            TALLENEX.Shared.StruCad.ErrorHandler.ErrorLevel.Information);
                        this.DialogResult = DialogResult.None;
                    }
                }
            }
            else
            {
                if (mBackupsView.SelectedItems.Count == 0)
                {
                    ErrorHandler.Instance.ReportErrorMessageBoxNoLog("NoBackupSelectedError", string.Empty, 
                        TALLENEX.Shared.StruCad.ErrorHandler.ErrorLevel.Information);
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// When the directory check fails, the list and the file name are left as they were.
        /// Otherwise the name is cleared before the list is reloaded.
        /// </summary>
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            if (DirectoryValid())
            {
                mFileName.Text = string.Empty;
                PopulateBackupsView();

                if (mAction == Action.Backup)
                {
                    mFileName.Text = GetBackupName();                  
                }
            }
            else
            {
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog("DirectoryNotExistError", mDirectory.Text,
                    TALLENEX.Shared.StruCad.ErrorHandler.ErrorLevel.Information);
            }
        }

        /// <summary>
        /// Any key press in the directory box discards the list and the name, since they no longer
        /// match the text. Refresh or browse reloads them.
        /// </summary>
        private void Directory_KeyDown(object sender, KeyEventArgs e)
        {
            mBackupsView.Items.Clear();
            mFileName.Text = string.Empty;
        }

        /// <summary>
        /// Restore mode only: copies the selected file name into the disabled name box so
        /// BackupRestoreFileName returns it. Clearing the selection keeps the last name.
        /// </summary>
        private void BackupsView_ItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            if (mAction == Action.Restore)
            {
                if (mBackupsView.SelectedItems.Count == 1)
                {
                    mFileName.Text = mBackupsView.SelectedItems[0].Value as string;
                }
            }
        }

        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        private ConnectionContext mConnectionContext = null;
        private Action mAction = Action.Backup;
    }
}
