/*
 * Handler signature pairing a sender with OptionButtonClickedEventArgs for option button clicks.
 */
namespace TALLENEX.Shared.Controls
{
	public delegate void OptionButtonEventHandler(object sender, OptionButtonClickedEventArgs e);
}
