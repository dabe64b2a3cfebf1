/*
 * Keeps the machine's minimum and maximum mitre cut angle editors as a valid range and lets Return
 * end editing in either one. When editing ends in one editor, if the maximum has fallen below the
 * minimum, the other editor is set to the value just entered. The two pairs of handlers are mirror
 * images, and Dispose releases the form's component container.
 */
using System;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
  public partial class StruWalkerOptionsForm : TALLENEX.Shared.Controls.Forms.BaseFormLite
  {
    private void mMachineMitreCutMinAngleEdit_AfterExitEditMode( object sender ,
                                                                 EventArgs e )
    {
      // Values are cast to double so they compare as numbers. For example, raising the minimum to
      // 50 while the maximum is 40 sets the maximum to 50, so the range never inverts.
      if ( ( double ) this.mMachineMitreMaxCutAngleEdit.Value <
           ( double ) this.mMachineMitreMinCutAngleEdit.Value )
      {
        this.mMachineMitreMaxCutAngleEdit.Value =
          this.mMachineMitreMinCutAngleEdit.Value ;
      }
    }

    // ========================================================================
    private void mMachineMitreCutMaxAngleEdit_AfterExitEditMode( object sender ,
                                                                 EventArgs e )
    {
      // This mirrors the minimum handler. Lowering the maximum to 30 while the minimum is 45 sets
      // the minimum to 30.
      if ( ( double ) this.mMachineMitreMinCutAngleEdit.Value >
           ( double ) this.mMachineMitreMaxCutAngleEdit.Value )
      {
        this.mMachineMitreMinCutAngleEdit.Value =
          this.mMachineMitreMaxCutAngleEdit.Value ;
      }
    }

    // ========================================================================
    private void mMachineMitreCutMinAngleEdit_KeyDown( object            sender ,
                                                       KeyEventArgs e )
    {
      TALLENEX.Shared.Controls.ACUltraNumericEditor lACUltraNumericEditor =
        sender as TALLENEX.Shared.Controls.ACUltraNumericEditor ;

      // Only an ACUltraNumericEditor sender is handled; any other sender returns without effect.
      if ( lACUltraNumericEditor == null )
      {
        return ;
      }

      // Return is acted on only when the control has an inner Editor, which avoids a null
      // dereference.
      if ( e.KeyCode == Keys.Return &&
           lACUltraNumericEditor.Editor != null )
      {
        lACUltraNumericEditor.Editor.ExitEditMode( true ,
                                                   true ) ;
      }
    }

    // ========================================================================
    private void mMachineMitreCutMaxAngleEdit_KeyDown( object         sender ,
                                                       KeyEventArgs e )
    {
      TALLENEX.Shared.Controls.ACUltraNumericEditor lACUltraNumericEditor =
        sender as TALLENEX.Shared.Controls.ACUltraNumericEditor ;

      if(lACUltraNumericEditor == null)
      {
        return ;
      }

      if ( e.KeyCode     == Keys.Return      &&
           lACUltraNumericEditor.Editor != null )
      {
        lACUltraNumericEditor.Editor.ExitEditMode( true ,
                                                   true ) ;
      }
    }
    protected override void Dispose( bool disposing )
    {
      // The component container is released only on an explicit dispose, not during finalization.
      if ( disposing && ( this.components != null ) )
      {
        this.components.Dispose( ) ;
      }
      base.Dispose( disposing ) ;
    }
  }
}
