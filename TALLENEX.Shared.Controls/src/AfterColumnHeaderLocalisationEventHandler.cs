/*
 * Signature for column-header localisation handlers, taking a sender and
 * AfterColumnLocalisationEventArgs.
 */
namespace TALLENEX.Shared.Controls
{
	public delegate void AfterColumnHeaderLocalisationEventHandler(object sender, AfterColumnLocalisationEventArgs e);
}
