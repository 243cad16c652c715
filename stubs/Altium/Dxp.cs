// Stand-in for the Altium Designer SDK (namespaces DXP and EDP): Altium Designer is a CAD system and is not
// rebuilt here. This is its plain in-memory client: server modules with their commands and panel views,
// processes launched as "Server:Command", the workspace with its focused document and project, messages,
// progress counters and server options. The SDK's interface names are plain classes here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DXP
{
    public delegate void CommandProc(IServerDocumentView argContext, ref string argParameters);

    public delegate void CommandStateProc(IServerDocumentView argContext, ref string argParameters, ref bool enabled, ref bool @checked, ref bool visible, ref string caption, ref string imageFile);

    public static class GlobalVars
    {
        public static IClient Client { get; set; }
        public static IDXPWorkSpace DXPWorkSpace { get; set; }
    }

    public class IClient
    {
        public readonly List<ServerModule> Modules = new List<ServerModule>();
        public readonly List<ServerPanelView> Views = new List<ServerPanelView>();
        public readonly Dictionary<string, string> Options = new Dictionary<string, string>();
        public readonly List<string> Launched = new List<string>();
        public int PercentInits, PercentUpdates, PercentFinishes;

        public void AddServerView(ServerPanelView view)
        {
            Views.Add(view);
        }

        public void StartServer(string name)
        {
            // Only the name "PCB" starts anything here, and only while no PCB server exists yet;
            // Altium starts any installed server by its name.
            if (name == "PCB" && PCB.GlobalVars.PCBServer == null)
            {
                PCB.GlobalVars.PCBServer = new PCB.IPCB_ServerInterface(this);
            }
        }

        // Runs "Server:Command" as Altium does: only while the command's state handler enables it.
        public bool RunProcess(string process, string parameters)
        {
            Launched.Add(process + " " + parameters);
            var parts = process.Split(':');
            var module = Modules.FirstOrDefault(m => string.Equals(m.Name, parts[0], StringComparison.OrdinalIgnoreCase));
            return module != null && parts.Length == 2 && module.CommandLauncher.Launch(parts[1], parameters);
        }

        public void SendNotification(INotification notification)
        {
            foreach (var module in Modules.ToList())
            {
                module.ReceiveNotification(notification);
            }
        }
    }

    public class IGUIManager
    {
        private readonly IClient client;

        internal IGUIManager(IClient client)
        {
            this.client = client;
        }

        public bool GetPanelIsOpen(string name)
        {
            return client.Views.Any(v => v.Name == name && v.Form.Visible);
        }
    }

    public static class IClientHelper
    {
        public static IGUIManager GetGUIManager(this IClient client)
        {
            return new IGUIManager(client);
        }
    }

    public class CommandLauncher
    {
        private readonly Dictionary<string, Tuple<CommandProc, CommandStateProc>> commands = new Dictionary<string, Tuple<CommandProc, CommandStateProc>>(StringComparer.OrdinalIgnoreCase);

        public void RegisterCommand(string name, CommandProc handler, CommandStateProc state)
        {
            commands[name] = Tuple.Create(handler, state);
        }

        public bool Launch(string name, string parameters)
        {
            if (!commands.TryGetValue(name, out var command))
            {
                return false;
            }

            bool enabled = true, @checked = false, visible = true;
            string caption = name, image = "";
            command.Item2?.Invoke(null, ref parameters, ref enabled, ref @checked, ref visible, ref caption, ref image);
            if (enabled)
            {
                command.Item1(null, ref parameters);
            }

            return enabled;
        }
    }

    public abstract class ServerModule
    {
        public IClient Client { get; }
        public string Name { get; }
        public CommandLauncher CommandLauncher { get; } = new CommandLauncher();
        public readonly List<ServerPanelView> Views = new List<ServerPanelView>();

        protected ServerModule(IClient client, string name)
        {
            Client = client;
            Name = name;
            InitializeCommands();
            client?.Modules.Add(this);
        }

        protected virtual void InitializeCommands()
        {
        }

        public void AddServerView(ServerPanelView view)
        {
            Views.Add(view);
        }

        public void ReceiveNotification(INotification notification)
        {
            ReceiveNotificationImpl(notification);
        }

        protected virtual void ReceiveNotificationImpl(INotification notification)
        {
        }

        protected abstract IServerDocument NewDocumentInstance(string kind, string fileName);
    }

    public class ServerPanelForm : System.Windows.Forms.Form
    {
    }

    public class ServerPanelView
    {
        public ServerPanelForm Form { get; }
        public string Name { get; }
        public string Caption { get; }

        public ServerPanelView(ServerPanelForm form, string name, string caption)
        {
            Form = form;
            Name = name;
            Caption = caption;
        }
    }

    public class IServerDocumentView
    {
    }

    public class IServerDocument
    {
        public string Kind, FileName;

        public string GetKind()
        {
            return Kind;
        }
    }

    public class INotification
    {
        public string Type;
        public int Code;
        public object Data;

        public string GetNotificationType()
        {
            return Type;
        }

        public int GetNotificationCode()
        {
            return Code;
        }

        public object GetNotificationData()
        {
            return Data;
        }
    }

    public class IDataForDocumentNotification
    {
        public IServerDocument ServerDocument;

        public IServerDocument GetServerDocument()
        {
            return ServerDocument;
        }
    }

    public class IDXPWorkSpace
    {
        public IDXPDocument FocusedDocument;
        public IProject FocusedProject;
        public bool MessageViewShown;
        private readonly IMessagesManager messages = new IMessagesManager();

        public IMessagesManager DM_MessagesManager()
        {
            return messages;
        }

        public void DM_ShowMessageView()
        {
            // Only sets a flag here, where Altium opens its Messages panel.
            MessageViewShown = true;
        }

        public IDXPProject DM_FocusedProject()
        {
            return FocusedProject;
        }
    }

    public static class IDXPWorkSpaceHelper
    {
        public static IDXPDocument DM_FocusedDocument(this IDXPWorkSpace workSpace)
        {
            return workSpace?.FocusedDocument;
        }
    }

    public class IDXPDocument
    {
        public string Kind, FileName;

        public string DM_DocumentKind()
        {
            return Kind;
        }
    }

    public class IDXPProject
    {
    }

    public class IProject : IDXPProject
    {
        public readonly List<IProjectVariant> Variants = new List<IProjectVariant>();
        public IProjectVariant CurrentVariant;

        public int DM_ProjectVariantCount()
        {
            return Variants.Count;
        }
    }

    public static class IProjectHelper
    {
        public static IProjectVariant DM_CurrentProjectVariant(this IProject project)
        {
            return project?.CurrentVariant;
        }
    }

    public class IProjectVariant
    {
        public string Description;
        public readonly List<string> VariedDesignators = new List<string>();

        public string DM_Description()
        {
            return Description;
        }
    }

    public static class IProjectVariantHelper
    {
        // The variation of the component with this designator, or null when the variant leaves it as designed.
        public static object DM_FindComponentVariationByDesignator(this IProjectVariant variant, string designator)
        {
            // Gives the matching designator string itself, where Altium returns a component
            // variation object, so here only null or not null tells anything.
            return variant.VariedDesignators.FirstOrDefault(d => d == designator);
        }
    }

    public class Message
    {
        public string Class, Text, Source, Document, CallBackProcess, CallBackParameters;
        public int ImageIndex;
    }

    public class IMessagesManager
    {
        public readonly List<Message> Messages = new List<Message>();
        public int UpdateDepth;

        public void BeginUpdate()
        {
            UpdateDepth++;
        }

        public void EndUpdate()
        {
            UpdateDepth--;
        }

        public void ClearMessagesOfClass(string messageClass)
        {
            Messages.RemoveAll(m => m.Class == messageClass);
        }

        public void AddMessage(string messageClass, string text, string source, string document, string callBackProcess, string callBackParameters, int imageIndex, bool replaceable)
        {
            Messages.Add(new Message { Class = messageClass, Text = text, Source = source, Document = document, CallBackProcess = callBackProcess, CallBackParameters = callBackParameters, ImageIndex = imageIndex });
        }
    }

    public static class DXPConstant
    {
        public static readonly int[] ImageIndexErrorLevels = { 3, 4, 5, 6 };
    }

    public class IOptionsReader
    {
        protected readonly IClient Client;
        protected readonly string Server;

        internal IOptionsReader(IClient client, string server)
        {
            Client = client;
            Server = server;
        }

        public string ReadString(string section, string name, string defaultValue)
        {
            return Client.Options.TryGetValue(Server + "/" + section + "/" + name, out var value) ? value : defaultValue;
        }

        public bool ReadBoolean(string section, string name, bool defaultValue)
        {
            return bool.Parse(ReadString(section, name, defaultValue.ToString()));
        }
    }

    public class IOptionsWriter : IOptionsReader
    {
        internal IOptionsWriter(IClient client, string server) : base(client, server)
        {
        }

        public void WriteString(string section, string name, string value)
        {
            Client.Options[Server + "/" + section + "/" + name] = value;
        }

        public void WriteBoolean(string section, string name, bool value)
        {
            WriteString(section, name, value.ToString());
        }
    }

    public static class Utils
    {
        public static void RunCommand(string process, string parameters)
        {
            GlobalVars.Client.RunProcess(process, parameters);
        }

        public static void PercentInit(string caption, int count)
        {
            // Only counts the call and ignores the caption and count, where Altium shows a
            // progress bar; the update and finish calls below only count as well.
            GlobalVars.Client.PercentInits++;
        }

        public static void PercentUpdate()
        {
            GlobalVars.Client.PercentUpdates++;
        }

        public static void PercentFinish()
        {
            GlobalVars.Client.PercentFinishes++;
        }

        public static IOptionsReader ServerOptionsReader(string server)
        {
            return new IOptionsReader(GlobalVars.Client, server);
        }

        public static IOptionsWriter ServerOptionsWriter(string server)
        {
            return new IOptionsWriter(GlobalVars.Client, server);
        }
    }
}

namespace EDP
{
    public enum TComponentKind
    {
        eComponentKind_Normal,
        eComponentKind_Mechanical,
        eComponentKind_Graphical
    }

    public static class Utils
    {
        public static int MMsToCoord(double mm)
        {
            return (int)Math.Round(mm / 0.0254 * 10000);
        }

        public static double CoordToMMs(int coord)
        {
            return coord * 0.0254 / 10000;
        }
    }
}
