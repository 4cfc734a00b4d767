/*
 * Defines the ArcMap dockable window that shows the shared text editor control. Its COM
 * registration files the class's CLSID key under the dockable-window category, so the host can
 * create it. When the window is shown, the host reads Caption and the control handle from
 * ChildHWND.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// The ArcMap dockable window that shows the shared survey text editor. It is registered under
    /// CommandShowSurveyDriversEditor.DockableWindowGuid.
    /// </summary>
    [Guid("2724e8e5-d0c8-41f6-8125-a8dbd531132b")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SurveyDrivers_ArcGIS.SurveyEditorDockableWindow")]
    public class SurveyEditorDockableWindow : IDockableWindowDef
    {
        #region COM Registration Function(s)
        [ComRegisterFunction(), ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            // The doubled braces make Format write literal braces around the Guid, giving
            // HKEY_CLASSES_ROOT\CLSID\{2724e8e5-...}. The category helper strips the
            // HKEY_CLASSES_ROOT\ prefix before writing the subkey.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxDockableWindows.Register(regKey);
        }

        [ComUnregisterFunction(), ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            // This must build the same key as RegisterFunction, or the category subkey written
            // there is not found and stays behind.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxDockableWindows.Unregister(regKey);
        }
        #endregion

        #region IDockableWindowDef implementation

        public string Caption
        {
            get { return "Survey Editor"; }
        }

        /// <summary>
        /// The window shows the one editor control that the ArcCatalog tab also shows.
        /// </summary>
        public int ChildHWND
        {
            // The handle is narrowed to an int, as the interface requires.
            get { return TextEditorGUI.GetTextEditorGUI().Handle.ToInt32(); }
        }

        public string Name
        {
            get { return "SurveyDrivers_ArcGIS_SurveyEditorDockableWindow"; }
        }

        public object UserData
        {
            get { return null; }
        }

        /// <summary>
        /// The hook is not kept, because the control is fetched through ChildHWND whenever the host
        /// asks.
        /// </summary>
        public void OnCreate(object hook)
        {
        }

        public void OnDestroy()
        {
        }

        #endregion
    }
}
