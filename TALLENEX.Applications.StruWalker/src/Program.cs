using System;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker
{
	/// <summary>
	/// The program's start: opens the main window, and in it the files named on the command line.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			using (StruWalkerForm form = new StruWalkerForm(args))
			{
				Application.Run(form);
			}
		}
	}
}
