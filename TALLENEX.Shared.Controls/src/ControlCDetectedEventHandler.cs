/*
 * Handler signature pairing a sender with ControlCDetectedEventArgs, the data handed to each
 * subscriber.
 */
namespace TALLENEX.Shared.Controls
{
	public delegate void ControlCDetectedEventHandler(object sender, ControlCDetectedEventArgs e);
}
