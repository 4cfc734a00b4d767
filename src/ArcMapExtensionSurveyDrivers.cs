/*
 * Registers this class in the ArcMap extension category at COM registration, and, once ArcMap
 * starts it, keeps the application and adds the command
 * SurveyDrivers_ArcGIS.CommandShowSurveyDriversEditor to the feature layer context menu whenever a
 * document is created or opened. Startup must run before the document handlers, because they
 * depend on the application and document event references held in the fields. Before a document
 * closes, text editing is stopped.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

using ESRI.ArcGIS.esriSystem;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// ArcMap extension, with the required COM registration attributes.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1b9f580c-b037-4025-8f79-e68e01fcdd5a")]
    [ProgId("SurveyDrivers_ArcGIS.ArcMapExtensionSurveyDrivers")]
    public partial class ArcMapExtensionSurveyDrivers : IExtension
    {
        /// <summary>
        /// Set by Startup from its initialization data and cleared by Shutdown; null means the
        /// extension is not attached to an application.
        /// </summary>
        private ESRI.ArcGIS.Framework.IApplication m_application;
        private ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event m_docEvents = null;

        public ArcMapExtensionSurveyDrivers()
        {
          
        }
     
        #region Registration manager

        [ComVisible(false)]
        [ComRegisterFunction]
        private static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces are literal, so a GUID g becomes HKEY_CLASSES_ROOT\CLSID\{g}, the
            // class's CLSID key that MxExtension.Register files under the ArcMap extension
            // category.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxExtension.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxExtension.Unregister(regKey);
        }

        #endregion

        #region IExtension implementation

        public string Name
        {
            get { return "ArcMapExtensionSurveyDrivers"; }
        }

        public void Shutdown()
        {
            m_application = null;
        }

        public void Startup(ref object initializationData)
        {
            m_application = initializationData as IApplication;
            // Any initialization object that is not an IApplication leaves the extension idle,
            // with no document events set up.
            if (m_application == null)
                return;

            SetUpDocumentEvent(m_application.Document);
        }

        public void ArcMapExtensionSurveyDrivers_NewDocument()
        {
            SetUpContextMenuButton();
        }
        public void ArcMapExtensionSurveyDrivers_OpenDocument()
        {
            SetUpContextMenuButton();
        }


        public bool ArcMapExtensionSurveyDrivers_BeforeCloseDocument()
        {
            // Text editing is ended before the close goes ahead, and the handler then returns
            // false unconditionally.
            TextEditorUtil.StopEditing(false);
            return false;
        }

        private void SetUpContextMenuButton()
        {
            // Reads the document through m_docEvents, so that field must already hold the current
            // document when a new or open document event fires.
            IDocument doc = m_docEvents as IDocument;
            ICommandBars cmdBars = doc.CommandBars;

            UID cmdUid = new UIDClass();
            cmdUid.Value = "SurveyDrivers_ArcGIS.CommandShowSurveyDriversEditor";

            object missing = Type.Missing;
            UID uid = new UIDClass();
            uid.Value = "esriArcMapUI.FeatureLayerContextMenu";
            ICommandBar pCmdBar = cmdBars.Find(uid, false, false) as ICommandBar;
            ICommandItem cItem = pCmdBar.Find(cmdUid, false);

            // The command is added only when the menu lacks it, so opening several documents in
            // one session adds no duplicates; setting Group to true makes the new item begin a
            // group.
            if (cItem == null)
            {
                pCmdBar.Add(cmdUid, ref missing);
                cItem = pCmdBar.Find(cmdUid, false);
                cItem.Group = true;
            }
        }

        #endregion
    }
}
