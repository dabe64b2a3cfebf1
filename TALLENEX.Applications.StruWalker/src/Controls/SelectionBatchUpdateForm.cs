/*
 * A dialog that lists each distinct group name from the first column of the member group table as
 * a check box. On OK it gathers the marks in the second column of every row whose group is
 * checked. It then walks each model row's "MemberBand" child rows and sets the three flag cells
 * true for members whose Mark is among those marks, and false for all others. Columns are read by
 * position, so the table must keep group name first and member mark second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Selects the members of the drawing selection grid by member group: the members whose marks
	/// belong to the checked groups get their drawings and CAM files selected, the other members
	/// are cleared. The group table holds one row per group and mark (group name, member mark).
	/// </summary>
	public class SelectionBatchUpdateForm : BaseForm
	{
		/// <summary>
		/// These three cells are always written together with the same value, so a member's
		/// drawings and CAM file are either all selected or all cleared.
		/// </summary>
		private static readonly string[] MemberFlagColumns = { "FabricationDrawing", "ShaftDrawing", "CamFile" };

		private readonly UltraDataSource mDataSource;
		private readonly DataTable mMemberGroupTable;
		private readonly UltraGrid mGrid;
		private readonly CheckedListBox mGroupList;

		public SelectionBatchUpdateForm(UltraDataSource dataSource, DataTable memberGroupTable, UltraGrid grid)
		{
			mDataSource = dataSource;
			mMemberGroupTable = memberGroupTable;
			mGrid = grid;

			Text = "Select by member group";
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 320);
			mGroupList = new CheckedListBox { Left = 10, Top = 10, Width = 280, Height = 260, CheckOnClick = true };
			if (memberGroupTable != null)
			{
				// Distinct lists a group once even when it has many marks, e.g. rows (A, M1), (A,
				// M2) give one "A" entry.
				foreach (string group in memberGroupTable.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[0])).Distinct())
				{
					mGroupList.Items.Add(group);
				}
			}
			// With DialogResult set to OK, the form closes once OkButton_Click has run, so the
			// selection is applied before the dialog returns.
			Button okButton = new Button { Text = "OK", Left = 130, Top = 285, Width = 75, DialogResult = DialogResult.OK };
			okButton.Click += OkButton_Click;
			Button cancelButton = new Button { Text = "Cancel", Left = 215, Top = 285, Width = 75, DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { mGroupList, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// With rows (A, M1), (A, M2), (B, M3) and only A checked, marks becomes {M1, M2}; with
			// nothing checked it is empty.
			HashSet<string> groups = new HashSet<string>(mGroupList.CheckedItems.Cast<string>());
			HashSet<string> marks = new HashSet<string>(mMemberGroupTable.Rows.Cast<DataRow>()
				.Where(row => groups.Contains(Convert.ToString(row[0])))
				.Select(row => Convert.ToString(row[1])));

			foreach (UltraDataRow modelRow in mDataSource.Rows)
			{
				foreach (UltraDataRow memberRow in modelRow.GetChildRows("MemberBand"))
				{
					// Every member row is written: when no group is checked, every member is
					// cleared.
					bool selected = marks.Contains(Convert.ToString(memberRow.GetCellValue("Mark")));
					foreach (string column in MemberFlagColumns)
					{
						memberRow.SetCellValue(column, selected);
					}
				}
			}
			// Refresh makes the grid repaint the changed cells.
			mGrid.Refresh();
		}
	}
}
