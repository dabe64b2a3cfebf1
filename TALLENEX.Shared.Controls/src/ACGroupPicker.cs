/*
 * Shows a vertical stack of buttons, one per entry of a key-to-name dictionary, in a panel laid
 * out by a flow layout manager, and keeps one button marked as the active group. PopulateGroups
 * rebuilds all children from the dictionary: an entry whose value lower-cases to SeperatorKey
 * becomes a full-width separator, and every other entry becomes a button whose Tag holds the
 * entry's key. The active button shows a glow image loaded from an embedded resource, while
 * inactive buttons have that image cleared. A click moves the highlight and raises
 * GroupChangedEvent, whereas setting ActiveIndex moves it without raising the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using Infragistics.Win;
using Infragistics.Win.Misc;

namespace TALLENEX.Shared.Controls
{
    public class ACGroupPicker : UserControl, IDisposable
    {
        #region Private Members
        private System.Windows.Forms.Panel mFlowContainerPanel;
        private Infragistics.Win.Misc.UltraFlowLayoutManager mFlowLayoutManager;
        /// <summary>
        /// The highlighted button, read by ActiveIndex and ActiveGroupName. It is null before the
        /// first populate and right after DisposeControls.
        /// </summary>
        private ACUltraButton mActiveGroup = null;
        private Dictionary<int, string> mGroups = new Dictionary<int, string>();
        #endregion

        #region Constructor
        public ACGroupPicker()
        {
            InitializeComponent();                                   
        }
        #endregion           

        #region Public Properties
        /// <summary>
        /// Returns the dictionary key stored in the active button's Tag, or -1 when no button is
        /// active. A group whose real key is -1 therefore reads the same as no selection.
        /// </summary>
        public int ActiveIndex
        {
            get
            {
                if(mActiveGroup != null)
                {
                    return (int)mActiveGroup.Tag;
                }

                return -1;
            }

            // Buttons are walked in display order. The match is made active and every other
            // button is made inactive. A key matching
            // no button leaves every button unhighlighted.
            set
            {
                foreach(Control c in mFlowLayoutManager.ContainerControl.Controls)
                {
                    // An exact type test, so separators and any subclass of ACUltraButton are
                    // skipped.
                    if(c.GetType() == typeof(ACUltraButton))
                    {
                        ACUltraButton button = c as ACUltraButton;

                        // The unboxing cast works because PopulateGroups stores each button's int
                        // key in Tag. On a match, MakeActive updates mActiveGroup. When nothing
                        // matches, mActiveGroup keeps the earlier button, so the getter still
                        // returns its key.
                        if((int)button.Tag == value)
                        {
                            MakeActive(button);
                        }
                        else
                        {
                            MakeInactive(button);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the active button's caption, or an empty string when none is active.
        /// </summary>
        public string ActiveGroupName
        {
            get
            {
                if(mActiveGroup != null)
                {
                    return mActiveGroup.Text;
                }

                return String.Empty;
            }
        }
        #endregion

        #region Events
        public event GroupChangedEventHandler GroupChangedEvent;
        #endregion

        #region Public Methods
        /// <summary>
        /// Layout is suspended for the whole rebuild so the flow manager arranges the new children
        /// once, at ResumeLayout.
        /// </summary>
        public void PopulateGroups(Dictionary<int, string> groups)
        {
            this.SuspendLayout();
            mGroups = groups;
                        
            // Dispose of existing controls            
            DisposeControls();

            // Clear control collection
            mFlowLayoutManager.ContainerControl.Controls.Clear();
                        
            // Populate new controls with groups       
            int index = 0;

            foreach (KeyValuePair<int, string> group in groups)
            {
                // The value is lower-cased before the comparison, so "Seperator" or "SEPERATOR"
                // also become separators.
                if(group.Value.ToLower() == SeperatorKey)
                {
                    ACSeparator separator = new ACSeparator();
                    // Separators still advance index. Example: with {1:"seperator", 2:"Pipes"},
                    // the button "Pipes" is built at index 1, so it is made inactive and no group
                    // starts active.
                    separator.Width  = mFlowContainerPanel.Size.Width;
                    mFlowLayoutManager.ContainerControl.Controls.Add(separator);
                    
                    index++;
                    continue;
                }

                // Instantiate button and add to control     
                ACUltraButton button = new ACUltraButton();
                // Each button is as wide as the panel, so the flow manager puts one button per
                // line.
                button.Width         = mFlowContainerPanel.Width;
                button.Text          = group.Value;
                button.Appearance.TextHAlign  = Infragistics.Win.HAlign.Center;
                button.Appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
                button.Tag           = group.Key;

                button.AcceptsFocus = false;
                button.UseOsThemes  = Infragistics.Win.DefaultableBoolean.False;

                button.Click += new EventHandler(Button_Click);


                // Only a button built from the first dictionary entry starts active. The others
                // are reset through MakeInactive.
                if (index == 0)
                {
                    MakeActive(button);
                }
                else
                {
                    MakeInactive(button);
                }

                mFlowLayoutManager.ContainerControl.Controls.Add(button);

                index++;
            }

            
            // Re-apply active group appearance
            if (mActiveGroup!= null)
            {
                // DisposeControls cleared mActiveGroup, so it is non-null here only if the first
                // entry's button was made active above.
                MakeActive(mActiveGroup);
            }
            this.ResumeLayout();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Clears only the glow image and style. mActiveGroup is left unchanged, so callers that
        /// move the highlight call MakeActive afterwards.
        /// </summary>
        private void MakeInactive(ACUltraButton button)
        {
            if (button != null)
            {
                button.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
                button.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007Button;

                // Remove selected frame image 
                button.Appearance.ImageBackground = null;
            }
        }


        /// <summary>
        /// mActiveGroup is set before the image is loaded. Any exception from loading is swallowed,
        /// which leaves the button recorded as active but without the glow.
        /// </summary>
        private void MakeActive(ACUltraButton button)
        {
            if (button != null)
            {
                mActiveGroup = button;

                button.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007Button;

                try
                {
                    // Reads the glow image from the assembly's embedded resources by full manifest
                    // name. A new Image is created on every call.
                    Image selectedImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.Controls.Images.Office2007SelectedGlow.png"));
                    
                    if (selectedImage != null)
                    {
                        button.Appearance.ImageBackground              = selectedImage;
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// The event is raised on every click, including a click on the button that is already
        /// active.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            ACUltraButton clickedButton = sender as ACUltraButton;

            if(clickedButton != null)
            {
                // Make previously active button inactive
                if(mActiveGroup != null)
                {
                    MakeInactive(mActiveGroup);
                }

                // Make new button active
                MakeActive(clickedButton);

                // Raise active group change event
                OnGroupChangedEvent(new EventArgs());
            }
        }


        /// <summary>
        /// Children are copied into an array first, because disposing a WinForms control removes it
        /// from its parent's Controls collection while that collection is being walked.
        /// </summary>
        private void DisposeControls()
        {
            mActiveGroup = null;          
            
            Control[] children = new Control[mFlowLayoutManager.ContainerControl.Controls.Count];
            mFlowLayoutManager.ContainerControl.Controls.CopyTo(children, 0);
            foreach (Control child in children)
            {                  
                // Remove event listener
                ACUltraButton button = child as ACUltraButton;
                if (button != null)
                {
                    // Removal with a new delegate works because delegates compare equal when they
                    // share the same target and method.
                    button.Click -= new EventHandler(Button_Click);                    
                }                               

                // Dispose control
                if (child != null)
                {
                    child.Dispose();
                }
            }            
        }

        /// <summary>
        /// When there are no subscribers the event field is null, so the call is skipped.
        /// </summary>
        private void OnGroupChangedEvent(EventArgs e)
        {
            if (GroupChangedEvent != null)
                GroupChangedEvent(this, e);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Because the class lists IDisposable again, a call made through the interface runs this
        /// method, which disposes only the child buttons and separators.
        /// </summary>
        void IDisposable.Dispose()
        {
            DisposeControls();
        }

        #endregion                

        #region Designer Generated Code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container is disposed only on an explicit dispose, not from a
            // finalizer.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mFlowContainerPanel = new System.Windows.Forms.Panel();
            this.mFlowLayoutManager = new Infragistics.Win.Misc.UltraFlowLayoutManager( this.components );
            ((System.ComponentModel.ISupportInitialize)(this.mFlowLayoutManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mFlowContainerPanel
            // 
            this.mFlowContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mFlowContainerPanel.Location = new System.Drawing.Point( 3, 3 );
            this.mFlowContainerPanel.Name = "mFlowContainerPanel";
            this.mFlowContainerPanel.Size = new System.Drawing.Size( 140, 404 );
            this.mFlowContainerPanel.TabIndex = 0;
            // 
            // mFlowLayoutManager
            // 
            this.mFlowLayoutManager.ContainerControl = this.mFlowContainerPanel;
            this.mFlowLayoutManager.HorizontalAlignment = Infragistics.Win.Layout.DefaultableFlowLayoutAlignment.Center;
            this.mFlowLayoutManager.VerticalAlignment = Infragistics.Win.Layout.DefaultableFlowLayoutAlignment.Near;
            this.mFlowLayoutManager.VerticalGap = 1;
            // 
            // ACGroupPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add( this.mFlowContainerPanel );
            this.Margin = new System.Windows.Forms.Padding( 1 );
            this.Name = "ACGroupPicker";
            this.Padding = new System.Windows.Forms.Padding( 3 );
            this.Size = new System.Drawing.Size( 146, 410 );
            ((System.ComponentModel.ISupportInitialize)(this.mFlowLayoutManager)).EndInit();
            this.ResumeLayout( false );

        }
        #endregion

        #endregion

        #region Constants
        /// <summary>
        /// The key is compared against lower-cased group names, so it must stay lower case.
        /// </summary>
        public static readonly string SeperatorKey = "seperator";
        #endregion
    }
}
