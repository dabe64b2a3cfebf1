using System.Collections.Generic;

namespace TALLENEX.Shared.Utility.Commands
{
    /// <summary>
    /// Several commands undone and redone as one step: Execute runs them in order, UnExecute in
    /// reverse order.
    /// </summary>
    public class CompoundCommand : ICommand
    {
        private string mCaption;
        private List<ICommand> mCommands;

        public CompoundCommand(string caption, IEnumerable<ICommand> commands)
        {
            mCaption = caption;
            mCommands = new List<ICommand>(commands);
        }

        public string Caption
        {
            get { return mCaption; }
        }

        public void Execute()
        {
            foreach (ICommand command in mCommands)
            {
                command.Execute();
            }
        }

        public void UnExecute()
        {
            for (int i = mCommands.Count - 1; i >= 0; i--)
            {
                mCommands[i].UnExecute();
            }
        }
    }
}
