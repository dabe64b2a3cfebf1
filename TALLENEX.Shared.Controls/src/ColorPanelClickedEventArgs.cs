/*
 * Parameterless void delegate, so subscribers receive neither a sender nor event data.
 */
namespace TALLENEX.Shared.Controls
{
	public delegate void ColorPanelClickedHandler();
}
