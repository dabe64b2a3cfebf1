/*
 * Handler signature that pairs a sender with BeforeColumnLocalisationEventArgs for column-header
 * localisation events.
 */
namespace TALLENEX.Shared.Controls
{
	public delegate void BeforeColumnHeaderLocalisationEventHandler(object sender, BeforeColumnLocalisationEventArgs e);
}
