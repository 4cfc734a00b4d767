/*
 * Catalog tab view labelled "Text" that shows a survey file's text in the shared TextEditorGUI
 * control. A static selection handler calls TextEditorUtil.StopEditing(false), stores the new
 * location and loads that location's survey file into the viewer. The location resolves to a
 * survey file when the location itself or its parent has a survey extension. The stored location
 * and event fields are static, so they are shared by every instance.
 */
using System;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.ArcCatalog;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
namespace SurveyDrivers_ArcGIS
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ProgIdAttribute("SurveyDrivers_ArcGIS.SvyViewSourceTab")]
    [GuidAttribute("ca77f19d-c72b-4ea9-9391-211a18944d50")]
    public partial class SvyViewSourceTab : IGxView
    {
        #region COM Registration Function(s)
        [ComVisible(false), ComRegisterFunction]
        static void RegisterFunction(Type registerType)
        {
            // Registration adds the class to the GxTabViews component category.
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces produce literal braces around the GUID, for example
            // "HKEY_CLASSES_ROOT\CLSID\{ca77f19d-...}".
            string guid = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GxTabViews.Register(guid);
        }
        static void ArcGISCategoryUnregistration(Type registerType)
        {
            string guid = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GxTabViews.Unregister(guid);
        }
        #endregion

        public bool Applies(IGxObject Selection)
        {
            // The tab is offered only for catalog text-file selections.
            return ((Selection != null) && (Selection is IGxTextFile));
        }

        public UID ClassID
        {
            // The UID value is the same string as the ProgId attribute.
            get { UID pUID = new UIDClass(); pUID.Value = "SurveyDrivers_ArcGIS.SvyViewSourceTab"; return pUID; }
        }

        public UID DefaultToolbarCLSID
        {
            get { return null; }
        }

        public string Name
        {
            get { return "Text"; }
        }

        public bool SupportsTools
        {
            get { return false; }
        }

        public void SystemSettingChanged(int flag, string section)
        {
            // Not used
        }

        public int hWnd
        {
            // This is the singleton editor control's window handle; the control is created on
            // first access.
            get { return TextEditorGUI.GetTextEditorGUI().Handle.ToInt32(); }
        }

        public void Deactivate()
        {
            DeactivateHelper();
        }

        public void Refresh()
        {
            // Reloads whatever survey file the stored location resolves to, or passes "" when
            // there is none.
            string strSurveyFile = GetSurveyFileName();
            TextEditorUtil.LoadSurveyFileIntoTextViewer(strSurveyFile);
        }

        public static IGxSelectionEvents_Event m_GxSelectionEvents;
        public static IGxDocumentEvents_Event m_GxDocumentEvents;
        /// <summary>
        /// Shared state read by RefreshSurvey and GetSurveyFileName.
        /// </summary>
        public static IGxObject m_Location = null;

        public static void SelectionChanged(IGxSelection Selection, ref object initiator)
        {
            TextEditorUtil.StopEditing(false);
            SetLocation(Selection.Location);
        }

        /// <summary>
        /// Refreshes the location itself or its parent, whichever carries a survey extension. Any
        /// exception is swallowed.
        /// </summary>
        public static void RefreshSurvey()
        {
            try
            {
                if (m_Location == null) return;
                if (m_Location.Parent == null) return;
                if (SurveyFilesUtil.IsValidSurveyFile(m_Location.FullName))
                    m_Location.Refresh();
                else
                    if (SurveyFilesUtil.IsValidSurveyFile(m_Location.Parent.FullName))
                    m_Location.Parent.Refresh();
            } catch { }
        }
        private static void SetLocation(IGxObject Location)
        {

            m_Location = Location;
            // The location is stored first because GetSurveyFileName reads it.
            string strSurveyFile = GetSurveyFileName();
            TextEditorUtil.LoadSurveyFileIntoTextViewer(strSurveyFile);

        }

        /// <summary>
        /// Returns "" when there is no location, no parent, or no survey extension on either. If a
        /// selected item's parent is "site.em", the parent's full name is returned.
        /// </summary>
        private static string GetSurveyFileName()
        {
            if (m_Location == null)
                return "";
            if (m_Location.Parent == null)
                return "";
            if (SurveyFilesUtil.IsValidSurveyFile(m_Location.FullName))
                return m_Location.FullName;
            else
                if (SurveyFilesUtil.IsValidSurveyFile(m_Location.Parent.FullName))
                    return m_Location.Parent.FullName;
            return "";
        }
    }
}
