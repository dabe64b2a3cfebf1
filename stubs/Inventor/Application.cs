// Stand-in for the Inventor API's application and add-in contract: the host program hands an add-in
// an ApplicationAddInSite on Activate, from which the add-in keeps the Application. Only what 008 calls.
namespace Inventor
{
    /// <summary>The contract an add-in implements; the host calls Activate when it loads the add-in.</summary>
    public interface ApplicationAddInServer
    {
        void Activate(ApplicationAddInSite addInSiteObject, bool firstTime);

        void Deactivate();

        void ExecuteCommand(int commandID);

        object Automation { get; }
    }

    /// <summary>What the host hands an add-in when it activates it.</summary>
    public class ApplicationAddInSite
    {
        public ApplicationAddInSite(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
    }

    /// <summary>The running host: its user interface, its commands and the document being edited.</summary>
    public class Application
    {
        public UserInterfaceManager UserInterfaceManager { get; } = new UserInterfaceManager();

        public CommandManager CommandManager { get; } = new CommandManager();

        /// <summary>The document the user is working on, as the host sets it.</summary>
        public Document ActiveDocument { get; set; }
    }
}
