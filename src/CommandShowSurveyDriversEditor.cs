/*
 * Adds an ArcMap command that opens a dockable editor window and loads into it the survey file
 * behind the feature layer selected in the table of contents. OnCreate keeps the application and
 * finds the window by a fixed ID. OnClick shows that window and hands the file path to
 * TextEditorUtil. Enabled re-reads the table of contents selection each time it is asked.
 * GetPathToFeatureDataset builds the path from the layer's workspace path and feature dataset
 * name, and COM registration places the class in the ArcMap commands category.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// A button that displays the Survey Editor ArcMap Window.
    /// 
    /// To use the command:
    ///    1) Select a survey point layer in the Table of Contents.
    /// </summary>
    [Guid("05953c09-9ba3-4bf5-a7ed-262859017787")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SurveyDrivers_ArcGIS.CommandShowSurveyDriversEditor")]  
    public sealed class CommandShowSurveyDriversEditor : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
    {
        /// <summary>
        /// SetupDockableWindow asks the application's dockable window manager for the window with
        /// this ID.
        /// </summary>
        public const string DockableWindowGuid = "{2724e8e5-d0c8-41f6-8125-a8dbd531132b}";

        /// <summary>
        /// Stays null until SetupDockableWindow finds the window, and OnClick does nothing while it
        /// is null.
        /// </summary>
        private IDockableWindow m_dockableWindow;

        /// <summary>
        /// Set in OnCreate and null when the hook is not an IApplication, in which case
        /// GetPathToFeatureDataset returns "" and the command stays disabled.
        /// </summary>
        private IApplication m_application;


        #region Component Category COM Registration

        /// <summary>
        /// Runs when the assembly is registered for COM and adds the class to the ArcMap commands
        /// component category so ArcMap can list it.
        /// </summary>
        [ComRegisterFunction(), ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction(), ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category registration - 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces produce literal braces around the GUID, giving a key such as
            // HKEY_CLASSES_ROOT\CLSID\{05953c09-9ba3-4bf5-a7ed-262859017787}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(regKey);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration - 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Builds the same key as registration so that the same category entry is removed.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(regKey);
        }

        #endregion

        public CommandShowSurveyDriversEditor()
        {
            m_category = "SELLANO Survey Drivers";
            m_caption = "Edit Survey File (SELLANO Survey Drivers)";  
            m_message = "Command displays the Survey Editor Window.";
            m_toolTip = "Display the Survey Editor Window.";
            m_name = "SurveyDrivers_ArcGIS_CommandShowSurveyDriversEditor";

            try
            {
                // Looks for an embedded resource named after the class, here
                // CommandShowSurveyDriversEditor.bmp; if it is missing, the failure is only traced
                // and the command has no image.
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // A null hook leaves m_enabled at the base class value and looks up no window.
            if (hook == null)
                return;

            m_application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;

            if (m_application != null)
            {
                // The window is looked up once, here, so OnClick depends on OnCreate having run
                // with an application hook.
                SetupDockableWindow();
            }
        }

        public override void OnClick()
        {
            if (m_dockableWindow != null)
            {
                m_dockableWindow.Show(true);
                // The file is loaded after the window is shown, and the selection is checked again
                // because it may have changed since Enabled was read.
                LoadSelectedSurvey();
            }
        }

        public override bool Enabled
        {
            get
            {
                // This command is only enabled when a survey layer is selected in the Table of Contents.
                string layerName = GetPathToFeatureDataset();

                // m_enabled is false outside ArcMap. Otherwise the command is enabled only when
                // the selected layer yields a non-empty path that SurveyFilesUtil accepts as a
                // survey file.
                return m_enabled && layerName != null && layerName != "" && SurveyFilesUtil.IsValidSurveyFile(layerName);
            }
        }

        #endregion

        private void SetupDockableWindow()
        {
            // Repeated calls keep the first window found.
            if (m_dockableWindow == null)
            {
                IDockableWindowManager windowManager = m_application as IDockableWindowManager;
                if (windowManager != null)
                {
                    UID dwID = new UIDClass();
                    dwID.Value = DockableWindowGuid;
                    m_dockableWindow = windowManager.GetDockableWindow(dwID);
                }
            }
        }

        private void LoadSelectedSurvey()
        {
            String fileName = GetPathToFeatureDataset();
            if (fileName != "" && SurveyFilesUtil.IsValidSurveyFile(fileName))
            {
                TextEditorUtil.LoadSurveyFileIntoTextViewer(fileName);
            }
            else
            {
                // Reached when the selection is no longer a survey layer, including when the path
                // lookup failed and returned "".
                System.Windows.Forms.MessageBox.Show("The selected feature layer in the Table of Contents is not a survey layer.", "Cannot load survey file contents.");
            }
        }

        private String GetPathToFeatureDataset()
        {
            try
            {
                if (m_application == null)
                    return "";
                // The Document is cast to IMxDocument below, so any application other than ArcMap
                // returns "" first.
                if (m_application.Name != "ArcMap")
                    return "";
                IMxDocument pMxDoc = (IMxDocument)m_application.Document;
                IContentsView contentsView = pMxDoc.CurrentContentsView;
                object o = contentsView.SelectedItem;

                // No selection, a group layer or any other item that is not a feature layer gives
                // "".
                if (!(o is IFeatureLayer))
                    return "";
                IFeatureLayer pLayer = (IFeatureLayer)o;
                if (pLayer == null)
                    return "";
                if (pLayer.FeatureClass == null)
                    return "";
                IFeatureClass pFeatureClass = pLayer.FeatureClass;
                IDataset pDataset = (IDataset)pFeatureClass;
                IWorkspace pWorkspace = pDataset.Workspace;
                IFeatureDataset pFeatureDs = pFeatureClass.FeatureDataset;
                // A feature class stored directly in the workspace has no feature dataset, so it
                // is not treated as a survey.
                if (pFeatureDs == null)
                    return "";

                // For example, a workspace path C:\data\site.gdb and a dataset named Survey1 give
                // C:\data\site.gdb\Survey1.
                return pWorkspace.PathName + @"\" + pFeatureDs.Name;
            }
            catch
            {
                // Any COM or cast failure also gives "", which every caller reads as "not a survey
                // layer".
                return "";
            }
        }

    }
}
