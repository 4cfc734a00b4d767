/*
 * Exercises the plug-in through temporary SurveyFolder workspaces: each test writes survey or
 * traverse text, opens it with Plugin helpers and checks one outcome, such as the spatial
 * reference on class 0's shape field, the metadata XML, file copy, rename and delete, or the error
 * log. The error log is read from the single ErrorLogWindow's tree. In that tree each file read
 * with errors has a node, and its child nodes are the error texts. Several tests depend on the
 * order of calls, because reading a file again, renaming it or deleting it replaces or removes
 * that node.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcCatalog;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// Coordinate systems, metadata, file operations and the error log.
    /// </summary>
    public class DataSourceTests
    {
        /// <summary>
        /// Placeholders in order are projection, hdatum, hepoch, units and vdatum. Passing "" for
        /// the epoch leaves "hepoch=" blank, as in Format(HEADER, "1701", "NAD83", "", "USFT",
        /// "NAVD88").
        /// </summary>
        private const string HEADER = "SURVEY title=T job=J1 projection={0} hdatum={1} hepoch={2} units={3} vdatum={4}\n";
        /// <summary>
        /// A single shot line; a file holding only this gives one class, as the error-log test
        /// asserts with ClassCount 1.
        /// </summary>
        private const string POINT = "SHOT id=1 x=10 y=20 z=1\n";

        /// <summary>
        /// The texts of the errors that the error log holds for the file, or null without a node.
        /// </summary>
        private static string[] LoggedErrors(string sFile)
        {
            // Both the node text and the path have backslashes turned into slashes, so a path
            // written with either separator finds the same node; FirstOrDefault gives null when
            // the file has no node.
            TreeNode pNode = ErrorLogWindow.GetErrorLogWindow().tvErrors.Nodes.Cast<TreeNode>()
                .FirstOrDefault(n => n.Text.Replace('\\', '/') == sFile.Replace('\\', '/'));
            // Null and an empty array differ here: tests assert null to show that the file's node
            // was removed, not merely emptied.
            return pNode == null ? null : pNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        private static ISpatialReference ShapeReference(IPlugInDatasetHelper pDataset)
        {
            // Class 0 is used for both the shape index and the fields, so every dataset passed in
            // must have at least one class.
            int shapeIndex = pDataset.get_ShapeFieldIndex(0);
            return pDataset.get_Fields(0).get_Field(shapeIndex).GeometryDef.SpatialReference;
        }

        private static string Metadata(string sFolder, string sDataset)
        {
            // The metadata property set is cast to IXmlPropertySet2 so that GetXml("") returns the
            // whole document as one string for Contains checks.
            return ((IXmlPropertySet2)((IPlugInMetadata)Plugin.OpenWorkspace(sFolder)).get_Metadata(sDataset)).GetXml("");
        }

        #region Coordinate systems

        [Fact]
        public void CoordinateSystemComesFromHeaderCodesAndPrjFiles()
        {
            // The message-box list returned by Ui.Run is not asserted here, so the invalid system
            // is checked through the error log instead.
            Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    folder.Write("known.em", string.Format(HEADER, "1702", "NAD83", "2011", "USFT", "NAVD88") + POINT);
                    // With these header values projection 1701 gives an unknown coordinate system
                    // and a logged "Invalid Coordinate System Parameters" error, as asserted
                    // below.
                    string sUnknown = folder.Write("unknown.em", string.Format(HEADER, "1701", "NAD83", "", "USFT", "NAVD88") + POINT);

                    IProjectedCoordinateSystem5 pKnown = (IProjectedCoordinateSystem5)ShapeReference(Plugin.OpenDataset(folder.Path, "known.em"));
                    // The 2011 epoch selects the NAD83 (2011) form of zone 1702; CatalogTests'
                    // header without an epoch gets the plain NAD_1983 name.
                    Assert.Equal("NAD_1983_2011_StatePlane_Louisiana_S_FIPS_1702_Ft_US", pKnown.Name);
                    Assert.Equal("GCS_NAD_1983_2011", pKnown.GeographicCoordinateSystem.Name);

                    Assert.IsAssignableFrom<IUnknownCoordinateSystem>(ShapeReference(Plugin.OpenDataset(folder.Path, "unknown.em")));
                    Assert.Contains(LoggedErrors(sUnknown), e => e.StartsWith("Invalid Coordinate System Parameters"));
                }
            });
        }

        #endregion

        #region Metadata

        [Fact]
        public void MetadataOfSurveyAndTraverseIsGivenAndSavedBesideTheFile()
        {
            Ui.Run(() =>
            {
                new GxApplicationClass();
                using (SurveyFolder folder = new SurveyFolder())
                {
                    folder.Write("a.em", SurveyFolder.FULL_SURVEY);
                    folder.Write("t.83", SurveyFolder.TRAVERSE);
                    IPlugInMetadata pWorkspace = (IPlugInMetadata)Plugin.OpenWorkspace(folder.Path);

                    string sSurvey = ((IXmlPropertySet2)pWorkspace.get_Metadata("a.em")).GetXml("");
                    Assert.Contains("<seriesName>River Survey</seriesName>", sSurvey);
                    Assert.Contains("<rpOrgName>Delta</rpOrgName>", sSurvey);
                    Assert.Contains("Gage Name: Teche Gage", sSurvey);
                    Assert.Contains("<projcsn>NAD_1983_StatePlane_Louisiana_South_FIPS_1702_Feet</projcsn>", sSurvey);
                    Assert.Contains("<spcszone>1702</spcszone>", sSurvey);
                    Assert.Contains("<altdatum>NAVD88</altdatum>", sSurvey);

                    ESRI.ArcGIS.esriSystem.IPropertySet pTraverse = pWorkspace.get_Metadata("t.83");
                    Assert.Contains("<seriesName>Baseline</seriesName>", ((IXmlPropertySet2)pTraverse).GetXml(""));
                    // Writing the property set back saves it as t.83.xml beside the traverse file,
                    // which the next line reads from disk.
                    pWorkspace.set_Metadata("t.83", pTraverse);
                    Assert.Contains("<seriesName>Baseline</seriesName>", File.ReadAllText(Path.Combine(folder.Path, "t.83.xml")));
                }
            });
        }

        [Fact]
        public void MetadataWritesUtmZonesEpochsAndNothingForAnUnknownSystem()
        {
            Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    // UTM15 with metres and MLLW gives a UTM zone element, spelled-out units and
                    // vertical datum, and no state plane element.
                    folder.Write("utm.em", string.Format(HEADER, "UTM15", "NAD83", "", "M", "MLLW") + POINT);
                    folder.Write("epoch.em", string.Format(HEADER, "1702", "NAD83", "2011", "USFT", "NAVD88") + POINT);
                    folder.Write("unknown.em", string.Format(HEADER, "1701", "NAD83", "", "USFT", "NAVD88") + POINT);

                    string sUtm = Metadata(folder.Path, "utm.em");
                    Assert.Contains("<utmzone>UTM Zone 15N</utmzone>", sUtm);
                    Assert.Contains("<plandu>Meters</plandu>", sUtm);
                    Assert.Contains("<altdatum>Mean Lower Low Water</altdatum>", sUtm);
                    Assert.DoesNotContain("<spcs>", sUtm);

                    string sEpoch = Metadata(folder.Path, "epoch.em");
                    Assert.Contains("<horizdn>NAD83 (2011)</horizdn>", sEpoch);
                    Assert.Contains("<gridsysn>State Plane Coordinate System NAD83 (2011)</gridsysn>", sEpoch);

                    // Without a known coordinate system the title still fills the series name, but
                    // the coordinate reference and horizontal system elements are left out.
                    string sUnknown = Metadata(folder.Path, "unknown.em");
                    Assert.Contains("<seriesName>T</seriesName>", sUnknown);
                    Assert.DoesNotContain("<coordRef>", sUnknown);
                    Assert.DoesNotContain("<horizsys>", sUnknown);
                }
            });
        }

        #endregion

        #region Copy, rename and delete

        [Fact]
        public void CopyRenameAndDeleteTakeTheXmlAlongAndRefreshArcCatalog()
        {
            Ui.Run(() =>
            {
                GxApplicationClass pApplication = new GxApplicationClass();
                GxCatalogClass pCatalog = (GxCatalogClass)pApplication.Catalog;
                System.Collections.Generic.List<string> refreshed = new System.Collections.Generic.List<string>();
                // Every refresh is recorded so the rename below can be checked to refresh the
                // folder exactly once.
                pCatalog.OnObjectRefreshed += name => refreshed.Add(name);
                using (SurveyFolder folder = new SurveyFolder())
                using (SurveyFolder target = new SurveyFolder())
                {
                    // The trailing BOGUS line makes reading log an error, so the file gets an
                    // error-log node that rename and delete are later shown to clear.
                    string sFile = folder.Write("a.em", SurveyFolder.FULL_SURVEY + "BOGUS\n");
                    folder.Write("a.em.xml", "<metadata/>");
                    ((GxSelectionClass)pApplication.Selection).Select(pCatalog.GetObjectFromFullName(sFile));
                    IPlugInDatasetHelper pDataset = Plugin.OpenDataset(folder.Path, "a.em");
                    Assert.Equal("a.em CrossSections", pDataset.get_ClassName(0));
                    Assert.NotNull(LoggedErrors(sFile));
                    IPlugInFileOperations pOperations = (IPlugInFileOperations)pDataset;

                    // Copying under a new name into another workspace also copies the sidecar, as
                    // b.em.xml.
                    pOperations.Copy("b.em", new PlugInWorkspace(target.Path));
                    Assert.True(File.Exists(Path.Combine(target.Path, "b.em")));
                    Assert.True(File.Exists(Path.Combine(target.Path, "b.em.xml")));

                    // Renaming inside ArcCatalog renames both the file and its .xml, the open
                    // dataset's class names follow the new name, and the old path's error node is
                    // removed.
                    Assert.Equal("c.em", pOperations.Rename("c.em"));
                    Assert.Equal(new[] { "c.em", "c.em.xml" }, Directory.GetFiles(folder.Path).Select(Path.GetFileName).OrderBy(n => n));
                    Assert.Equal("c.em CrossSections", pDataset.get_ClassName(0));
                    Assert.Null(LoggedErrors(sFile));
                    Assert.Equal(new[] { folder.Path }, refreshed);
                    // Outside ArcCatalog the file is renamed as well and the new name comes back.
                    new MxApplicationClass();
                    // Renaming to d.em and back to c.em must leave the same two files, so the .xml
                    // is renamed both ways too.
                    Assert.Equal("d.em", pOperations.Rename("d.em"));
                    Assert.Equal("c.em", pOperations.Rename("c.em"));
                    Assert.Equal(new[] { "c.em", "c.em.xml" }, Directory.GetFiles(folder.Path).Select(Path.GetFileName).OrderBy(n => n));

                    // Reading the renamed file again logs the BOGUS error under its new path;
                    // Delete then removes the file, its .xml and that node.
                    Plugin.OpenDataset(folder.Path, "c.em").get_ClassName(0);
                    Assert.NotNull(LoggedErrors(Path.Combine(folder.Path, "c.em")));
                    pOperations.Delete();
                    Assert.Empty(Directory.GetFiles(folder.Path));
                    Assert.Null(LoggedErrors(Path.Combine(folder.Path, "c.em")));
                }
            });
        }

        #endregion

        #region The error log

        [Fact]
        public void ErrorLogListsReadingErrorsAndInvalidValuesPerFile()
        {
            Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    string sFile = folder.Write("bad.em", string.Format(HEADER, "1702", "NAD83", "", "USFT", "XYZ") +
                        "BOGUS a=1\n" + "SHOT id=1 x=abc y=20\n");
                    // Despite the two bad lines the dataset still has one class.
                    Assert.Equal(1, Plugin.OpenDataset(folder.Path, "bad.em").ClassCount);
                    Assert.Equal(new[] { "Line 2: Unknown keyword BOGUS", "Line 3: Invalid number 'abc' for x" }, LoggedErrors(sFile));

                    // The invalid vertical datum is reported only when metadata is built, so this
                    // call must come before the next assertion.
                    Metadata(folder.Path, "bad.em");
                    Assert.Contains("Attribute VERTICAL_DATUM has invalid value \"XYZ\"", LoggedErrors(sFile));
                    // Adding errors leaves the error log window shown.
                    Assert.True(ErrorLogWindow.GetErrorLogWindow().Visible);
                }
            });
        }

        [Fact]
        public void FileErrorsAreReplacedWhenTheFileIsReadAgain()
        {
            Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    string sFile = folder.Write("a.em", POINT + "BOGUS\n");
                    Plugin.OpenDataset(folder.Path, "a.em").get_ClassName(0);
                    // The file is rewritten and read again; the assertion below shows the earlier
                    // BOGUS error was replaced, not added to.
                    folder.Write("a.em", "WRONG\n" + POINT);
                    Plugin.OpenDataset(folder.Path, "a.em").get_ClassName(0);
                    Assert.Equal(new[] { "Line 1: Unknown keyword WRONG" }, LoggedErrors(sFile));

                    folder.Write("a.em", POINT);
                    Plugin.OpenDataset(folder.Path, "a.em").get_ClassName(0);
                    // A clean read removes the file's node altogether, so LoggedErrors gives null
                    // rather than an empty array.
                    Assert.Null(LoggedErrors(sFile));
                }
            });
        }

        #endregion
    }
}
