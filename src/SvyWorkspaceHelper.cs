/*
 * Presents one folder of survey files to ArcGIS as a workspace. The constructor keeps the folder
 * path only if the directory exists, and the other members combine file names onto that path.
 * get_DatasetNames lists each valid survey file as a dataset, and OpenDataset opens one by name.
 * Both choose the traverse or plain survey type code per file with the same check. get_Metadata
 * reads a survey file's header into an XML property set, and set_Metadata saves metadata to an XML
 * file beside the survey file.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Provide access to metadata and datasets within a USACE survey file folder.
    /// </summary>
    /// <remarks>
    /// For internal use only.
    /// </remarks>
    [System.Runtime.InteropServices.ComVisible(false)]
    class SvyWorkspaceHelper : IPlugInWorkspaceHelper, IPlugInMetadata
    {
        #region Members
        string m_sWorkspacePath;
        #endregion

        #region Constructor

        /// <summary>
        /// Initialize a new SvyWorkspaceHelper.
        /// </summary>
        /// <param name="sWorkspacePath">
        /// The path to the directory containing the survey files.
        /// </param>
        public SvyWorkspaceHelper(string sWorkspacePath)
        {
            // A missing directory leaves the path null, so get_DatasetNames and OpenDataset then
            // return null.
            if (Directory.Exists(sWorkspacePath))
                m_sWorkspacePath = sWorkspacePath;
            else
                m_sWorkspacePath = null;
        }
        #endregion

        #region PlugInWorkspaceHelper Implementation

        public bool OIDIsRecordNumber
        {
            get { return true; }
        }

        public IArray get_DatasetNames(esriDatasetType DatasetType)
        {
            if (m_sWorkspacePath == null) return null;
            // Only esriDTAny and esriDTTable requests get a list; any other dataset type returns
            // null.
            if (DatasetType != esriDatasetType.esriDTAny &&
                DatasetType != esriDatasetType.esriDTTable) return null;

            string[] asFiles = Directory.GetFiles(m_sWorkspacePath);
            // A folder with no files returns null rather than an empty array.
            if (asFiles == null || asFiles.Length == 0) return null;
            IArray pRetval = new ESRI.ArcGIS.esriSystem.ArrayClass();

            foreach(string sFile in asFiles)
            {
                if (SurveyFilesUtil.IsValidSurveyFile(sFile)) 
                {
                    SvyDatasetHelper.SurveyTypeCodes codeType;
                    // Traverse files get their own type code; every other valid survey file is
                    // treated as a plain survey.
                    if (SurveyFilesUtil.IsValidTraverseFile(sFile) == true)
                    {
                        codeType = SvyDatasetHelper.SurveyTypeCodes.TYPE_SURVEY_TRAVERSE;
                    }
                    else
                    {
                        codeType = SvyDatasetHelper.SurveyTypeCodes.TYPE_SURVEY;
                    };
                    SvyDatasetHelper pDataset = new SvyDatasetHelper(m_sWorkspacePath, Path.GetFileName(sFile), codeType);
                    IPlugInDatasetInfo pDatasetInfo = pDataset;
                    // With esriDTAny every valid survey file is added. With esriDTTable, only
                    // files whose dataset info reports that type are added.
                    if (DatasetType == esriDatasetType.esriDTAny || DatasetType == pDatasetInfo.DatasetType)
                        pRetval.Add(pDatasetInfo);
                }
            }

            return pRetval;
        }
        /// <summary>
        /// Open a dataset within a USACE survey file workspace.
        /// </summary>
        public IPlugInDatasetHelper OpenDataset(string localName)
        {
            if (m_sWorkspacePath == null)
                return null;

            // A missing file is passed to the error handler, and the method returns null instead
            // of throwing.
            if (!File.Exists(Path.Combine(m_sWorkspacePath, localName)))
            {
                Exception error = new Exception("Dataset does not exist: " + localName);
                ErrorHandlingUtil.HandleError(error);
                return null;
            }

            SvyDatasetHelper.SurveyTypeCodes codeType;
            if (SurveyFilesUtil.IsValidTraverseFile(Path.Combine(m_sWorkspacePath, localName)) == true)
            {
                codeType = SvyDatasetHelper.SurveyTypeCodes.TYPE_SURVEY_TRAVERSE;
            }
            else
            {
                codeType = SvyDatasetHelper.SurveyTypeCodes.TYPE_SURVEY;
            }
            SvyDatasetHelper pDataset = new SvyDatasetHelper(m_sWorkspacePath, localName, codeType);
            return pDataset;
        }

        public INativeType get_NativeType(esriDatasetType DatasetType, string localName)
        {
            return null;
        }
        public bool RowCountIsCalculated
        {
            get { return true; }
        }
        public bool CanEditMetadata
        {
            get
            {
                return false;
            }
        }

        public IPropertySet get_Metadata(string localName)
        {
            ESRI.ArcGIS.Geodatabase.IXmlPropertySet pXmlPropSet = new ESRI.ArcGIS.Geodatabase.XmlPropertySetClass();
            ESRI.ArcGIS.Geodatabase.IXmlPropertySet2 pXmlPropSet2 = (ESRI.ArcGIS.Geodatabase.IXmlPropertySet2)pXmlPropSet;

            pXmlPropSet2.InitGeneric("metadata");

            // Get file name
            string[] sSplit = localName.Split(new char[] { ':' });
            // Only the part before the first colon names the file, so a local name "file:layer"
            // reads "file". A name without a colon is used whole.
            string fileName = sSplit[0];
            // A missing file gives null rather than an empty property set.
            if (!File.Exists(Path.Combine(m_sWorkspacePath, fileName))) return null;

            try
            {
                SurveyFactory pSurveyFactory = new SurveyFactoryClass();

                // The header is cast to ITraverse or ISurvey below, depending on the same traverse
                // check used for datasets.
                object fileHeader = pSurveyFactory.OpenSurveyFile(Path.Combine(m_sWorkspacePath, fileName));

                if (SurveyFilesUtil.IsValidTraverseFile(Path.Combine(m_sWorkspacePath, fileName)))
                {
                    MetadataUtil.SetMetadataValuesFromTraverse(pXmlPropSet, (ITraverse)fileHeader);
                }
                else
                {
                    MetadataUtil.SetMetadataValuesFromSurvey(pXmlPropSet, (ISurvey)fileHeader);
                }
            }
            catch (System.Exception ex)
            {
                // After an error the property set is still returned, holding whatever values were
                // set before the failure.
                ErrorHandlingUtil.HandleError(ex);
            }

            return (IPropertySet)pXmlPropSet;
        }
        public void set_Metadata(string localName, IPropertySet RHS)
        {
            // Get file name
            string[] sSplit = localName.Split(new char[] { ':' });
            string sFileName = sSplit[0];

            // Set file info
            string sFilePath = Path.Combine(m_sWorkspacePath, sFileName + ".xml");
            // The target is the survey file name plus ".xml" in the workspace folder, so "file"
            // becomes "file.xml".
            if (File.Exists(sFilePath))
            {
                // An existing XML file that is read-only is left unchanged, and the save is skipped.
                if ((File.GetAttributes(sFilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    return;
            }

            // The cast is outside the try, so an RHS that is not an IXmlPropertySet2 raises an
            // exception to the caller.
            IXmlPropertySet2 pXmlPropSet = (IXmlPropertySet2)RHS;
            try
            {
                string sSvyFilePath = sFilePath;
                // Any error while saving is caught and ignored, so the caller gets no sign that
                // the file was not written.
                pXmlPropSet.SaveAsFile("", "", false, ref sSvyFilePath);
            }
            catch
            {
            }
        }
        #endregion
    }
}
