// Stand-in for ArcMap's user interface library (ESRI.ArcGIS.ArcMapUI) and for the ArcMap host itself: the
// application with its main window, dockable windows, document, document events, command bars and
// contents view, with only the members that the plug-in and its host call.
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.ArcMapUI
{
    #region Interfaces

    /// <summary>
    /// Marks the ArcMap application.
    /// </summary>
    public interface IMxApplication
    {
    }

    /// <summary>
    /// An ArcMap document.
    /// </summary>
    public interface IMxDocument
    {
        IContentsView CurrentContentsView { get; }
    }

    /// <summary>
    /// The table of contents.
    /// </summary>
    public interface IContentsView
    {
        object SelectedItem { get; set; }
    }

    public delegate void IDocumentEvents_NewDocumentEventHandler();
    public delegate void IDocumentEvents_OpenDocumentEventHandler();
    public delegate bool IDocumentEvents_BeforeCloseDocumentEventHandler();

    /// <summary>
    /// The events of an ArcMap document.
    /// </summary>
    public interface IDocumentEvents_Event
    {
        event IDocumentEvents_NewDocumentEventHandler NewDocument;
        event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;
    }

    #endregion

    #region Host

    /// <summary>
    /// The ArcMap host: an application named ArcMap with a main window, one document and dockable windows.
    /// Creating it makes it the running application.
    /// </summary>
    public class MxApplicationClass : IApplication, IMxApplication, IDockableWindowManager
    {
        /// <summary>
        /// The UID value of the feature layer context menu.
        /// </summary>
        public const string FeatureLayerContextMenu = "esriArcMapUI.FeatureLayerContextMenu";

        private readonly Form m_mainWindow = new Form();
        private readonly MxDocumentClass m_document;
        private readonly System.Collections.Generic.Dictionary<Guid, DockableWindowClass> m_dockableWindows =
            new System.Collections.Generic.Dictionary<Guid, DockableWindowClass>();

        public MxApplicationClass()
        {
            m_mainWindow.Text = "ArcMap";
            m_document = new MxDocumentClass(this);
            AppRefClass.s_running = this;
        }

        public string Name { get { return "ArcMap"; } }
        public IDocument Document { get { return m_document; } }
        public int hWnd { get { return m_mainWindow.Handle.ToInt32(); } }

        /// <summary>
        /// Creates the extension named by the UID and starts it with this application.
        /// </summary>
        public IExtension StartExtension(UID extensionID)
        {
            IExtension pExtension = (IExtension)Activator.CreateInstance(ComClasses.FindType(ComClasses.IdOf(extensionID)));
            object initializationData = this;
            pExtension.Startup(ref initializationData);
            return pExtension;
        }

        /// <summary>
        /// Creates the dockable window definition registered under the Guid once, calls its OnCreate, and
        /// gives the window.
        /// </summary>
        public IDockableWindow GetDockableWindow(UID guid)
        {
            Type pType = ComClasses.FindType(ComClasses.IdOf(guid));
            DockableWindowClass pWindow;
            if (!m_dockableWindows.TryGetValue(pType.GUID, out pWindow))
            {
                IDockableWindowDef pDefinition = (IDockableWindowDef)Activator.CreateInstance(pType);
                pDefinition.OnCreate(this);
                pWindow = new DockableWindowClass(pDefinition);
                m_dockableWindows[pType.GUID] = pWindow;
            }
            return pWindow;
        }
    }

    /// <summary>
    /// The ArcMap document: command bars with the feature layer context menu, the contents view, and the
    /// document events that the host raises.
    /// </summary>
    public class MxDocumentClass : IDocument, IMxDocument, IDocumentEvents_Event
    {
        private readonly CommandBarsClass m_commandBars;
        private readonly ContentsViewClass m_contentsView = new ContentsViewClass();

        public MxDocumentClass(IApplication pApplication)
        {
            m_commandBars = new CommandBarsClass(pApplication, MxApplicationClass.FeatureLayerContextMenu);
        }

        public event IDocumentEvents_NewDocumentEventHandler NewDocument;
        public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        public event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;

        public ICommandBars CommandBars { get { return m_commandBars; } }
        public IContentsView CurrentContentsView { get { return m_contentsView; } }

        /// <summary>
        /// Raises NewDocument, as ArcMap does when the user starts a new document.
        /// </summary>
        public void New()
        {
            if (NewDocument != null)
                NewDocument();
        }

        /// <summary>
        /// Raises OpenDocument, as ArcMap does when the user opens a document.
        /// </summary>
        public void Open()
        {
            if (OpenDocument != null)
                OpenDocument();
        }

        /// <summary>
        /// Raises BeforeCloseDocument; true when a handler cancels the close.
        /// </summary>
        public bool Close()
        {
            bool bCancel = false;
            if (BeforeCloseDocument != null)
            {
                foreach (IDocumentEvents_BeforeCloseDocumentEventHandler pHandler in BeforeCloseDocument.GetInvocationList())
                    bCancel |= pHandler();
            }
            return bCancel;
        }
    }

    /// <summary>
    /// The table of contents: the item the user selected.
    /// </summary>
    public class ContentsViewClass : IContentsView
    {
        public object SelectedItem { get; set; }
    }

    #endregion
}
