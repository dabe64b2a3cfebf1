// Stand-in for the Inventor API's user interface: ribbons with their tabs and panels, the classic
// environments with their panel bars, button definitions and the user interface events. Only what
// 008 calls; the host's own ribbons and environments are the ones 008 names.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Inventor
{
    public enum InterfaceStyleEnum
    {
        kClassicInterface,
        kRibbonInterface
    }

    public delegate void ButtonDefinitionExecuteHandler(NameValueMap Context);

    public delegate void ResetCommandBarsHandler(ObjectsEnumerator CommandBars, NameValueMap Context);

    public delegate void ResetEnvironmentsHandler(ObjectsEnumerator Environments, NameValueMap Context);

    public delegate void ResetRibbonInterfaceHandler(NameValueMap Context);

    /// <summary>Named values handed to a command or an event.</summary>
    public class NameValueMap : Dictionary<string, object>
    {
    }

    /// <summary>A read-only list of objects handed to an event.</summary>
    public class ObjectsEnumerator : IEnumerable
    {
        private readonly List<object> mItems;

        public ObjectsEnumerator(IEnumerable<object> items)
        {
            mItems = new List<object>(items);
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>Items looked up by their internal name; an unknown name is an error, as in the host.</summary>
    public class NamedItems<T> : IEnumerable<T>
    {
        private readonly Dictionary<string, T> mItems = new Dictionary<string, T>();

        public T this[string name]
        {
            get
            {
                T item;
                if (!mItems.TryGetValue(name, out item))
                {
                    throw new ArgumentException("No item named " + name);
                }
                return item;
            }
        }

        internal T AddItem(string name, T item)
        {
            mItems.Add(name, item);
            return item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mItems.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The host's user interface: the ribbons of the Assembly and Part documents and the classic assembly environment.</summary>
    public class UserInterfaceManager
    {
        public UserInterfaceManager()
        {
            foreach (string ribbon in new[] { "Assembly", "Part" })
            {
                Ribbons.AddItem(ribbon, new Ribbon()).RibbonTabs.AddItem("id_AddInsTab", new RibbonTab());
            }
            Environments.AddItem("AMxAssemblyEnvironment", new Environment());
        }

        public InterfaceStyleEnum InterfaceStyle { get; set; } = InterfaceStyleEnum.kRibbonInterface;

        public NamedItems<Ribbon> Ribbons { get; } = new NamedItems<Ribbon>();

        public NamedItems<Environment> Environments { get; } = new NamedItems<Environment>();

        public UserInterfaceEvents UserInterfaceEvents { get; } = new UserInterfaceEvents();
    }

    public class Ribbon
    {
        public NamedItems<RibbonTab> RibbonTabs { get; } = new NamedItems<RibbonTab>();
    }

    public class RibbonTab
    {
        public RibbonPanels RibbonPanels { get; } = new RibbonPanels();
    }

    public class RibbonPanels : NamedItems<RibbonPanel>
    {
        public RibbonPanel Add(string displayName, string internalName, string clientId)
        {
            return AddItem(internalName, new RibbonPanel(displayName, clientId));
        }
    }

    public class RibbonPanel
    {
        public RibbonPanel(string displayName, string clientId)
        {
            DisplayName = displayName;
            ClientId = clientId;
        }

        public string DisplayName { get; }

        public string ClientId { get; }

        public CommandControls CommandControls { get; } = new CommandControls();
    }

    /// <summary>The buttons placed on a ribbon panel or a command bar, in order.</summary>
    public class CommandControls : IEnumerable<ButtonDefinition>
    {
        private readonly List<ButtonDefinition> mButtons = new List<ButtonDefinition>();

        public void AddButton(ButtonDefinition button)
        {
            mButtons.Add(button);
        }

        public IEnumerator<ButtonDefinition> GetEnumerator()
        {
            return mButtons.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A classic user interface environment.</summary>
    public class Environment
    {
        public PanelBar PanelBar { get; } = new PanelBar();
    }

    public class PanelBar
    {
        public CommandBar DefaultCommandBar { get; } = new CommandBar();
    }

    public class CommandBar
    {
        public CommandControls Controls { get; } = new CommandControls();
    }

    public class CommandManager
    {
        public ControlDefinitions ControlDefinitions { get; } = new ControlDefinitions();
    }

    /// <summary>The commands add-ins define, by internal name.</summary>
    public class ControlDefinitions : NamedItems<ButtonDefinition>
    {
        public ButtonDefinition AddButtonDefinition(string displayName, string internalName, string clientId, object standardIcon, object largeIcon)
        {
            return AddItem(internalName, new ButtonDefinition(displayName, clientId, standardIcon, largeIcon));
        }
    }

    /// <summary>A command button; the host raises OnExecute when the user presses it.</summary>
    public class ButtonDefinition
    {
        public ButtonDefinition(string displayName, string clientId, object standardIcon, object largeIcon)
        {
            DisplayName = displayName;
            ClientId = clientId;
            StandardIcon = standardIcon;
            LargeIcon = largeIcon;
        }

        public string DisplayName { get; }

        public string ClientId { get; }

        public object StandardIcon { get; }

        public object LargeIcon { get; }

        public event ButtonDefinitionExecuteHandler OnExecute;

        /// <summary>What the host does when the user presses the button.</summary>
        public void Execute()
        {
            OnExecute?.Invoke(new NameValueMap());
        }
    }

    /// <summary>Events the host raises when the user resets its command bars, environments or ribbons.</summary>
    public class UserInterfaceEvents
    {
        public event ResetCommandBarsHandler OnResetCommandBars;

        public event ResetEnvironmentsHandler OnResetEnvironments;

        public event ResetRibbonInterfaceHandler OnResetRibbonInterface;
    }
}
