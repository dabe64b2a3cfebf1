/*
 * Shows a length as label text in feet, whole inches and a reduced fraction of a 64th, or as
 * decimal inches. Setting LengthString parses the text with Length.Parse and rebuilds the label at
 * once. The getter returns an empty string. InchDisplayStyle is read only while the text is built,
 * so it must be set before LengthString for the new style to show.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TALLENEX.Shared.Utility;
using Infragistics.Win;

namespace TALLENEX.Shared.Controls
{
    public class ACLengthControl : UserControl
    {
        #region Constructors
        public ACLengthControl()
        {
            InitializeComponent();            
        }
        #endregion

        #region Public Properties
        public string LengthString
        {
            get
            { 
                return string.Empty;
            }
            set
            {
                PopulateEditors(Length.Parse(value));
            }
        }

        public InchDisplayStyle InchDisplayStyle
        {
            get
            {
                return mInchDisplayStyle;
            }
            set
            {
                mInchDisplayStyle = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A zero length shows "0". Otherwise GetFeetAndInches splits the length into a sign flag,
        /// feet, whole inches and a numerator over den, which starts at 64.
        /// </summary>
        private void PopulateEditors(Length length)
        {
            if(length.Millimeters == 0)
            {
                mTextLabel.Text = "0";
            }
            else
            {
                mTextLabel.Text = string.Empty;

                bool isNeg = false;
                int feet   = 0;
                int inches = 0;
                int num    = 0;
                int den    = Precision;
                string lengthString = string.Empty;

                length.GetFeetAndInches(out isNeg, out feet, out inches, out num, den);

                // rawInches is the inch value rounded to 64ths. Its gap from length.Inches shows
                // whether a 64ths fraction can show the value exactly.
                double rawInches = inches;
                rawInches += (double)num / (double)den;

                // Decimal is used whenever the style is Decimal. With FractionOrDecimal it is used
                // only when rounding to 64ths loses more than Tolerance. With Fraction it is never
                // used.
                bool displayDecimal = (Math.Abs(length.Inches - rawInches) > Tolerance && mInchDisplayStyle == InchDisplayStyle.FractionOrDecimal) || 
                                       mInchDisplayStyle == InchDisplayStyle.Decimal ;

                if(feet != 0)
                {
                    lengthString += feet.ToString() + "' ";
                }

                // When rawInches is 0, the fraction branch runs and adds nothing, so a length of
                // whole feet shows as feet only, e.g. "3' ".
                if(displayDecimal && rawInches != 0)
                {
                    lengthString += length.Inches.ToString("#0.######") + "\"";
                }
                else 
                {
                    if(inches != 0) 
                    {
                        lengthString += inches.ToString();
                        // A space follows the whole inches when a fraction will come next.
                        // Otherwise the inch mark closes the text.
                        lengthString += ((num != 0)) ? " " : "\"";
                    }

                    if(num != 0) 
                    {
                        // Adds "0 " when feet are present but whole inches are zero. Example:
                        // feet=1, inches=0, num=32 gives "1' " + "0 " + "1/2\"", which is "1' 0
                        // 1/2\"".
                        lengthString += (feet != 0 && inches == 0) ? "0 " : string.Empty;
                        
                        // Reduces the fraction. Example: 48/64 has gcd 16 and becomes 3/4.
                        int gcd = GetGCD(num, den);
                        if ( gcd > 1 ) 
                        {
                            num /= gcd;
                            den /= gcd;
                        }

                        lengthString += num.ToString() + "/" + den.ToString() + "\"";
                    }
                }

                // The minus sign is placed in front of the whole finished text, not in front of
                // each part.
                if(isNeg)
                {
                    lengthString = "-" + lengthString;
                }

                mTextLabel.Text = lengthString;
            }            
        }

        /// <summary>
        /// Euclid's method by repeated remainders. Example: (48, 64) becomes 64 % 48 = 16, then 48
        /// % 16 = 0, and the result is 16. When one input is 0, the other input is returned.
        /// </summary>
        private int GetGCD(int numberOne, int numberTwo)
        {
            while(numberOne != 0 && numberTwo != 0) 
            {
                if (numberOne > numberTwo)
                    numberOne %= numberTwo;
                else
                    numberTwo %= numberOne;
            }

            if(numberOne == 0)
                return numberTwo;
            else
                return numberOne;
        }
        #endregion

        #region Designer Generated Code

        private ACUltraLabel mTextLabel;
        /// <summary>
        /// The default style is Fraction, which never switches to decimal.
        /// </summary>
        private InchDisplayStyle mInchDisplayStyle = InchDisplayStyle.Fraction;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.mTextLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.SuspendLayout();
            // 
            // mTextLabel
            // 
            this.mTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.BackColor = System.Drawing.Color.Transparent;
            appearance2.TextHAlignAsString = "Right";
            this.mTextLabel.Appearance = appearance2;
            this.mTextLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mTextLabel.Location = new System.Drawing.Point(0, 0);
            this.mTextLabel.Name = "mTextLabel";
            this.mTextLabel.Size = new System.Drawing.Size(110, 22);
            this.mTextLabel.TabIndex = 5;
            // 
            // ACLengthControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mTextLabel);
            this.Name = "ACLengthControl";
            this.Size = new System.Drawing.Size(110, 22);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #region Constants
        /// <summary>
        /// Precision is the fraction denominator. Tolerance is half a percent of one 64th, about
        /// 0.000078 inch.
        /// </summary>
        private static readonly int Precision = 64;
        private static readonly double SixtyFourth = 1d / Precision;
        private static readonly double Tolerance = SixtyFourth * 0.005;
        #endregion
    }
}
