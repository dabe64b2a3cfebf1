/*
 * A dialog that browses the folders of the database server's machine, not the local one, by asking
 * the server through SQL. The load handler lists the fixed drives, and each node's first expansion
 * lists its direct subfolders through xp_dirtree. Every real node keeps its full path in Tag and
 * starts with one untagged placeholder child, so it shows an expand sign before its subfolders are
 * known. BeforeExpand swaps that placeholder for the real children once. A server error is shown
 * in a message box, and the tree stays as far as it was built.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TALLENEX.Shared.DatabaseAccess;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Lets the user pick a folder on the machine of the database server, for backups and
    /// restores that the server itself reads and writes. The drives and folders are listed by the
    /// server, a level at a time as the tree is opened.
    /// </summary>
    public class SQLFolderBrowserForm : BaseForm
    {
        private TreeView mFolderTree;
        private ACUltraButton mOKButton;
        private ACUltraButton mCancelButton;

        /// <summary>
        /// Each query builds its own SQL object from this context, and that object opens and closes
        /// its own connection.
        /// </summary>
        private ConnectionContext mConnectionContext = null;

        public SQLFolderBrowserForm(ConnectionContext context)
        {
            InitializeComponent();
            mConnectionContext = context;
        }

        /// <summary>
        /// The full path of the chosen folder, empty when none is chosen.
        /// </summary>
        public string Folder
        {
            get
            {
                TreeNode node = mFolderTree.SelectedNode;
                return node == null ? string.Empty : (string)node.Tag;
            }
        }

        #region Event Handlers

        private void SQLFolderBrowserForm_Load(object sender, EventArgs e)
        {
            try
            {
                using (SQL sql = new SQL(mConnectionContext, CommandType.Text, "EXEC master.dbo.xp_fixeddrives"))
                {
                    DataTable drives = sql.Execute(SQL.ResultType.DataTable) as DataTable;
                    foreach (DataRow row in drives.Rows)
                    {
                        // xp_fixeddrives gives one row per drive with the letter in the first
                        // column, so a row holding C becomes the path C:\ on Windows.
                        string drive = row[0].ToString() + ":" + Path.DirectorySeparatorChar;
                        AddFolderNode(mFolderTree.Nodes, drive, drive);
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FolderTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // The placeholder child is replaced by the real subfolders on the first expansion.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
            {
                // Clearing before the query means a failed query leaves the node with no children,
                // and the test above then stops it from being queried again.
                e.Node.Nodes.Clear();
                try
                {
                    // Depth 1 lists only the direct subfolders and 0 leaves out files, so each
                    // expansion costs one query for one level.
                    using (SQL sql = new SQL(mConnectionContext, CommandType.Text, "EXEC master.dbo.xp_dirtree @directory, 1, 0"))
                    {
                        sql.Add(new SqlParameter("@directory", (string)e.Node.Tag));
                        DataTable folders = sql.Execute(SQL.ResultType.DataTable) as DataTable;
                        foreach (DataRow row in folders.Rows)
                        {
                            string name = row["subdirectory"].ToString();
                            // The child path is built from the parent's Tag, so opening C:\ and
                            // then Data gives C:\Data.
                            AddFolderNode(e.Node.Nodes, name, Path.Combine((string)e.Node.Tag, name));
                        }
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion

        private static void AddFolderNode(TreeNodeCollection nodes, string text, string path)
        {
            // The text is what the user sees, a drive path or a bare folder name, while Tag keeps
            // the full path that Folder returns.
            TreeNode node = nodes.Add(text);
            node.Tag = path;
            // A placeholder without a path makes the node expandable until it is first opened.
            node.Nodes.Add(string.Empty);
        }

        /// <summary>
        /// OK and Cancel carry DialogResult values and serve as AcceptButton and CancelButton, so a
        /// caller reads Folder after ShowDialog returns OK; the drives are listed when Load fires
        /// on first showing.
        /// </summary>
        private void InitializeComponent()
        {
            this.mFolderTree = new TreeView();
            this.mOKButton = new ACUltraButton();
            this.mCancelButton = new ACUltraButton();
            this.SuspendLayout();

            this.mFolderTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.mFolderTree.HideSelection = false;
            this.mFolderTree.Location = new Point(8, 8);
            this.mFolderTree.Name = "mFolderTree";
            this.mFolderTree.Size = new Size(296, 300);
            this.mFolderTree.BeforeExpand += new TreeViewCancelEventHandler(this.FolderTree_BeforeExpand);

            this.mOKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.mOKButton.DialogResult = DialogResult.OK;
            this.mOKButton.Location = new Point(148, 316);
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.Size = new Size(75, 23);
            this.mOKButton.Text = "OK";

            this.mCancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.mCancelButton.DialogResult = DialogResult.Cancel;
            this.mCancelButton.Location = new Point(229, 316);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new Size(75, 23);
            this.mCancelButton.Text = "Cancel";

            this.AcceptButton = this.mOKButton;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new Size(312, 347);
            this.Controls.Add(this.mFolderTree);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mCancelButton);
            this.Name = "SQLFolderBrowserForm";
            this.Load += new EventHandler(this.SQLFolderBrowserForm_Load);
            this.ResumeLayout(false);
        }
    }
}
