using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;

using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Provides ArcGIS workspace factory for USACE survey files.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("SurveyDrivers_ArcGIS.SvyWorkspaceFactoryHelperHelper")]
    [System.Runtime.InteropServices.Guid("61e8e7c7-b6ba-4586-9623-052ea2491849")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class SvyWorkspaceFactoryHelper : IPlugInWorkspaceFactoryHelper
    {
        #region Registration
        [ComRegisterFunction()]
        public static void RegisterFunction(string regKey)
        {
            // Called by regasm and ESRIRegAsm. This adds the class to the ArcGIS plug-in workspace
            // factory helper category so ArcGIS can find the class.
            PlugInWorkspaceFactoryHelpers.Register(regKey);
        }

        [ComUnregisterFunction()]
        public static void UnregisterFunction(string regKey)
        {
            PlugInWorkspaceFactoryHelpers.Unregister(regKey);
        }
        #endregion

        #region PlugInWorkspaceFactoryHelper Implementation

        /// <summary>
        /// Returns a description of a dataset type.
        /// </summary>`
        /// <param name="DatasetType">Dataset type</param>`
        /// <returns>Type description</returns>`
        public string get_DatasetDescription(esriDatasetType DatasetType)
        {
            switch (DatasetType)
            {
                case esriDatasetType.esriDTFeatureClass:
                    return "USACE Survey Feature Class";
                case esriDatasetType.esriDTFeatureDataset:
                    return "USACE Survey Feature Dataset";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns a description of a workspace.
        /// </summary>`
        /// <param name="plural">Determines whether singular or plural form must be returned</param>`
        /// <returns>Workspace description</returns>`
        public string get_WorkspaceDescription(bool plural)
        {
            // The same text is returned whether the plural flag is true or false.
            return "USACE Survey File Workspace";
        }
        /// <summary>
        /// Indicates whether SQL queries against this data type are supported.
        /// </summary>`
        /// <returns>True if queries are supported, false if not</returns>`
        /// <remarks>USACE Survey files do not currently support SQL queries.</remarks>
        public bool CanSupportSQL
        {
            get { return false;	}
        }
        /// <summary>
        /// The name of this data type.
        /// </summary>`
        /// <remarks>
        /// This name appears in the ArcCatalog dataset browser.
        /// </remarks>
        public string DataSourceName
        {
            get {return "USACE Survey File";}
        }
        /// <summary>
        /// Determines whether a directory contains one or more survey files.
        /// </summary>`
        /// <param name="parentDirectory">The target directory</param>`
        /// <param name="fileNames">A list of file names contained in the target directory</param>`
        /// <returns>True if the directory contains one or more survey files; otherwise, false</returns>`
        public bool ContainsWorkspace(string parentDirectory, IFileNames fileNames)
        {
            // When no file list is given, the check falls back to a direct directory scan through
            // IsWorkspace.
            if (fileNames == null) return IsWorkspace(parentDirectory);
            if (!System.IO.Directory.Exists(parentDirectory))
                return false;

            string sFile = null;
            // The list is read from its current position without a Reset, unlike
            // GetWorkspaceString.
            while ((sFile = fileNames.Next()) != null)
            {
                // Subdirectories are skipped; only files directly in the folder decide whether it
                // counts as a workspace.
                if (fileNames.IsDirectory()) continue;
                if (SurveyFilesUtil.IsValidSurveyFile(sFile)) return true;
            }

            return false;
        }
        /// <summary>
        /// A reference to a GUID object that uniquely identifies the type of workspace returned by this helper.
        /// </summary>`
        /// <value>A UID object</value>`
        public UID WorkspaceFactoryTypeID
        {
            get 
            {
                UID uid = new UIDClass();
                // This GUID identifies the workspace factory type. Changing it breaks any saved
                // layers and connections that refer to this workspace type.
                uid.Value = "{E373E6A2-0E2D-4939-992A-BEDFF855C54A}";
                return uid;
            }
        }
        /// <summary>
        /// Determines whether a specified path is a valid workspace.
        /// </summary>
        /// <param name="wksString">Target path</param>`
        /// <returns>True if the path is valid for this workspace; otherwise, false</returns>`
        public bool IsWorkspace(string wksString)
        {
            if (!System.IO.Directory.Exists(wksString))
                return false;

            // Only the top directory is scanned; survey files in subfolders are not found.
            string[] asFiles = System.IO.Directory.GetFiles(wksString);
            foreach (string sFile in asFiles)
            {
                if (SurveyFilesUtil.IsValidSurveyFile(sFile))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// The type of the workspace to be created.
        /// </summary>`
        /// <remarks>Always returns esriWorkspaceType.esriFileSystemWorkspace.</remarks>
        /// <value>esriWorkspaceType.esriFileSystemWorkspace</value>
        public esriWorkspaceType WorkspaceType
        {
            get { return esriWorkspaceType.esriFileSystemWorkspace; }
        }
        /// <summary>
        /// The target path of the workspace to be opened.
        /// </summary>`
        /// <param name="wksString">Target path to the folder containing survey files</param>`
        /// <returns>
        /// An SvyWorkspaceHelper object representing the workspace if <i>wksString</i> 
        /// is a valid survey workspace; otherwise null
        /// </returns>`
        public IPlugInWorkspaceHelper OpenWorkspace(string wksString)
        {
            // Any existing folder is opened, even one with no survey files. Each dataset is
            // checked later.
            if (System.IO.Directory.Exists(wksString))
            {
                SvyWorkspaceHelper pWorkspace = new SvyWorkspaceHelper(wksString);
                return pWorkspace; 
            }
            return null;
        }
        /// <summary>
        /// Gets the workspace string.
        /// </summary>
        /// <param name="parentDirectory">Parent directory</param>
        /// <param name="fileNames">File names</param>
        /// <returns>Workspace string</returns>
        public string GetWorkspaceString(string parentDirectory, IFileNames fileNames) 
        {
            if (!System.IO.Directory.Exists(parentDirectory))
                return null;

            if (fileNames == null)
            {
                if (IsWorkspace(parentDirectory)) 
                    return parentDirectory;
                else
                    return null;
            }
            string sFile = null;
            bool bWorkspaceFound = false;
            // The list is reset first so that every name is seen, whatever an earlier caller has
            // already read.
            fileNames.Reset();
            while ((sFile = fileNames.Next()) != null)
            {
                if (fileNames.IsDirectory()) continue;
                if (SurveyFilesUtil.IsValidSurveyFile(sFile))
                {
                    bWorkspaceFound = true;
                    // Survey files and their metadata files are removed from the list. ArcCatalog
                    // then shows them only through this workspace and does not list them again as
                    // plain files.
                    fileNames.Remove();
                }
                else if (SurveyFilesUtil.IsValidSurveyMetadataFile(sFile))
                {
                    // A metadata file is removed but does not make the folder a workspace by
                    // itself.
                    fileNames.Remove();
                }
            }
            if (bWorkspaceFound)
                return parentDirectory;
            else
                return null;
        }



        #endregion
    }
}
