/*
 * Checks the undo and redo history of CommandManager. A small command adds its value to a shared
 * list and takes it out again, so each step shows in the list's contents.
 */
using System.Collections.Generic;
using TALLENEX.Shared.Utility.Commands;
using Xunit;

namespace TALLENEX.Tests.Utility
{
    public class CommandManagerTests
    {
        class AddCommand : ICommand
        {
            private readonly List<int> mValues;
            private readonly int mValue;

            public AddCommand(List<int> values, int value)
            {
                mValues = values;
                mValue = value;
            }

            public void Execute() { mValues.Add(mValue); }
            /// <summary>
            /// List.Remove takes out only the first equal value, so with duplicate values undo
            /// removes the earliest copy.
            /// </summary>
            public void UnExecute() { mValues.Remove(mValue); }
            public string Caption { get { return "Add " + mValue; } }
        }

        [Fact]
        public void UndoAndRedoStepThroughTheHistory()
        {
            List<int> values = new List<int>();
            CommandManager manager = new CommandManager();
            manager.StoreAndExecute(new AddCommand(values, 1));
            manager.StoreAndExecute(new AddCommand(values, 2));
            Assert.Equal(new[] { 1, 2 }, values);
            // Index 0 holds the older of the two stored commands.
            Assert.Equal("Add 1", manager.UndoCommandList[0].Caption);

            Assert.True(manager.Undo());
            Assert.Equal(new[] { 1 }, values);
            // After the undo, the redo caption names the command that was just undone.
            Assert.Equal("Add 2", manager.RedoCaption);

            Assert.True(manager.Redo());
            Assert.Equal(new[] { 1, 2 }, values);
            // Returns false once nothing is left to redo.
            Assert.False(manager.Redo());
        }

        [Fact]
        public void ANewCommandDropsTheRedoSteps()
        {
            List<int> values = new List<int>();
            CommandManager manager = new CommandManager();
            manager.StoreAndExecute(new AddCommand(values, 1));
            manager.Undo();
            // Storing a command after an undo drops the redo step, so 1 never comes back.
            manager.StoreAndExecute(new AddCommand(values, 3));

            Assert.False(manager.CanRedo);
            Assert.Equal(new[] { 3 }, values);
            Assert.True(manager.Undo());
            // Only the newer command remains in the history, so a second undo returns false.
            Assert.False(manager.Undo());
            Assert.Empty(values);
        }
    }
}
