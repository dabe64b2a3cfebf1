/*
 * Keeps an undo/redo history of ICommand objects in two stacks. New commands go onto the undo
 * stack and empty the redo stack. Undo calls UnExecute and moves the command to the redo stack,
 * and Redo calls Execute and moves it back. Every change except Clear raises CommandEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Utility.Commands
{
    public class CommandManager
    {
        private Stack<ICommand> mUndoCommands = new Stack<ICommand>();
        private Stack<ICommand> mRedoCommands = new Stack<ICommand>();

        public bool CanUndo
        {
            get { return mUndoCommands.Count > 0; }
        }

        public bool CanRedo
        {
            get { return mRedoCommands.Count > 0; }
        }

        public string UndoCaption
        {
            get 
            {
                if (mUndoCommands.Count > 0) return mUndoCommands.Peek().Caption;
                else return null;
            }
        }

        public string RedoCaption
        {
            get 
            {
                if (mRedoCommands.Count > 0) return mRedoCommands.Peek().Caption;
                else return null;
            }
        }

        public List<ICommand> UndoCommandList
        {
            get
            {
                // Enumerating a stack yields the newest command first, so the reverse below gives
                // oldest-first order; after pushing A then B, the list is [A, B].
                List<ICommand> commands = mUndoCommands.ToList();
                commands.Reverse();
                return commands;
            }
        }

        public event EventHandler CommandEvent;

        public bool Undo()
        {
            if (mUndoCommands.Count > 0)
            {
                // The command is popped before UnExecute runs, so if UnExecute throws, it is in
                // neither stack.
                ICommand cmd = mUndoCommands.Pop();
                cmd.UnExecute();
                mRedoCommands.Push(cmd);
                OnCommand();
                return true;
            }

            return false;
        }

        public bool Redo()
        {
            if (mRedoCommands.Count > 0)
            {
                ICommand cmd = mRedoCommands.Pop();
                cmd.Execute();
                mUndoCommands.Push(cmd);
                OnCommand();
                return true;
            }

            return false;
        }

        public void StoreAndExecute(ICommand command)
        {
            mUndoCommands.Push(command);
            // Any new command discards the redo history, so after undoing B and storing C, B can
            // no longer be redone.
            mRedoCommands.Clear();
            command.Execute();
            OnCommand();
        }

        /// <summary>
        /// Records a command without running Execute, unlike StoreAndExecute.
        /// </summary>
        public void Store(ICommand command)
        {
            mUndoCommands.Push(command);
            mRedoCommands.Clear();
            OnCommand();
        }

        public void Clear()
        {
            // No CommandEvent is raised here.
            mUndoCommands.Clear();
            mRedoCommands.Clear();
        }

        private void OnCommand()
        {
            if (CommandEvent != null)
            {
                CommandEvent(this, EventArgs.Empty);
            }
        }
    }
}
