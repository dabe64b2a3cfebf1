/*
 * Declares the signatures of callbacks that are marshalled across threads: no argument, a progress
 * start value, a progress value with status text, and an event-style sender with arguments.
 */
namespace TALLENEX.Applications.StruWalker.Controls
{
    internal delegate void CrossThreadCallback();
    internal delegate void CrossThreadTaskStartedCallback(int progressValue);
    internal delegate void CrossThreadProgressChangedCallback(int progressValue, string statusText);
    internal delegate void CrossThreadEventCallback(object sender,System.EventArgs e);
}
