using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    /// <summary>
    /// Lists the custom member properties of an SDS/2 file, one row each: the name in the file,
    /// the attribute name to create for it and the caption of its type. The user may rename and
    /// retype them; OK imports them as listed, Cancel imports none.
    /// </summary>
    public class SDS2UserPropertiesImportForm : Form
    {
        private const string PropertyColumnKey = "Property";
        private const string AttributeColumnKey = "Attribute";
        private const string TypeColumnKey = "Type";

        /// <summary>
        /// The rows: the property's name in the file, the attribute name and the type caption.
        /// </summary>
        public UltraDataSource UltraDataSource1;

        /// <summary>
        /// The attribute type for each type caption the type column offers.
        /// </summary>
        public Dictionary<string, Type> mDataTypes;

        private UltraGrid mGrid;
        private Button mOkButton;
        private Button mCancelButton;

        public SDS2UserPropertiesImportForm()
        {
            mDataTypes = new Dictionary<string, Type>
            {
                { StruCadSystemStrings.StringCaption, typeof(string) }
            };

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            UltraDataSource1 = new UltraDataSource();
            UltraDataSource1.Band.Columns.Add(PropertyColumnKey, typeof(string));
            UltraDataSource1.Band.Columns.Add(AttributeColumnKey, typeof(string));
            UltraDataSource1.Band.Columns.Add(TypeColumnKey, typeof(string));

            mGrid = new UltraGrid();
            mGrid.Dock = DockStyle.Fill;
            mGrid.InitializeLayout += Grid_InitializeLayout;
            mGrid.DataSource = UltraDataSource1;

            mOkButton = new Button();
            mOkButton.Text = "OK";
            mOkButton.DialogResult = DialogResult.OK;
            mOkButton.Dock = DockStyle.Right;

            mCancelButton = new Button();
            mCancelButton.Text = "Cancel";
            mCancelButton.DialogResult = DialogResult.Cancel;
            mCancelButton.Dock = DockStyle.Right;

            Panel buttonPanel = new Panel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            buttonPanel.Controls.Add(mOkButton);
            buttonPanel.Controls.Add(mCancelButton);

            Controls.Add(mGrid);
            Controls.Add(buttonPanel);
            AcceptButton = mOkButton;
            CancelButton = mCancelButton;
            StartPosition = FormStartPosition.CenterParent;
            Width = 480;
            Height = 320;
        }

        /// <summary>
        /// The name in the file can't be changed, and the type is picked from the captions.
        /// </summary>
        private void Grid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            UltraGridBand band = e.Layout.Bands[0];
            band.Columns[PropertyColumnKey].CellActivation = Activation.NoEdit;

            ValueList types = new ValueList();
            foreach (string caption in mDataTypes.Keys)
            {
                types.ValueListItems.Add(caption, caption);
            }
            band.Columns[TypeColumnKey].ValueList = types;
            band.Columns[TypeColumnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
        }
    }
}
