/*
 * Lets the user choose which summaries (sum, average, maximum, minimum, count) a grid column
 * shows, and writes that choice into the column's band. The constructor stores the column,
 * disables sum and average when the column's data type is not numeric, then ticks the boxes that
 * match summaries already on the band for that column. Pressing OK removes the summaries keyed by
 * the column key plus each suffix, adds one summary per ticked box under the same key scheme, and
 * closes the dialog. Cancel changes nothing, since only the OK handler touches the band.
 */
using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Dialog for choosing the summaries shown for a grid column.
    /// </summary>
    public class GridSummaryDialog : BaseForm
    {                                                                          
        #region Fields

        /// <summary>
        /// Membership is by exact type, so a column typed float or long is not found here and loses
        /// its sum and average boxes.
        /// </summary>
        private static readonly HashSet <Type> mNumericTypes = new HashSet <Type>
                                                               {
                                                               typeof (decimal),
                                                               typeof (double), typeof (int),
                                                               typeof (Utility.Length), typeof (Utility.Area),
                                                               typeof (Utility.Volume), typeof (Utility.Mass)
                                                               };

        private ACUltraCheckBox           mSumCheckBox;
        private ACUltraCheckBox           mAverageCheckBox;
        private ACUltraCheckBox           mMaxCheckBox;
        private ACUltraCheckBox           mMinCheckBox;
        private ACUltraCheckBox           mCountCheckBox;
        private ACUltraButton             mOKButton;
        private ACUltraButton             mCancelButton;
        /// <summary>
        /// The column whose band summaries are read and replaced; it is set once, in the
        /// constructor.
        /// </summary>
        private UltraGridColumn           mColumn = null;

        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="GridSummaryDialog"/>.
        /// </summary>
        /// <param name="column">The column to add the summary to.</param>
        public GridSummaryDialog(UltraGridColumn column)
        {
            // InitializeComponent must run first because the next two calls use the check boxes,
            // and mColumn must be assigned before they read it.
            InitializeComponent();
            mColumn = column;
            SetCheckBoxes();
            // This runs after SetCheckBoxes, and a disabled box can still be ticked here if a
            // matching summary already exists.
            CheckIfExistingSummaries();
        }

        /// <summary>
        /// Checks if the column is bound to a numeric source and disables the average 
        /// and sum check boxes if not
        /// </summary>
        private void SetCheckBoxes()
        {                                                                          
            if (!mNumericTypes.Contains(mColumn.DataType))
            {
                mAverageCheckBox.Enabled = false;
                mSumCheckBox.Enabled     = false;
            }                 
        }

        /// <summary>
        /// Checks if the column already has summaries added to it and sets the check 
        /// boxes accordingly
        /// </summary>
        private void CheckIfExistingSummaries()             
        {
            // The band holds summaries for every column, so each one is filtered by its source
            // column below.
            foreach (SummarySettings s in mColumn.Band.Summaries)
            {                                               
                if (s.SourceColumn.Key == mColumn.Key)
                {                        
                    switch (s.SummaryType)
                    {
                            case SummaryType.Average :
                            {                        
                                mAverageCheckBox.Checked = true;
                                break;
                            }                             

                            case SummaryType.Count :
                            {
                                mCountCheckBox.Checked = true;
                                break;
                            }
                            // Formula summaries carry no sum or average type of their own, so the
                            // key suffix decides; a key such as "WeightSum" ticks the sum box.
                            case SummaryType.Formula :
                            {
                                if (s.Key.EndsWith("Sum"))
                                {
                                    mSumCheckBox.Checked = true;
                                }
                                if (s.Key.EndsWith("Average"))
                                {
                                    mAverageCheckBox.Checked = true;
                                }
                                break;
                            }
                            case SummaryType.Maximum :
                            {
                                mMaxCheckBox.Checked = true;
                                break;
                            }
                            case SummaryType.Minimum :
                            {
                                mMinCheckBox.Checked = true;
                                break;
                            }
                            case SummaryType.Sum :
                            {                                         
                                mSumCheckBox.Checked = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the summary settings for the column
        /// </summary>
        /// <param name="summaryString">The type of summary</param>                    
        /// <param name="summaryType">The summary type - <see cref="SummaryType"/></param>
        /// <returns>The summary setting added to the column</returns>
        private SummarySettings SetSummarySetting(string summaryString, SummaryType summaryType)             
        {                       
            // The key is the column key plus the suffix; for a column keyed "Weight" and "Max" it
            // is "WeightMax". OKButton_Click finds and removes earlier summaries by this same key,
            // and the position follows the column's own summary position setting.
            return mColumn.Band.Summaries.Add(mColumn.Key + summaryString, summaryType, mColumn, SummaryPosition.UseSummaryPositionColumn);
        }    

        /// <summary>
        /// Performed when the OK button is pressed. Removes all summaries
        /// added to the column and adds new summary settings if their check 
        /// boxes are checked.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void OKButton_Click(object sender, EventArgs e)
        {                                                                
            //remove all summaries already added to the column
            string[] summaryStrings = {"Average", "Count", "Sum", "Max", "Min"};
            // Clearing all five keys first means an unticked box leaves no summary behind, and a
            // ticked box does not collide with an earlier summary of the same key.
            foreach (string s in summaryStrings)
            {
                // Exists is checked first so that the indexer is only used for a key that is
                // present.
                if (mColumn.Band.Summaries.Exists(mColumn.Key + s))
                {
                    mColumn.Band.Summaries.Remove(mColumn.Band.Summaries[mColumn.Key + s]);
                }                     
            }

            //if check boxes are checked, add necessary summaries
            if (mCountCheckBox.Checked)
            {
                // Summaries are added in the order count, average, sum, maximum, minimum, one for
                // each ticked box.
                SetSummarySetting("Count", SummaryType.Count);
            }
            if (mAverageCheckBox.Checked)
            {
                SetSummarySetting("Average", SummaryType.Average);                             
            }
            if (mSumCheckBox.Checked)
            {
                SetSummarySetting("Sum", SummaryType.Sum);
            }
            if (mMaxCheckBox.Checked)
            {                                                                 
                SetSummarySetting("Max", SummaryType.Maximum);
            }
            if (mMinCheckBox.Checked)
            {
                SetSummarySetting("Min", SummaryType.Minimum);
            }   
            // The OK button's DialogResult is set to OK in InitializeComponent, so a caller using
            // ShowDialog sees OK after the band has been updated.
            Close();
        }        
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Child components are disposed only on an explicit Dispose call, not during
            // finalization.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {          
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridSummaryDialog));
            this.mSumCheckBox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mAverageCheckBox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mMaxCheckBox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mMinCheckBox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mCountCheckBox = new TALLENEX.Shared.Controls.ACUltraCheckBox();
            this.mOKButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mCancelButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.SuspendLayout();
            // 
            // mSumCheckBox
            // 
            this.mSumCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.mSumCheckBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mSumCheckBox.BindingColumnName = "";
            resources.ApplyResources(this.mSumCheckBox, "mSumCheckBox");
            this.mSumCheckBox.Name = "mSumCheckBox";
            // 
            // mAverageCheckBox
            // 
            this.mAverageCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.mAverageCheckBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mAverageCheckBox.BindingColumnName = "";
            resources.ApplyResources(this.mAverageCheckBox, "mAverageCheckBox");
            this.mAverageCheckBox.Name = "mAverageCheckBox";
            // 
            // mMaxCheckBox
            // 
            this.mMaxCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.mMaxCheckBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mMaxCheckBox.BindingColumnName = "";
            resources.ApplyResources(this.mMaxCheckBox, "mMaxCheckBox");
            this.mMaxCheckBox.Name = "mMaxCheckBox";
            // 
            // mMinCheckBox
            // 
            this.mMinCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.mMinCheckBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mMinCheckBox.BindingColumnName = "";
            resources.ApplyResources(this.mMinCheckBox, "mMinCheckBox");
            this.mMinCheckBox.Name = "mMinCheckBox";
            // 
            // mCountCheckBox
            // 
            this.mCountCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.mCountCheckBox.BackColorInternal = System.Drawing.Color.Transparent;
            this.mCountCheckBox.BindingColumnName = "";
            resources.ApplyResources(this.mCountCheckBox, "mCountCheckBox");
            this.mCountCheckBox.Name = "mCountCheckBox";
            // 
            // mOKButton
            // 
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mOKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            // 
            // GridSummaryDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mCountCheckBox);
            this.Controls.Add(this.mMinCheckBox);
            this.Controls.Add(this.mMaxCheckBox);
            this.Controls.Add(this.mAverageCheckBox);
            this.Controls.Add(this.mSumCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GridSummaryDialog";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
