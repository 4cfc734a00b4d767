using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// Jobs 1 to 7: folders as workspaces, their datasets, classes, features, extents and queries.
    /// </summary>
    public class CatalogTests
    {
        #region Job 1: workspaces

        [Fact]
        public void FolderOfSurveyFilesIsWorkspaceAndItsFilesLeaveTheList()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SurveyFolder.FULL_SURVEY);
                string sMetadata = folder.Write("a.em.xml", "<metadata/>");
                string sText = folder.Write("notes.txt", "notes");
                IFileNames pNames = new FileNamesClass();
                foreach (string sName in new[] { sSurvey, sMetadata, sText })
                    pNames.Add(sName);
                IPlugInWorkspaceFactoryHelper pFactory = new SvyWorkspaceFactoryHelper();

                Assert.True(pFactory.ContainsWorkspace(folder.Path, pNames));
                Assert.True(pFactory.IsWorkspace(folder.Path));
                Assert.Equal(folder.Path, pFactory.GetWorkspaceString(folder.Path, pNames));
                pNames.Reset();
                Assert.Equal(sText, pNames.Next());
                Assert.Null(pNames.Next());
            }
        }

        #endregion
    }
}
