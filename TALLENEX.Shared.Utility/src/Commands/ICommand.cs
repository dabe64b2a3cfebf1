/*
 * Contract pairing Execute with UnExecute, plus a read-only Caption string.
 */
namespace TALLENEX.Shared.Utility.Commands
{
    public interface ICommand
    {
        void Execute();
        void UnExecute();
        string Caption{get;}
    }
}
