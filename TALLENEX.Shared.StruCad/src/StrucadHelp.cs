/*
 * Opens the product's help file, either at a numbered topic or at its default page. It only does
 * so while one of a fixed set of named windows is open and not minimized.
 */
using System;
using System.Windows.Forms;
using System.IO;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.StruCad
{
	public class StrucadHelp
	{
		/// <summary>
		/// Values count up by one from 6000, so CheckIn is 6002 and View3D is 6033; MemberGrid
		/// breaks the sequence at 70000.
		/// </summary>
		public enum ID
		{
			ModelManager = 6000,
			Connection,
			CheckIn,
			CheckOut,
			GetLatest,
			GetIssueUpdateFiles,
			AdminModelBrowser,
			AdminUserBrowser,
			ItemBrowser,
			NewUser,
			EditUser,
			MemberFilter,
			NewModel,
			EditModelDescription,
			RestoreModel,
			NewStandaloneModel,
			LayerBrowser,
			ColourLegend,
			FileConfiguration,
			AddFileConfiguration,
			IssuePane,
			BackupRestore,
			NotificationsPane,
			OptionsPane,
			ServerOptionsPane,
			PutIssueDialog,
			TextEditor,
			TextEditorDifferent,
			CreateMessage,
			EventLogPane,
			ReportExport,
			ModelHistory,
			ErrorPane,
			View3D,
			MemberGrid = 70000,
		}

		/// <summary>
		/// Built once, when the class is first used.
		/// </summary>
		private static string mHelpFile = Path.Combine(Constants.Directories.StruCadPath, Constants.Files.StruCadHelpFile); 

		#region Methods
		/// <summary>
		/// Shows help dialogue for the current control
		/// </summary>
		/// <param name="control"></param>
		public static void ShowHelp(Control control, int id)
		{
			// Names are tried in this order and the first open form wins.
			Form topForm = Application.OpenForms["MainShellForm"];
			if(topForm == null)
				topForm = Application.OpenForms["StruWalkerShellForm"];
			if(topForm == null)
				topForm = Application.OpenForms["MainCad2dForm"];
			if(topForm == null)
				topForm = Application.OpenForms["MainCad3dForm"];
			if(topForm == null)
				topForm = Application.OpenForms["LoginForm"];

			// With no matching form, or a minimized one, nothing is shown.
			if(topForm != null && topForm.WindowState != FormWindowState.Minimized)
			{
				// The id is passed as a decimal string topic id, e.g. 6002 becomes "6002".
				if(id != Constants.UserInterface.DefaultContextHelpID)
					Help.ShowHelp(control, mHelpFile, HelpNavigator.TopicId, Convert.ToString(id));
				else
					Help.ShowHelp(control, mHelpFile);
			}
		}
		#endregion

		#region Constructor
		public StrucadHelp()
		{}
		#endregion
	}
}
