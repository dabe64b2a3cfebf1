/*
 * Progress contract: start with a maximum, report values with status text or timed messages, then
 * end.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public interface IProgress
	{
		void TaskStarted(int progressMaximum);
		void UpdateTaskProgress(int progressValue, string statusText);
		void UpdateTaskTimedMessage(string statusText, int interval);
		void TaskEnded();
	}
}
