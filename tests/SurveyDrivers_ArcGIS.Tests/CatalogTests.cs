using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// Folders as workspaces, their datasets, classes, features, extents and queries,
    /// read through the plug-in's helpers as ArcCatalog joins them.
    /// </summary>
    public class CatalogTests
    {
        // A known coordinate system and a horizontal accuracy of 0.1.
        private const string HEADER = "SURVEY projection=1702 hdatum=NAD83 units=USFT haccuracy=0.1\n";

        #region Workspaces

        [Fact]
        public void FolderOfSurveyFilesIsWorkspaceAndItsFilesLeaveTheList()
        {
            Assert.Empty(Ui.Run(() =>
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
            }));
        }

        #endregion

        #region Datasets

        /// <summary>
        /// Survey and traverse files are listed (not metadata or other files) and open; a missing
        /// name is reported in a message box and gives null.
        /// </summary>
        [Fact]
        public void DatasetsAreListedAndOpenedAndMissingOneIsReported()
        {
            List<string> boxes = Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    folder.Write("a.em", SurveyFolder.FULL_SURVEY);
                    folder.Write("b.83", SurveyFolder.TRAVERSE);
                    folder.Write("a.em.xml", "<metadata/>");
                    folder.Write("notes.txt", "notes");
                    IPlugInWorkspaceHelper pWorkspace = Plugin.OpenWorkspace(folder.Path);

                    IArray pNames = pWorkspace.get_DatasetNames(esriDatasetType.esriDTAny);
                    Assert.Equal(new[] { "a.em", "b.83" }, Enumerable.Range(0, pNames.Count)
                        .Select(i => ((IPlugInDatasetInfo)pNames.get_Element(i)).LocalDatasetName).OrderBy(s => s));
                    Assert.Equal("a.em Gages", pWorkspace.OpenDataset("a.em").get_ClassName(8));
                    Assert.Equal("b.83 Traverses", pWorkspace.OpenDataset("b.83").get_ClassName(0));
                    Assert.Null(pWorkspace.OpenDataset("missing.em"));
                }
            });
            Assert.Contains("Dataset does not exist: missing.em", Assert.Single(boxes));
        }

        #endregion

        #region Classes

        /// <summary>
        /// Names in order, class index, fields, OID and shape index, Z/M and spatial reference.
        /// </summary>
        [Fact]
        public void SurveyClassesFollowWhatTheFileHolds()
        {
            Check(SurveyFolder.FULL_SURVEY, pDataset =>
            {
                string[] classes = { "CrossSections", "CrossSectionPoints", "Profiles", "ProfilePoints", "Areas",
                    "AreaPoints", "MiscellaneousShotPoints", "Benchmarks", "Gages" };
                Assert.Equal(classes.Select(s => "a.em " + s), Enumerable.Range(0, pDataset.ClassCount).Select(pDataset.get_ClassName));
                Assert.Equal(1, pDataset.get_ClassIndex("a.em CrossSectionPoints"));
                IFields pFields = pDataset.get_Fields(1);
                Assert.Equal(new[] { "OBJECTID", "SHAPE", "CrossSectionOID", "PointId", "PointTag", "Elevation",
                    "RangeStartOffset", "BaselineOffset", "LateralOffset", "Code", "CodeDef", "VAdjustment" },
                    Enumerable.Range(0, pFields.FieldCount).Select(i => pFields.get_Field(i).Name));
                Assert.Equal(new[] { 0, 1 }, new[] { pDataset.get_OIDFieldIndex(1), pDataset.get_ShapeFieldIndex(1) });
                IGeometryDef pDef = Shape(pDataset, 1);
                Assert.Equal(esriGeometryType.esriGeometryPoint, pDef.GeometryType);
                Assert.True(pDef.HasZ && pDef.HasM);
                Assert.Equal("NAD_1983_StatePlane_Louisiana_South_FIPS_1702_Feet", pDef.SpatialReference.Name);
                Assert.Equal(esriGeometryType.esriGeometryPolyline, Shape(pDataset, 0).GeometryType);
                Assert.Equal(esriGeometryType.esriGeometryPolygon, Shape(pDataset, 4).GeometryType);
            });
        }

        #endregion

        #region Features

        /// <summary>
        /// Every class of FULL_SURVEY read through FetchAll, a few key values each.
        /// </summary>
        [Fact]
        public void FeaturesOfEverySurveyClassAreRead()
        {
            Check(SurveyFolder.FULL_SURVEY, pDataset =>
            {
                Func<string, List<Feature>> read = name => Feature.ReadClass(pDataset, "a.em", name);

                List<Feature> sections = read("CrossSections");
                Assert.Equal(new[] { 0, 1 }, sections.Select(f => f.Oid));
                IPointCollection pLine = (IPointCollection)sections[0].Shape;
                Assert.Equal(new[] { 8.1, -4.2, 7.9 }, Enumerable.Range(0, pLine.PointCount).Select(i => pLine.get_Point(i).Z));
                Assert.Equal(100, pLine.get_Point(1).M);
                Assert.Equal("BM1", sections[0].Values["Benchmark"]);
                Assert.Equal("Teche Gage", sections[0].Values["Gage"]);
                Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Ints(read("CrossSectionPoints"), "CrossSectionOID"));

                Feature profile = Assert.Single(read("Profiles"));
                Assert.Equal(112, ((IPointCollection)profile.Shape).get_Point(1).M);
                Assert.Equal("Teche Gage", profile.Values["Gage"]);
                List<Feature> profilePoints = read("ProfilePoints");
                Assert.Equal(new[] { 0, 0 }, Ints(profilePoints, "ProfileOID"));
                Assert.Equal(-3.9, profilePoints[1].Values["Elevation"]);

                Feature area = Assert.Single(read("Areas"));
                IGeometryCollection pRings = (IGeometryCollection)area.Shape;
                Assert.Equal(2, pRings.GeometryCount);
                Assert.True(((IRing)pRings.get_Geometry(0)).IsClosed);
                Assert.Equal(3300350, ((IPointCollection)pRings.get_Geometry(1)).get_Point(0).X);
                List<Feature> areaPoints = read("AreaPoints");
                Assert.Equal(new[] { 20, 21, 22, 30, 31, 32 }, Ints(areaPoints, "PointId"));
                Assert.Equal(new int[6], Ints(areaPoints, "AreaOID"));

                Feature shot = Assert.Single(read("MiscellaneousShotPoints"));
                Assert.Equal(6.5, ((IPoint)shot.Shape).Z);
                Assert.Equal("BM1", shot.Values["Benchmark"]);

                Feature benchmark = Assert.Single(read("Benchmarks"));
                Assert.Equal(new[] { 3300000.0, 500000 }, new[] { ((IPoint)benchmark.Shape).X, ((IPoint)benchmark.Shape).Y });
                Assert.Equal("Y", benchmark.Values["Permanent"]);

                Feature gage = Assert.Single(read("Gages"));
                Assert.Equal("G01", gage.Values["GageCode"]);
                Assert.Equal(3300050, ((IPoint)gage.Shape).X);
            });
        }

        #endregion

        #region Traverse files

        /// <summary>
        /// The traverse line runs through the stations (station as M); its points carry their names;
        /// neither class has Z or M.
        /// </summary>
        [Fact]
        public void TraverseFileGivesItsLineAndPoints()
        {
            Check(SurveyFolder.TRAVERSE, pDataset =>
            {
                Feature line = Assert.Single(Feature.ReadClass(pDataset, "b.83", "Traverses"));
                IPointCollection pLine = (IPointCollection)line.Shape;
                Assert.Equal(new[] { 3299900.0, 3300000, 3300200 }, Enumerable.Range(0, pLine.PointCount).Select(i => pLine.get_Point(i).X));
                Assert.Equal(341.42, pLine.get_Point(2).M);
                Assert.Equal("Baseline", line.Values["Title"]);
                List<Feature> points = Feature.ReadClass(pDataset, "b.83", "TraversePoints");
                Assert.Equal(new[] { "T1", "T2", "T3" }, points.Select(f => f.Values["StatName"]));
                Assert.Equal(499900, ((IPoint)points[0].Shape).Y);
                Assert.All(new[] { Shape(pDataset, 0), Shape(pDataset, 1) }, pDef => Assert.False(pDef.HasZ || pDef.HasM));
            }, "b.83");
        }

        #endregion

        #region Extent

        /// <summary>
        /// Bounds cover every class: a second gage (the last class) gives the bottom left, the shot
        /// point the top right.
        /// </summary>
        [Fact]
        public void BoundsAreTheUnionOfEveryClass()
        {
            Check(SurveyFolder.FULL_SURVEY + "GAGE code=G02 northing=499000 easting=3299000\n", pDataset =>
            {
                IEnvelope pBounds = pDataset.Bounds;
                Assert.Equal(new[] { 3299000.0, 499000, 3300600, 500400 }, new[] { pBounds.XMin, pBounds.YMin, pBounds.XMax, pBounds.YMax });
            });
        }

        #endregion

        #region Queries

        /// <summary>
        /// By envelope: cross section points 1, 2 and 4 lie in it, 3 and 5 not; the area is found by
        /// an envelope inside it, not by one inside its hole. By OID 2: the points from the third on.
        /// </summary>
        [Fact]
        public void QueriesByEnvelopeAndByOid()
        {
            Check(SurveyFolder.FULL_SURVEY, pDataset =>
            {
                int classIndex = pDataset.get_ClassIndex("a.em CrossSectionPoints");
                object fieldMap = Feature.FieldMap(pDataset, classIndex);

                List<Feature> near = Feature.ReadAll(pDataset, classIndex,
                    pDataset.FetchByEnvelope(classIndex, Box(3299990, 500090, 3300110, 500210), false, "", fieldMap));
                Assert.Equal(new[] { 0, 1, 3 }, near.Select(f => f.Oid));
                Assert.Equal(new[] { 1, 2, 4 }, Ints(near, "PointId"));
                int areaIndex = pDataset.get_ClassIndex("a.em Areas");
                object areaMap = Feature.FieldMap(pDataset, areaIndex);
                Feature area = Assert.Single(Feature.ReadAll(pDataset, areaIndex,
                    pDataset.FetchByEnvelope(areaIndex, Box(3300450, 500020, 3300460, 500030), false, "", areaMap)));
                Assert.Equal("AR-1", area.Values["AltName"]);
                Assert.True(pDataset.FetchByEnvelope(areaIndex, Box(3300390, 500055, 3300395, 500060), false, "", areaMap).IsFinished());
                List<Feature> fromTwo = Feature.ReadAll(pDataset, classIndex, pDataset.FetchByID(classIndex, 2, fieldMap));
                Assert.Equal(new[] { 2, 3, 4 }, fromTwo.Select(f => f.Oid));
                Assert.Equal(new[] { 3, 4, 5 }, Ints(fromTwo, "PointId"));
            });
        }

        #endregion

        #region Rules

        /// <summary>
        /// Profiles and gages only: Profiles 0, ProfilePoints 1, Gages 2 (with the gage fields);
        /// index 3 is unknown, also to get_Fields asked before anything else.
        /// </summary>
        [Fact]
        public void ClassesAreIndexedByWhatTheFileHolds()
        {
            Check(HEADER + "GAGE code=G1 northing=10 easting=20\nPROFILE station=1\nPOINT id=1 x=1 y=2 z=3\n", pDataset =>
            {
                Assert.Null(pDataset.get_Fields(3));
                Assert.Equal(3, pDataset.ClassCount);
                Assert.Equal(new[] { "a.em Profiles", "a.em ProfilePoints", "a.em Gages" }, Enumerable.Range(0, 3).Select(pDataset.get_ClassName));
                Assert.Equal(2, pDataset.get_ClassIndex("a.em Gages"));
                Assert.Equal(-1, pDataset.get_ClassIndex("a.em CrossSections"));
                Assert.Equal(2, pDataset.get_Fields(2).FindField("GageCode"));
                Assert.Null(pDataset.get_ClassName(3));
                Assert.Equal(-1, pDataset.get_ShapeFieldIndex(3));
            });
        }

        /// <summary>
        /// The reader's null sentinels (blank text, number and date) become DBNull; a benchmark
        /// without coordinates has an empty shape.
        /// </summary>
        [Fact]
        public void BlankFieldsReadAsNull()
        {
            Check(HEADER + "BENCHMARK name=BM2\nXSECTION station=5 altname=\"\" date= wse=\nPOINT id=1 x=10 y=20 z=3 code=\"\"\n", pDataset =>
            {
                Feature section = Assert.Single(Feature.ReadClass(pDataset, "a.em", "CrossSections"));
                Assert.Equal(5.0, section.Values["Station"]);
                foreach (string sField in new[] { "AltName", "SurveyDate", "WaterSurfaceElevation", "Benchmark" })
                    Assert.Equal(DBNull.Value, section.Values[sField]);
                Feature point = Assert.Single(Feature.ReadClass(pDataset, "a.em", "CrossSectionPoints"));
                Assert.Equal(3.0, point.Values["Elevation"]);
                Assert.Equal(DBNull.Value, point.Values["Code"]);
                Feature benchmark = Assert.Single(Feature.ReadClass(pDataset, "a.em", "Benchmarks"));
                Assert.Equal("BM2", benchmark.Values["Name"]);
                Assert.True(benchmark.Shape.IsEmpty);
            });
        }

        /// <summary>
        /// An envelope around the second cross section only gives just it, OID 1 (the first record
        /// used to come back wherever it lay); an envelope near nothing gives a finished cursor.
        /// </summary>
        [Fact]
        public void EnvelopeQueryTestsTheFirstRecordToo()
        {
            Check(SurveyFolder.FULL_SURVEY, pDataset =>
            {
                int classIndex = pDataset.get_ClassIndex("a.em CrossSections");
                object fieldMap = Feature.FieldMap(pDataset, classIndex);

                Feature second = Assert.Single(Feature.ReadAll(pDataset, classIndex,
                    pDataset.FetchByEnvelope(classIndex, Box(3299990, 500190, 3300210, 500210), false, "", fieldMap)));
                Assert.Equal(1, second.Oid);
                Assert.Equal("XS-2", second.Values["AltName"]);
                Assert.True(pDataset.FetchByEnvelope(classIndex, Box(0, 0, 10, 10), false, "", fieldMap).IsFinished());
            });
        }

        /// <summary>
        /// Cross sections and profiles without points, first, between and last, and an area whose
        /// outer ring and an inner ring have none give no point rows but keep their numbers.
        /// </summary>
        [Fact]
        public void PointClassesPassOverCrossSectionsProfilesAndRingsWithoutPoints()
        {
            Check(HEADER + "XSECTION station=1\nXSECTION station=2\nPOINT id=1 x=1 y=1\nXSECTION station=3\nXSECTION station=4\nPOINT id=2 x=2 y=2\n" +
                "PROFILE station=1\nPROFILE station=2\nPOINT id=3 x=3 y=3\nPROFILE station=3\n" +
                "AREA altname=A\nRING level=1\nPOINT id=4 x=4 y=4\nPOINT id=5 x=5 y=4\nPOINT id=6 x=5 y=5\nRING level=1\n" +
                "AREA altname=B\nPOINT id=7 x=0 y=0\nPOINT id=8 x=9 y=0\nPOINT id=9 x=9 y=9\n", pDataset =>
            {
                List<Feature> sectionPoints = Feature.ReadClass(pDataset, "a.em", "CrossSectionPoints");
                Assert.Equal(new[] { 1, 2 }, Ints(sectionPoints, "PointId"));
                Assert.Equal(new[] { 1, 3 }, Ints(sectionPoints, "CrossSectionOID"));
                Feature profilePoint = Assert.Single(Feature.ReadClass(pDataset, "a.em", "ProfilePoints"));
                Assert.Equal(1, Convert.ToInt32(profilePoint.Values["ProfileOID"]));
                List<Feature> areaPoints = Feature.ReadClass(pDataset, "a.em", "AreaPoints");
                Assert.Equal(new[] { 4, 5, 6, 7, 8, 9 }, Ints(areaPoints, "PointId"));
                Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, Ints(areaPoints, "AreaOID"));
                Assert.Equal(new[] { "A", "B" }, Feature.ReadClass(pDataset, "a.em", "Areas").Select(f => f.Values["AltName"]));
            });
        }

        [Fact]
        public void FetchByIdPastTheLastRecordThrows()
        {
            Check(SurveyFolder.FULL_SURVEY, pDataset =>
            {
                int classIndex = pDataset.get_ClassIndex("a.em CrossSections");
                object fieldMap = Feature.FieldMap(pDataset, classIndex);
                Assert.Throws<EndOfPluginCursorException>(() => pDataset.FetchByID(classIndex, 2, fieldMap));
            });
        }

        /// <summary>
        /// Rings come outer first, then inner rings depth-first (A, its level-2 ring, then B), and
        /// AreaPoints follows that order. The outer ring's last point, 0.05 from its first, is
        /// dropped before closing within haccuracy 0.1 but kept when haccuracy is blank.
        /// </summary>
        [Fact]
        public void AreaRingsComeInOrderAndDropClosingPointWithinAccuracy()
        {
            const string AREA = "AREA altname=A\n" +
                "POINT id=1 x=0 y=0\nPOINT id=2 x=100 y=0\nPOINT id=3 x=100 y=100\nPOINT id=4 x=0.05 y=0\n" +
                "RING level=1\nPOINT id=10 x=10 y=10\nPOINT id=11 x=40 y=10\nPOINT id=12 x=40 y=40\n" +
                "RING level=2\nPOINT id=20 x=20 y=20\nPOINT id=21 x=30 y=20\nPOINT id=22 x=30 y=30\n" +
                "RING level=1\nPOINT id=30 x=60 y=60\nPOINT id=31 x=90 y=60\nPOINT id=32 x=90 y=90\n";
            Check(HEADER + AREA, pDataset =>
            {
                IPointCollection[] rings = Rings(pDataset);
                Assert.Equal(new[] { 0.0, 10, 20, 60 }, rings.Select(r => r.get_Point(0).X));
                Assert.Equal(new[] { 4, 4, 4, 4 }, rings.Select(r => r.PointCount));
                Assert.Equal(new[] { 1, 2, 3, 4, 10, 11, 12, 20, 21, 22, 30, 31, 32 },
                    Ints(Feature.ReadClass(pDataset, "a.em", "AreaPoints"), "PointId"));
            });
            Check("SURVEY projection=1702 hdatum=NAD83 units=USFT\n" + AREA, pDataset => Assert.Equal(5, Rings(pDataset)[0].PointCount));
        }

        /// <summary>
        /// A survey without features, and a traverse file that cannot be loaded (its failure is
        /// reported once), have a zero extent at 0,0.
        /// </summary>
        [Fact]
        public void DatasetWithoutFeaturesHasZeroExtentAtOrigin()
        {
            Action<IEnvelope> atOrigin = pBounds =>
            {
                Assert.False(pBounds.IsEmpty);
                Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { pBounds.XMin, pBounds.YMin, pBounds.XMax, pBounds.YMax });
            };
            Check(HEADER, pDataset => atOrigin(pDataset.Bounds));
            List<string> boxes = Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    string sTraverse = folder.Write("b.83", SurveyFolder.TRAVERSE);
                    IPlugInDatasetHelper pDataset = Plugin.OpenDataset(folder.Path, "b.83");
                    File.Delete(sTraverse);
                    atOrigin(pDataset.Bounds);
                }
            });
            Assert.Contains("An unexpected error has occurred in Survey Drivers.", Assert.Single(boxes));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes the text as the named file of a new folder, opens it as a dataset and runs the body
        /// on the UI thread; no message box may come up.
        /// </summary>
        private static void Check(string sText, Action<IPlugInDatasetHelper> body, string sName = "a.em")
        {
            Assert.Empty(Ui.Run(() =>
            {
                using (SurveyFolder folder = new SurveyFolder())
                {
                    folder.Write(sName, sText);
                    body(Plugin.OpenDataset(folder.Path, sName));
                }
            }));
        }

        private static IEnvelope Box(double xMin, double yMin, double xMax, double yMax)
        {
            return new EnvelopeClass { XMin = xMin, YMin = yMin, XMax = xMax, YMax = yMax };
        }

        /// <summary>
        /// A whole-number field of each feature (the plug-in writes some as long).
        /// </summary>
        private static List<int> Ints(IEnumerable<Feature> features, string sField)
        {
            return features.Select(f => Convert.ToInt32(f.Values[sField])).ToList();
        }

        private static IGeometryDef Shape(IPlugInDatasetHelper pDataset, int classIndex)
        {
            return pDataset.get_Fields(classIndex).get_Field(1).GeometryDef;
        }

        /// <summary>
        /// The rings of the dataset's one area.
        /// </summary>
        private static IPointCollection[] Rings(IPlugInDatasetHelper pDataset)
        {
            IGeometryCollection pPolygon = (IGeometryCollection)Assert.Single(Feature.ReadClass(pDataset, "a.em", "Areas")).Shape;
            return Enumerable.Range(0, pPolygon.GeometryCount).Select(i => (IPointCollection)pPolygon.get_Geometry(i)).ToArray();
        }

        #endregion
    }
}
