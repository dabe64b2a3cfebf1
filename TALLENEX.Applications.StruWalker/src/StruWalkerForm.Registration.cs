/*
 * Shows the registration prompt as a modal dialog owned by the main window, and disposes of it
 * once it closes.
 */
using TALLENEX.Applications.StruWalker.Controls;

namespace TALLENEX.Applications.StruWalker
{
	public partial class StruWalkerForm
	{
		partial void ShowRegistrationPrompt()
		{
			using (RegistrationPromptForm prompt = new RegistrationPromptForm())
			{
				prompt.ShowDialog(this);
			}
		}
	}
}
