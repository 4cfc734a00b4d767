// Stand-in for ArcCatalog's libraries (ESRI.ArcGIS.Catalog, ESRI.ArcGIS.CatalogUI, ESRI.ArcGIS.ArcCatalog)
// and for the ArcCatalog host itself: the application with its main window, catalog, selection and gx
// objects, with only the members that the plug-in and its host call.
using System;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.Catalog
{
    #region Interfaces

    /// <summary>
    /// An item of the catalog tree.
    /// </summary>
    public interface IGxObject
    {
        string FullName { get; }
        string Name { get; }
        IGxObject Parent { get; }
        void Refresh();
    }

    /// <summary>
    /// A text file in the catalog.
    /// </summary>
    public interface IGxTextFile : IGxObject
    {
    }

    /// <summary>
    /// The catalog.
    /// </summary>
    public interface IGxCatalog
    {
    }

    /// <summary>
    /// The catalog's selection.
    /// </summary>
    public interface IGxSelection
    {
        IGxObject Location { get; }
    }

    public delegate void IGxSelectionEvents_OnSelectionChangedEventHandler(IGxSelection Selection, ref object initiator);

    /// <summary>
    /// The events of the catalog's selection.
    /// </summary>
    public interface IGxSelectionEvents_Event
    {
        event IGxSelectionEvents_OnSelectionChangedEventHandler OnSelectionChanged;
    }

    public delegate void IGxCatalogEvents_OnObjectRefreshedEventHandler(string Name);

    /// <summary>
    /// The events of the catalog.
    /// </summary>
    public interface IGxCatalogEvents_Event
    {
        event IGxCatalogEvents_OnObjectRefreshedEventHandler OnObjectRefreshed;
    }

    #endregion

    #region Host

    /// <summary>
    /// The host's catalog: makes gx objects of paths and raises OnObjectRefreshed when one is refreshed.
    /// </summary>
    public class GxCatalogClass : IGxCatalog, IGxCatalogEvents_Event
    {
        public event IGxCatalogEvents_OnObjectRefreshedEventHandler OnObjectRefreshed;

        /// <summary>
        /// A folder for a directory, else a text file.
        /// </summary>
        public IGxObject GetObjectFromFullName(string Name)
        {
            string sFullName = Path.GetFullPath(Name);
            if (Directory.Exists(sFullName))
                return new GxObjectClass(this, sFullName);
            return new GxTextFileClass(this, sFullName);
        }

        internal void ObjectRefreshed(string Name)
        {
            if (OnObjectRefreshed != null)
                OnObjectRefreshed(Name);
        }
    }

    /// <summary>
    /// A file or folder in the catalog; its parent is the folder above.
    /// </summary>
    public class GxObjectClass : IGxObject
    {
        private readonly GxCatalogClass m_catalog;
        private readonly string m_fullName;

        public GxObjectClass(GxCatalogClass pCatalog, string fullName)
        {
            m_catalog = pCatalog;
            m_fullName = fullName;
        }

        public string FullName { get { return m_fullName; } }
        public string Name { get { return Path.GetFileName(m_fullName); } }

        public IGxObject Parent
        {
            get
            {
                string sParent = Path.GetDirectoryName(m_fullName);
                return sParent == null ? null : new GxObjectClass(m_catalog, sParent);
            }
        }

        public void Refresh()
        {
            m_catalog.ObjectRefreshed(m_fullName);
        }
    }

    /// <summary>
    /// A text file in the catalog.
    /// </summary>
    public class GxTextFileClass : GxObjectClass, IGxTextFile
    {
        public GxTextFileClass(GxCatalogClass pCatalog, string fullName)
            : base(pCatalog, fullName)
        {
        }
    }

    /// <summary>
    /// The catalog's selection: Select sets the location and raises OnSelectionChanged.
    /// </summary>
    public class GxSelectionClass : IGxSelection, IGxSelectionEvents_Event
    {
        private IGxObject m_location;

        public event IGxSelectionEvents_OnSelectionChangedEventHandler OnSelectionChanged;

        public IGxObject Location { get { return m_location; } }

        public void Select(IGxObject Location)
        {
            m_location = Location;
            object initiator = null;
            if (OnSelectionChanged != null)
                OnSelectionChanged(this, ref initiator);
        }
    }

    #endregion
}

namespace ESRI.ArcGIS.CatalogUI
{
    /// <summary>
    /// The ArcCatalog application.
    /// </summary>
    public interface IGxApplication
    {
        IGxSelection Selection { get; }
        IGxCatalog Catalog { get; }
    }

    /// <summary>
    /// A view of the selected catalog item, such as a tab.
    /// </summary>
    public interface IGxView
    {
        void Activate(IGxApplication Application, IGxCatalog Catalog);
        bool Applies(IGxObject Selection);
        UID ClassID { get; }
        UID DefaultToolbarCLSID { get; }
        void Deactivate();
        int hWnd { get; }
        string Name { get; }
        void Refresh();
        bool SupportsTools { get; }
        void SystemSettingChanged(int flag, string section);
    }
}

namespace ESRI.ArcGIS.ArcCatalog
{
    /// <summary>
    /// The events of the ArcCatalog document.
    /// </summary>
    public interface IGxDocumentEvents_Event
    {
    }

    /// <summary>
    /// The ArcCatalog host: an application named ArcCatalog with a main window, a catalog and a selection.
    /// Creating it makes it the running application.
    /// </summary>
    public class GxApplicationClass : IApplication, IGxApplication
    {
        private readonly Form m_mainWindow = new Form();
        private readonly GxCatalogClass m_catalog = new GxCatalogClass();
        private readonly GxSelectionClass m_selection = new GxSelectionClass();

        public GxApplicationClass()
        {
            m_mainWindow.Text = "ArcCatalog";
            AppRefClass.s_running = this;
        }

        public string Name { get { return "ArcCatalog"; } }
        public IDocument Document { get { return null; } }
        public int hWnd { get { return m_mainWindow.Handle.ToInt32(); } }
        public IGxSelection Selection { get { return m_selection; } }
        public IGxCatalog Catalog { get { return m_catalog; } }
    }
}
