using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The box an annotation's text and category are edited in, over the view. Enter finishes the
	/// edit (Shift+Enter starts a new line); Escape cancels it.
	/// </summary>
	public class AnnotationEditControl : UserControl
	{
		private TextBox mTextBox;
		private ComboBox mCategoryComboBox;

		public event EventHandler FinishEditEvent;

		public event EventHandler CancelEditEvent;

		public AnnotationEditControl()
		{
			Size = new Size(200, 80);
			mCategoryComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDown };
			mTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = false };
			mTextBox.KeyDown += EditKeyDown;
			mCategoryComboBox.KeyDown += EditKeyDown;
			Controls.Add(mTextBox);
			Controls.Add(mCategoryComboBox);
		}

		public string AnnotationText
		{
			get { return mTextBox.Text; }
			set { mTextBox.Text = value; }
		}

		public string CategoryText
		{
			get { return mCategoryComboBox.Text; }
			set { mCategoryComboBox.Text = value; }
		}

		/// <summary>
		/// The categories offered in the category list.
		/// </summary>
		public void SetCategories(IEnumerable<string> categories)
		{
			string category = mCategoryComboBox.Text;
			mCategoryComboBox.Items.Clear();
			foreach (string item in categories)
			{
				mCategoryComboBox.Items.Add(item);
			}
			mCategoryComboBox.Text = category;
		}

		/// <summary>
		/// Puts the focus in the text with all of it selected.
		/// </summary>
		public void StartEdit()
		{
			mTextBox.Focus();
			mTextBox.SelectAll();
		}

		private void EditKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && !e.Shift)
			{
				e.SuppressKeyPress = true;
				FinishEditEvent?.Invoke(this, EventArgs.Empty);
			}
			else if (e.KeyCode == Keys.Enter && sender == mTextBox)
			{
				e.SuppressKeyPress = true;
				mTextBox.SelectedText = Environment.NewLine;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.SuppressKeyPress = true;
				CancelEditEvent?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
