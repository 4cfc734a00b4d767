// Stand-in for the ArcObjects application framework (ESRI.ArcGIS.Framework): the application, its
// documents, command bars, commands, extensions, dockable windows, the mouse cursor and the reference to
// the running application, with only the members that the plug-in and its host call.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    #region Application and document

    /// <summary>
    /// A running desktop application.
    /// </summary>
    public interface IApplication
    {
        string Name { get; }
        IDocument Document { get; }
        int hWnd { get; }
    }

    /// <summary>
    /// An application's document.
    /// </summary>
    public interface IDocument
    {
        ICommandBars CommandBars { get; }
    }

    /// <summary>
    /// An extension, started with the application.
    /// </summary>
    public interface IExtension
    {
        string Name { get; }
        void Startup(ref object initializationData);
        void Shutdown();
    }

    #endregion

    #region Commands

    /// <summary>
    /// A command on a command bar.
    /// </summary>
    public interface ICommand
    {
        string Caption { get; }
        bool Enabled { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    /// <summary>
    /// The command bars of a document.
    /// </summary>
    public interface ICommandBars
    {
        ICommandItem Find(object identifier, bool noRecurse, bool noCreate);
    }

    /// <summary>
    /// A command bar: a toolbar or a menu.
    /// </summary>
    public interface ICommandBar
    {
        ICommandItem Find(object identifier, bool noRecurse);
        ICommandItem Add(object identifier, ref object index);
    }

    /// <summary>
    /// An item on a command bar.
    /// </summary>
    public interface ICommandItem
    {
        string Caption { get; }
        bool Group { get; set; }
        bool Enabled { get; }
        void Execute();
    }

    /// <summary>
    /// The host's command bars, one a UID value.
    /// </summary>
    public class CommandBarsClass : ICommandBars
    {
        private readonly System.Collections.Generic.Dictionary<string, CommandBarClass> m_bars =
            new System.Collections.Generic.Dictionary<string, CommandBarClass>(StringComparer.OrdinalIgnoreCase);
        public CommandBarsClass(IApplication pApplication, params string[] barNames)
        {
            foreach (string sName in barNames)
                m_bars[sName] = new CommandBarClass(sName, pApplication);
        }

        public ICommandItem Find(object identifier, bool noRecurse, bool noCreate)
        {
            CommandBarClass pBar;
            return m_bars.TryGetValue(ComClasses.IdOf(identifier), out pBar) ? pBar : null;
        }
    }

    /// <summary>
    /// A command bar holding command items; Add creates the command named by its UID and calls its
    /// OnCreate with the application.
    /// </summary>
    public class CommandBarClass : ICommandBar, ICommandItem
    {
        private readonly string m_name;
        private readonly IApplication m_application;
        private readonly System.Collections.Generic.List<CommandItemClass> m_items = new System.Collections.Generic.List<CommandItemClass>();

        public CommandBarClass(string name, IApplication pApplication)
        {
            m_name = name;
            m_application = pApplication;
        }

        /// <summary>
        /// The items on the bar, in order.
        /// </summary>
        public System.Collections.Generic.IList<CommandItemClass> Items
        {
            get { return m_items.AsReadOnly(); }
        }

        public ICommandItem Find(object identifier, bool noRecurse)
        {
            string sId = ComClasses.IdOf(identifier);
            return m_items.FirstOrDefault(i => i.Matches(sId));
        }

        public ICommandItem Add(object identifier, ref object index)
        {
            Type pType = ComClasses.FindType(ComClasses.IdOf(identifier));
            ICommand pCommand = (ICommand)Activator.CreateInstance(pType);
            pCommand.OnCreate(m_application);
            CommandItemClass pItem = new CommandItemClass(pType, pCommand);
            if (index is int)
                m_items.Insert((int)index, pItem);
            else
                m_items.Add(pItem);
            return pItem;
        }

        public string Caption { get { return m_name; } }
        public bool Group { get; set; }
        public bool Enabled { get { return true; } }
        public void Execute() { }
    }

    /// <summary>
    /// A command on a bar: Enabled asks the command, Execute clicks it when enabled.
    /// </summary>
    public class CommandItemClass : ICommandItem
    {
        private readonly Type m_type;
        private readonly ICommand m_command;

        public CommandItemClass(Type pType, ICommand pCommand)
        {
            m_type = pType;
            m_command = pCommand;
        }

        internal bool Matches(string id)
        {
            return ComClasses.Matches(m_type, id);
        }

        public string Caption { get { return m_command.Caption; } }
        public bool Group { get; set; }
        public bool Enabled { get { return m_command.Enabled; } }

        public void Execute()
        {
            if (m_command.Enabled)
                m_command.OnClick();
        }
    }

    #endregion

    #region Dockable windows

    /// <summary>
    /// Gives an application's dockable windows.
    /// </summary>
    public interface IDockableWindowManager
    {
        IDockableWindow GetDockableWindow(UID guid);
    }

    /// <summary>
    /// A window docked in the application.
    /// </summary>
    public interface IDockableWindow
    {
        string Caption { get; }
        void Show(bool Show);
        bool IsVisible();
    }

    /// <summary>
    /// Implemented by a class that defines a dockable window: ChildHWND is the handle of the control it shows.
    /// </summary>
    public interface IDockableWindowDef
    {
        string Caption { get; }
        int ChildHWND { get; }
        string Name { get; }
        object UserData { get; }
        void OnCreate(object hook);
        void OnDestroy();
    }

    /// <summary>
    /// The host's dockable window: a tool window holding the definition's control.
    /// </summary>
    public class DockableWindowClass : IDockableWindow
    {
        private readonly IDockableWindowDef m_definition;
        private Form m_form;

        public DockableWindowClass(IDockableWindowDef pDefinition)
        {
            m_definition = pDefinition;
        }

        /// <summary>
        /// The window, once shown.
        /// </summary>
        public Form Form
        {
            get { return m_form; }
        }

        public string Caption
        {
            get { return m_definition.Caption; }
        }

        public void Show(bool Show)
        {
            if (m_form == null || m_form.IsDisposed)
            {
                m_form = new Form();
                m_form.Text = m_definition.Caption;
                m_form.Size = new System.Drawing.Size(640, 480);
                Control pChild = Control.FromHandle(new IntPtr(m_definition.ChildHWND));
                pChild.Dock = DockStyle.Fill;
                m_form.Controls.Add(pChild);
                // Closing the window hides it and keeps the control, as a dockable window does.
                m_form.FormClosing += (s, e) => { e.Cancel = e.CloseReason == CloseReason.UserClosing; m_form.Hide(); };
            }
            if (Show)
                m_form.Show();
            else
                m_form.Hide();
        }

        public bool IsVisible()
        {
            return m_form != null && !m_form.IsDisposed && m_form.Visible;
        }
    }

    #endregion

    #region Mouse cursor and application reference

    /// <summary>
    /// Sets the mouse cursor.
    /// </summary>
    public interface MouseCursor
    {
        void SetCursor(object cursorID);
    }

    /// <summary>
    /// Sets the cursor of the application's windows: 2 is the wait cursor, anything else the default.
    /// </summary>
    public class MouseCursorClass : MouseCursor
    {
        public void SetCursor(object cursorID)
        {
            Cursor.Current = (cursorID is int && (int)cursorID == 2) ? Cursors.WaitCursor : Cursors.Default;
        }
    }

    /// <summary>
    /// The running application, as IApplication and, in ArcCatalog, IGxApplication. The host application
    /// that was created last is the running one.
    /// </summary>
    public class AppRefClass : IApplication, IGxApplication
    {
        internal static IApplication s_running;

        private static IApplication Running
        {
            get
            {
                if (s_running == null)
                    throw new InvalidOperationException("No application is running.");
                return s_running;
            }
        }

        public string Name { get { return Running.Name; } }
        public IDocument Document { get { return Running.Document; } }
        public int hWnd { get { return Running.hWnd; } }
        public IGxSelection Selection { get { return ((IGxApplication)Running).Selection; } }
        public IGxCatalog Catalog { get { return ((IGxApplication)Running).Catalog; } }
    }

    #endregion

    #region Finding classes

    /// <summary>
    /// Finds a class named in a UID by its ProgId or Guid among the loaded types, and in the assemblies
    /// beside the host, as COM finds a registered class.
    /// </summary>
    public static class ComClasses
    {
        /// <summary>
        /// The ProgId or Guid that a UID or string names.
        /// </summary>
        public static string IdOf(object identifier)
        {
            UID pUid = identifier as UID;
            return Convert.ToString(pUid != null ? pUid.Value : identifier);
        }

        public static bool Matches(Type pType, string id)
        {
            ProgIdAttribute pProgId = (ProgIdAttribute)Attribute.GetCustomAttribute(pType, typeof(ProgIdAttribute));
            if (pProgId != null && string.Equals(pProgId.Value, id, StringComparison.OrdinalIgnoreCase))
                return true;
            Guid guid;
            return Attribute.IsDefined(pType, typeof(GuidAttribute)) && Guid.TryParse(id, out guid) && pType.GUID == guid;
        }

        public static Type FindType(string id)
        {
            Type pType = Search(AppDomain.CurrentDomain.GetAssemblies(), id);
            if (pType == null)
            {
                string sFolder = AppDomain.CurrentDomain.BaseDirectory;
                Assembly[] assemblies = System.IO.Directory.GetFiles(sFolder, "*.dll")
                    .Select(f => { try { return Assembly.LoadFrom(f); } catch { return null; } })
                    .Where(a => a != null).ToArray();
                pType = Search(assemblies, id);
            }
            if (pType == null)
                throw new COMException("Class not registered: " + id);
            return pType;
        }

        private static Type Search(Assembly[] assemblies, string id)
        {
            foreach (Assembly pAssembly in assemblies)
            {
                Type[] types;
                try { types = pAssembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type pType in types)
                {
                    if (pType.IsClass && !pType.IsAbstract && Matches(pType, id))
                        return pType;
                }
            }
            return null;
        }
    }

    #endregion
}
