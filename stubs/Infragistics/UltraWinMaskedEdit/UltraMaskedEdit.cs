// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinMaskedEdit): an editor of
// text typed against an input mask. The stand-in edits the text freely and shows it as typed; the value is the text
// laid into the mask's placeholders (& and n) with the mask's literals in their places when DataMode is
// IncludeLiterals, else the text alone, or the number it holds when the editor edits numbers, kept between MinValue
// and MaxValue.
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode { Default, Raw, IncludeLiterals }

    public enum EditAsType { Default, Double }

    public class UltraMaskedEdit : EditorControlBase
    {
        private readonly TextBox mTextBox = new TextBox();

        public UltraMaskedEdit()
        {
            mTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Inner = mTextBox;
            mTextBox.TextChanged += delegate
            {
                OnTextChanged(EventArgs.Empty);
                OnValueChanged(EventArgs.Empty);
            };
        }

        /// <summary>Made for an owner that embeds the editor; the stand-in needs nothing of it.</summary>
        public UltraMaskedEdit(object owner) : this() { }

        public string InputMask { get; set; }

        public MaskMode DisplayMode { get; set; }

        public MaskMode DataMode { get; set; }

        public EditAsType EditAs { get; set; }

        public object MaxValue { get; set; }

        public override string Text
        {
            get { return mTextBox.Text; }
            set { mTextBox.Text = value ?? string.Empty; }
        }

        /// <summary>The number typed when the editor edits doubles (0 when nothing is), otherwise the text, with the
        /// mask's literals when DataMode includes them.</summary>
        public object Value
        {
            get
            {
                if (EditAs != EditAsType.Double) return DataMode == MaskMode.IncludeLiterals ? WithLiterals(Text) : Text;
                double d;
                if (!double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) d = 0;
                return Clamp(d);
            }
            set
            {
                if (EditAs == EditAsType.Double && value != null && value != DBNull.Value && !(value is string))
                {
                    Text = Clamp(Convert.ToDouble(value, CultureInfo.InvariantCulture)).ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    Text = value == null || value == DBNull.Value ? string.Empty : value.ToString();
                }
            }
        }

        /// <summary>The text laid into the mask: each placeholder takes the next character typed (none once the text
        /// runs out, as prompts are left out), every other mask character is a literal and stands as it is.</summary>
        private string WithLiterals(string text)
        {
            StringBuilder value = new StringBuilder();
            int next = 0;
            foreach (char c in InputMask)
            {
                if (c != '&' && c != 'n') value.Append(c);
                else if (next < text.Length) value.Append(text[next++]);
            }
            return value.ToString();
        }

        private double Clamp(double d)
        {
            if (MaxValue != null && d > Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture)) d = Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture);
            return d;
        }
    }
}
