/*
 * Presents one survey or traverse file from a workspace folder to ArcGIS as a plug-in dataset made
 * of several feature classes. It also lets the host copy, delete and rename that file together
 * with its optional .xml sidecar. GetSurvey loads the file lazily into m_pSurvey and remembers a
 * failed load so it is never retried. For a survey, GetIndexDicts numbers the classes from
 * whichever collections in the file are non-empty; a traverse always has a line class at index 0
 * and a point class at index 1. get_Fields, get_ClassName, ClassCount and FetchGeneric all resolve
 * a class index through those dictionaries or fixed indexes, so an index means the same class in
 * the schema and in the cursor that reads its rows. The coordinate system id and the overall
 * Bounds are computed once and cached in fields.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;

using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Hidden from COM. One instance stands for one file, named by the workspace path and dataset
    /// name given to the constructor. The survey type code fixes which reader loads the file and
    /// which class layout applies.
    /// </summary>
    [ComVisible(false)]
    class SvyDatasetHelper : IPlugInDatasetHelper, IPlugInDatasetInfo, IPlugInFileOperations
    {
        /// <summary>
        /// Selects the reader in GetSurvey and the class layout in get_Fields, get_ClassName,
        /// ClassCount and FetchGeneric. Any other value gives ClassCount -1, null names and fields,
        /// and no cursors.
        /// </summary>
        public enum SurveyTypeCodes
        {
            TYPE_SURVEY = 1000,
            TYPE_SURVEY_TRAVERSE = 1001,
        }

        /// <summary>
        /// Folder holding the file. Copy, Delete and Rename join it to the dataset name with a
        /// backslash, while the constructor and GetSurvey use Path.Combine.
        /// </summary>
        string m_sWorkspacePath;
        //name of the dataset (file) this helper is modeling
        string m_sDatasetName;
        //file path combination of workspace path and dataset name
        string m_fullPath;
        //type of dataset this helper is modeling
        SurveyTypeCodes m_surveyType;

        IEnvelope m_pBounds; //bounds of this dataset      
        object m_pSurvey;//the survey or traverse object
        bool m_bFetchSurveyFailed; //flag to prevent trying to load the survey file over and over

        int m_lCSID; //id enumerated coord sys for the dataset
        /// <summary>
        /// Class name suffixes. Each class is named as the dataset name, a space, then one of
        /// these; for a dataset named Reach1 the cross section class is "Reach1 CrossSections".
        /// </summary>
        const string CS_DATASET_NAME = "CrossSections";
        const string CSP_DATASET_NAME = "CrossSectionPoints";
        const string P_DATASET_NAME = "Profiles";
        const string PP_DATASET_NAME = "ProfilePoints";
        const string MSP_DATASET_NAME = "MiscellaneousShotPoints";
        const string S_DATASET_NAME = "SurveyText";
        const string TRAVERSE_DATASET_NAME = "Traverses";
        const string TRAVERSE_POINT_DATASET_NAME = "TraversePoints";
        const string GAGE_DATASET_NAME = "Gages";
        const string BENCHMARK_DATASET_NAME = "Benchmarks";
        const string AREA_DATASET_NAME = "Areas";
        const string AREA_POINT_DATASET_NAME = "AreaPoints";
        const int CS_DATASET_INDEX = 0;
        const int P_DATASET_INDEX = 1;
        const int MSP_DATASET_INDEX = 2;
        const int CSP_DATASET_INDEX = 3;
        const int PP_DATASET_INDEX = 4;
        /// <summary>
        /// A traverse always has exactly these two classes, and get_ClassName, get_Fields and
        /// FetchGeneric match them directly by index.
        /// </summary>
        const int TRAVERSE_DATASET_INDEX = 0;
        const int TRAVERSE_POINT_DATASET_INDEX = 1;

        /// <summary>
        /// Both directions of the survey class mapping, filled together by GetIndexDicts. Null
        /// means not built yet or cleared by Rename, and both stay null for a name GetIndexDicts
        /// treats as a traverse file.
        /// </summary>
        Dictionary<int, string> m_classIndexesToNames;
        Dictionary<string, int> m_classNamesToIndexes;
        /// <summary>
        /// Index that GetIndexDicts gives each survey class. The constructor sets the cross
        /// section, profile and misc shot indexes to -1 before any class is assigned.
        /// </summary>
        int m_crossSectionsIndex;
        int m_crossSectionPointsIndex;
        int m_profilesIndex;
        int m_profilePointsIndex;
        int m_miscShotPointIndex;
        int m_areasIndex;
        int m_areaPointsIndex;

        /// <summary>
        /// Only stores paths and resets caches; the file is not read until a member first needs the
        /// survey.
        /// </summary>
        public SvyDatasetHelper(string sWorkspacePath, string sDatasetName, SurveyTypeCodes pSurveyTypeCode)
        {
            m_sWorkspacePath = sWorkspacePath;
            m_sDatasetName = sDatasetName;

            m_fullPath = System.IO.Path.Combine(sWorkspacePath, sDatasetName);
            m_surveyType = pSurveyTypeCode;
            m_crossSectionsIndex = -1;
            m_crossSectionPointsIndex = -1;
            m_profilesIndex = -1;
            m_profilePointsIndex = -1;
            m_miscShotPointIndex = -1;
            m_pSurvey = null;
            m_pBounds = null;

            //set initially to 'not yet known'
            m_lCSID = -1;
        }

        //IPlugInDatasetHelper Members
        public IEnvelope Bounds
        {
            // Computes the union of every class's extent once and caches it in m_pBounds, so every
            // later call returns that same envelope, including after Rename.
            get
            {
                if (m_pBounds != null)
                    return m_pBounds;

                IEnvelope bounds = new EnvelopeClass();

                // ClassCount is re-read on each pass; for a survey, its first use loads the file
                // through GetIndexDicts.
                for (int classIndex = 0; classIndex < ClassCount; classIndex++)
                {
                    //get all fields
                    int[] fieldMap = new int[get_Fields(classIndex).FieldCount];
                    // Every entry is -1, the plug-in field map value for a field the caller does
                    // not need, so only shapes are requested from the cursor.
                    for (int i = 0; i < get_Fields(classIndex).FieldCount; i++)
                        fieldMap[i] = -1;

                    // FetchAll does not pass the where clause on, so this walks every row of the
                    // class.
                    IPlugInCursorHelper cursor = FetchAll(classIndex, "", fieldMap);
                    // A file that failed to load gives no cursor, and its class adds nothing.
                    if (cursor == null)
                        continue;
                    // The cast throws InvalidCastException for a cursor that does not derive from
                    // AbstractCursorHelper, which supplies the empty geometry used below.
                    AbstractCursorHelper abs = (AbstractCursorHelper)cursor;

                    // One geometry object is reused: QueryShape overwrites it on each row. If it
                    // is null, rows are still stepped through but nothing is measured.
                    IGeometry pGeom = abs.QueryEmptyShape();
                    // Starts at 1 and rises once per non-empty shape, so count > 1 below means at
                    // least one shape was measured; a class with 3 such shapes ends at 4.
                    int count = 1;
                    // These starting values are beaten by any real coordinate.
                    double xmin = double.MaxValue;
                    double xmax = -double.MaxValue;
                    double ymin = double.MaxValue;
                    double ymax = -double.MaxValue;
                    // NextRecord may throw EndOfPluginCursorException after the last row. The
                    // exception is swallowed, and IsFinished ends the loop.
                    while (!cursor.IsFinished())
                    {
                        if (pGeom != null)
                        {
                            cursor.QueryShape(pGeom);

                            // Empty shapes are skipped and do not raise count.
                            if (!pGeom.IsEmpty)
                            {
                                if (pGeom.Envelope.XMin < xmin)
                                    xmin = pGeom.Envelope.XMin;
                                if (pGeom.Envelope.XMax > xmax)
                                    xmax = pGeom.Envelope.XMax;
                                if (pGeom.Envelope.YMin < ymin)
                                    ymin = pGeom.Envelope.YMin;
                                if (pGeom.Envelope.YMax > ymax)
                                    ymax = pGeom.Envelope.YMax;

                                count++;
                            }
                        }
                        try
                        {
                            cursor.NextRecord();
                        }
                        catch (EndOfPluginCursorException)
                        {
                        }
                    }
                    // Only a class with at least one measured shape adds to bounds. Example: one
                    // class spanning x 10 to 20 and another spanning x 5 to 8 union to x 5 to 20.
                    // The per-class envelope gets an unknown coordinate system, not the class's
                    // own spatial reference.
                    if (count > 1)
                    {
                        IEnvelope e = new EnvelopeClass();
                        e.SpatialReference = new UnknownCoordinateSystemClass();
                        e.XMin = xmin;
                        e.YMin = ymin;
                        e.XMax = xmax;
                        e.YMax = ymax;
                        bounds.Union(e);
                    }
                }
                
                // No class produced a shape, as with a file that failed to load or has no classes.
                // A zero-size envelope at the origin is cached instead of an empty one.
                if (bounds.IsEmpty)
                {
                    bounds.SpatialReference = new UnknownCoordinateSystemClass();
                    bounds.XMin = 0;
                    bounds.YMin = 0;
                    bounds.XMax = 0;
                    bounds.YMax = 0;
                }

                m_pBounds = bounds;
                return bounds;

            }
        }

        /// <summary>
        /// Valid indexes run from 0 to ClassCount - 1. For a survey whose file failed to load,
        /// ClassCount is 0, so every index gives -1.
        /// </summary>
        public int get_ShapeFieldIndex(int ClassIndex)
        {
            GetIndexDicts();

            if (ClassIndex >= 0 && ClassIndex < ClassCount)
                return 1; //the OID field is 0 and the shape field is 1

            return -1; //invalid class index
        }

        //IPlugInDatasetHelper Members
        public IFields get_Fields(int ClassIndex)
        {
            // The required OID and Shape fields come first. Attribute fields are appended after
            // them in the order written below, and that order is the field index the cursors map
            // against.
            // The class dictionaries may not be built yet when the host asks for fields first.
            GetIndexDicts();
            // A new description is created on each call, and its required fields are extended in
            // place with the attribute fields below.
            IObjectClassDescription fcDesc = new FeatureClassDescriptionClass();
            IFields allFields = fcDesc.RequiredFields;
            IFieldsEdit allFieldEdit = (IFieldsEdit)allFields;

            esriGeometryType geomType;

            switch (m_surveyType)
            {
                case SurveyTypeCodes.TYPE_SURVEY:
                    // Names have the form "<dataset name> <class name>", matching what
                    // GetIndexDicts stores. After a Rename the names change along with the dataset
                    // name. An index the file has no class for gives null.
                    if (!m_classIndexesToNames.ContainsKey(ClassIndex))
                        return null;
                    // Example: for dataset Reach1 this class is "Reach1 CrossSections". With OID
                    // and Shape it has 21 fields, Station at index 2 and Description at index 20.
                    // Shared names sit at different positions per class: Benchmark is field 12
                    // here but field 2 in Profiles.
                    if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " CrossSections")
                    {
                        geomType = esriGeometryType.esriGeometryPolyline;
                        AddNewField(allFieldEdit, 12, "Station", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 24, "AltName", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 12, "StartX", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "StartY", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "StopX", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "StopY", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "BaselineX", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "BaselineY", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "GridAzimuth", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "GeodeticAzimuth", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 32, "Benchmark", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 20, "Gage", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceTime", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 24, "RangeName", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " CrossSectionPoints")
                    {
                        // Twelve fields with OID and Shape: CrossSectionOID at index 2 and
                        // VAdjustment at index 11.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 6, "CrossSectionOID", esriFieldType.esriFieldTypeInteger);
                        AddNewField(allFieldEdit, 10, "PointId", esriFieldType.esriFieldTypeSingle);
                        AddNewField(allFieldEdit, 12, "PointTag", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "Elevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 9, "RangeStartOffset", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 9, "BaselineOffset", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 9, "LateralOffset", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 32, "Code", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "CodeDef", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 6, "VAdjustment", esriFieldType.esriFieldTypeDouble);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " Profiles")
                    {
                        // Fourteen fields in all; Station comes late here, at index 11, and
                        // Description is last at index 13.
                        geomType = esriGeometryType.esriGeometryPolyline;
                        AddNewField(allFieldEdit, 32, "Benchmark", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 20, "Gage", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceTime", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 15, "StartX", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 15, "StartY", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 15, "Station", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 24, "AltName", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " ProfilePoints")
                    {
                        // Ten fields in all; ProfileOID is at index 2 and Station at index 5.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 6, "ProfileOID", esriFieldType.esriFieldTypeInteger);
                        AddNewField(allFieldEdit, 10, "PointId", esriFieldType.esriFieldTypeSingle);
                        AddNewField(allFieldEdit, 12, "PointTag", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "Station", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 9, "Elevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 32, "Code", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "CodeDef", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "VAdjustment", esriFieldType.esriFieldTypeDouble);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " Areas")
                    {
                        // The only polygon class, with eleven fields in all; Description is at
                        // index 10.
                        geomType = esriGeometryType.esriGeometryPolygon;
                        AddNewField(allFieldEdit, 24, "AltName", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 32, "Benchmark", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 20, "Gage", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceTime", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " AreaPoints")
                    {
                        // Nine fields in all; AreaOID is at index 2.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 6, "AreaOID", esriFieldType.esriFieldTypeInteger);
                        AddNewField(allFieldEdit, 10, "PointId", esriFieldType.esriFieldTypeSingle);
                        AddNewField(allFieldEdit, 12, "PointTag", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "Elevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 32, "Code", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "CodeDef", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "VAdjustment", esriFieldType.esriFieldTypeDouble);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " MiscellaneousShotPoints")
                    {
                        // Sixteen fields in all. There is no parent OID field, so PointId is at
                        // index 2.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 10, "PointId", esriFieldType.esriFieldTypeSingle);
                        AddNewField(allFieldEdit, 12, "PointTag", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "Elevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 32, "Code", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "CodeDef", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "VAdjustment", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 32, "Benchmark", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 20, "Gage", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 16, "WaterSurfaceTime", esriFieldType.esriFieldTypeDate);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " Benchmarks")
                    {
                        // Eighteen fields in all; Name is at index 2 and NationalTidalDatumEpoch
                        // is last at index 17.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 32, "Name", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 12, "DocumentedElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "MeasuredElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 15, "VerticalDatum", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 12, "Epoch", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 15, "Condition", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 1, "Permanent", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 8, "PID", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 9, "VAdjustment", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 12, "LocalMeanSeaLevelRelationship", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "MeanLowerLowWaterRelationship", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "NationalTidalDatumEpoch", esriFieldType.esriFieldTypeString);
                        break;
                    }
                    else if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " Gages")
                    {
                        // Twelve fields in all; GageCode is at index 2 and Benchmark is last at
                        // index 11.
                        geomType = esriGeometryType.esriGeometryPoint;
                        AddNewField(allFieldEdit, 20, "GageCode", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 20, "Name", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 16, "SurveyDate", esriFieldType.esriFieldTypeDate);
                        AddNewField(allFieldEdit, 12, "WaterSurfaceElevation", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "LocalMeanSeaLevelReference", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 12, "MeanLowerLowWaterReference", esriFieldType.esriFieldTypeDouble);
                        AddNewField(allFieldEdit, 255, "Description", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                        AddNewField(allFieldEdit, 32, "Benchmark", esriFieldType.esriFieldTypeString);
                        break;
                    }
                    else
                        return null;

                // Traverse classes are matched by fixed index, not by name, so the name
                // dictionaries are not consulted.
                case SurveyTypeCodes.TYPE_SURVEY_TRAVERSE:
                    switch (ClassIndex)
                    {
                        case TRAVERSE_DATASET_INDEX:
                            // Fifteen fields in all; FileName is at index 2 and Comments at index
                            // 14.
                            geomType = esriGeometryType.esriGeometryPolyline;
                            AddNewField(allFieldEdit, 24, "FileName", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 9, "JobNumber", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 8, "HorizontalDatum", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 40, "FieldBook", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 40, "PageNumber", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 8, "Zone", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 8, "Units", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 12, "HorizontalEpoch", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 30, "Title", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 10, "TravDate", esriFieldType.esriFieldTypeDate);
                            AddNewField(allFieldEdit, 12, "HorizontalAccuracy", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 12, "HorizontalAccuracyClass", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 255, "Comments", esriFieldType.esriFieldTypeString);
                            break;
                        case TRAVERSE_POINT_DATASET_INDEX:
                            // Eighteen fields in all; StatName is at index 2 and TraverseOID is
                            // last at index 17.
                            geomType = esriGeometryType.esriGeometryPoint;
                            AddNewField(allFieldEdit, 13, "StatName", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 13, "AltName", esriFieldType.esriFieldTypeString);
                            AddNewField(allFieldEdit, 13, "Station", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "Latitude", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "Longitude", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "BackGeoAzimuth", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "ForwardGeoAzimuth", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "MeasuredDistance", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "AdjustedDistance", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "MeasuredAngle", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "AdjustedAngle", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "ScaleFactor", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "Convergence", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "PlaneDistance", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 14, "PlaneAzimuth", esriFieldType.esriFieldTypeDouble);
                            AddNewField(allFieldEdit, 6, "TraverseOID", esriFieldType.esriFieldTypeInteger);
                            break;
                        default:
                            return null;
                    }
                    // Reached only from the two index cases, because every other index returned
                    // null above, so geomType is assigned by this point.
                    break;
                default:
                    return null;
            }

            //have to edit the geometry in the shape field, per ESRI support
            for (int i = 0; i < allFields.FieldCount; i++)
            {
                // RequiredFields holds the OID field and then the Shape field. The break below
                // stops at the Shape field, so only its geometry definition is edited.
                IField pField = allFields.get_Field(i);
                if (pField.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    IGeometryDefEdit pGeomDefEdit;
                    pGeomDefEdit = (IGeometryDefEdit)pField.GeometryDef;
                    pGeomDefEdit.GeometryType = geomType;

                    // This switch looks only at the class index, so survey classes 0 and 1 also
                    // skip HasM here. The survey block below then sets HasZ and HasM for every
                    // survey class. Traverse classes get neither Z nor M from this code.
                    switch (ClassIndex)
                    {
                        case TRAVERSE_DATASET_INDEX:
                        case TRAVERSE_POINT_DATASET_INDEX:
                            //doesn't have Ms
                            break;
                        default:
                            pGeomDefEdit.HasM = true;
                            break;
                    }

                    if (m_surveyType == SurveyTypeCodes.TYPE_SURVEY)
                    {
                        pGeomDefEdit.HasZ = true;
                        pGeomDefEdit.HasM = true;
                    }

                    // GetCoordSysConst loads the file if needed and caches the id; a file that
                    // failed to load gives 0.
                    pGeomDefEdit.SpatialReference = CoordSysUtil.GetCoordinateSystem(GetCoordSysConst());
                    break;
                }
            }

            return allFields;
        }
        /// <summary>
        /// Appends one field, so call order sets field index. The length is used as both precision
        /// and length. Scale defaults to 3, and no call above overrides it, so string and date
        /// fields get scale 3 as well. Fields are nullable by default.
        /// </summary>
        private void AddNewField(IFieldsEdit pFields, int fieldLength, string fieldName, esriFieldType fieldType, int decimalPlaces = 3, bool isNullable = true)
        {
            IField pField = new FieldClass();
            IFieldEdit pFieldEdit = (IFieldEdit)pField;
            pFieldEdit.Precision_2 = fieldLength;
            pFieldEdit.Scale_2 = decimalPlaces;
            pFieldEdit.IsNullable_2 = isNullable;
            pFieldEdit.Length_2 = fieldLength;
            pFieldEdit.Name_2 = fieldName;
            pFieldEdit.Type_2 = fieldType;
            pFields.AddField(pField);
        }

        /// <summary>
        /// Survey names come from the dictionaries built by GetIndexDicts. Traverse names are
        /// composed on each call from the current dataset name, so both kinds follow a Rename.
        /// </summary>
        public string get_ClassName(int Index)
        {
            GetIndexDicts();

            switch (m_surveyType)
            {
                case SurveyTypeCodes.TYPE_SURVEY:
                    if (m_classIndexesToNames.ContainsKey(Index))
                        return m_classIndexesToNames[Index];
                    else
                        return null;

                case SurveyTypeCodes.TYPE_SURVEY_TRAVERSE:
                    switch (Index)
                    {
                        case TRAVERSE_DATASET_INDEX:
                            return m_sDatasetName + " " + TRAVERSE_DATASET_NAME;
                        case TRAVERSE_POINT_DATASET_INDEX:
                            return m_sDatasetName + " " + TRAVERSE_POINT_DATASET_NAME;
                        default:
                            return null;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// OID is the first required field, so every valid class reports 0, and any index outside 0
        /// to ClassCount - 1 gives -1.
        /// </summary>
        public int get_OIDFieldIndex(int ClassIndex)
        {
            GetIndexDicts();

            if (ClassIndex >= 0 && ClassIndex < ClassCount)
                return 0;

            return -1;
        }

        /// <summary>
        /// For a survey this counts the classes GetIndexDicts found, from 0 up to 9. A traverse
        /// always has 2. An unknown type gives -1, so loops bounded by ClassCount run zero times.
        /// </summary>
        public int ClassCount
        {
            get
            {
                GetIndexDicts();

                switch (m_surveyType)
                {
                    case SurveyTypeCodes.TYPE_SURVEY:
                        return m_classNamesToIndexes.Count;
                    case SurveyTypeCodes.TYPE_SURVEY_TRAVERSE:
                        return 2;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// Linear search using String.Equals, which is ordinal and case-sensitive; an unknown name
        /// gives -1. Equals is called on the argument, so Name must not be null.
        /// </summary>
        public int get_ClassIndex(string Name)
        {
            for (int i = 0; i < ClassCount; i++)
            {
                if (Name.Equals(get_ClassName(i)))
                    return i;
            }

            return -1; //unknown Class name
        }

        //IPlugInDatasetInfo Members
        public IPlugInCursorHelper FetchAll(int ClassIndex, string WhereClause, object FieldMap)
        {
            // WhereClause is not passed on, so every row of the class is returned, and Id defaults
            // to 0. FetchGeneric repeats the GetIndexDicts call, which does no rebuild once the
            // dictionaries exist.
            GetIndexDicts();
            return FetchGeneric(ClassIndex, FieldMap);
        }

        public IPlugInCursorHelper FetchByID(int ClassIndex, int Id, object FieldMap)
        {
            // Same path as FetchAll, except that the requested object id goes to the cursor
            // helper.
            GetIndexDicts();
            return FetchGeneric(ClassIndex, FieldMap, Id);
        }

        public IPlugInCursorHelper FetchByEnvelope(int ClassIndex, IEnvelope env, bool strictSearch, string WhereClause, object FieldMap)
        {
            // strictSearch and WhereClause are dropped and Id stays 0, so only the envelope
            // differs from FetchAll. FetchGeneric builds the dictionaries itself, so no separate
            // GetIndexDicts call is made here.
            return FetchGeneric(ClassIndex, FieldMap, 0, env);        
        }

        public string LocalDatasetName
        {
            // Follows Rename, which updates m_sDatasetName.
            get { return m_sDatasetName; }
        }

        public string ShapeFieldName
        {
            get { return ""; }
        }

        public esriDatasetType DatasetType
        {
            get { return esriDatasetType.esriDTPlugInDataset; }
        }

        public esriGeometryType GeometryType
        {
            // Reported at dataset level; each class's own geometry type is set on its Shape field
            // by get_Fields.
            get { return esriGeometryType.esriGeometryMultipatch; }
        }

        public bool CanCopy()
        {
            // Copy, Delete and Rename are allowed unconditionally; a failure surfaces as an
            // exception from the operation itself.
            return true;
        }

        public void Copy(string copyName, IWorkspace copyWorkspace)
        {
            try
            {
                // The .xml sidecar is copied only when present. File.Copy does not overwrite, so
                // an existing destination throws. If the sidecar copy fails, the main copy already
                // made is left in place.
                string source = m_sWorkspacePath + "\\" + m_sDatasetName;
                string destination = copyWorkspace.PathName + "\\" + copyName;
                File.Copy(source, destination);
                if (File.Exists(source + ".xml"))
                    File.Copy(source + ".xml", destination + ".xml");

            }
            catch (Exception)
            {
                //rethrow here, or ArcCatalog never detects a copy failure.
                throw;
            }
        }

        public bool CanDelete()
        {
            return true;
        }

        public void Delete()
        {
            try
            {
                // The main file goes first. If that delete throws, the sidecar and the error log
                // entry are left as they were.
                string path = m_sWorkspacePath + "\\" + m_sDatasetName;
                string metaDataPath = path + ".xml";
                File.Delete(path);
                if (File.Exists(metaDataPath))
                    File.Delete(metaDataPath);

                // Runs only after both deletes succeed and removes the error log entry for the
                // deleted file's full path.
                ErrorLogWindow.GetErrorLogWindow().RemoveSurveyFileFromErrorTreeGUI(path);
            }
            catch (Exception)
            {
                //rethrow here, or ArcCatalog never detects a delete failure.
                throw;
            }
        }

        public bool CanRename()
        {
            return true;
        }

        public string Rename(string Name)
        {
            try
            {
                string originalFullPath = m_sWorkspacePath + "\\" + m_sDatasetName;
                string metaDataPath = originalFullPath + ".xml";

                // Both moves stay in the same folder. The in-memory name changes only after both
                // succeed, so a failed sidecar move leaves the file renamed on disk while this
                // helper still holds the old name.
                File.Move(originalFullPath, m_sWorkspacePath + "\\" + Name);
                if (File.Exists(metaDataPath))
                    File.Move(metaDataPath, m_sWorkspacePath + "\\" + Name + ".xml");
                m_sDatasetName = Name;
                // Clearing both dictionaries makes GetIndexDicts rebuild the class names with the
                // new prefix. The survey already in m_pSurvey is kept, so the file is not read
                // again.
                m_classIndexesToNames = null;
                m_classNamesToIndexes = null;

                // The error log entry is removed under the old full path.
                ErrorLogWindow.GetErrorLogWindow().RemoveSurveyFileFromErrorTreeGUI(originalFullPath);

                // Rebuilt now, so class names reported right after the rename already carry the
                // new prefix.
                GetIndexDicts();

                // Outside ArcCatalog the rename has already happened on disk, so the new name is
                // returned without refreshing a catalog view.
                IApplication app = GenUtil.GetAppRef();

                if (app.Name != "ArcCatalog")
                {
                    return Name;
                }

                // Past the check the host is ArcCatalog, and its application object is cast to
                // IGxApplication to reach the current selection.
                IGxApplication catalog = (IGxApplication)app;

                //get selected file ref, and the parent folder
                IGxSelection gx = catalog.Selection;

                // If the selected location is a survey file, its folder is refreshed. Otherwise,
                // if its parent is a survey file, the folder above that is refreshed. Nothing is
                // refreshed when there is no location.
                if (gx.Location != null)
                {
                    if (SurveyFilesUtil.IsValidSurveyFile(gx.Location.FullName))
                        gx.Location.Parent.Refresh(); //event level detection
                    else if (SurveyFilesUtil.IsValidSurveyFile(gx.Location.Parent.FullName))
                        gx.Location.Parent.Parent.Refresh(); //working around the file copy not being completed.
                }

                return Name;
            }
            catch (Exception)
            {
                // Rethrown so the host sees the failure, as in Copy and Delete.
                throw;
            }
        }

        /// <summary>
        /// Numbers the survey classes once. Groups are taken in a fixed order and only when
        /// non-empty, and each line or area class comes before its point class. Example: a file
        /// with profiles, misc shot points and gages but no cross sections or areas gives Profiles
        /// 0, ProfilePoints 1, MiscellaneousShotPoints 2, Gages 3.
        /// </summary>
        private void GetIndexDicts()
        {
            // Builds only while a dictionary is null, and never for a dataset name that
            // SurveyFilesUtil accepts as a traverse file, since those classes use fixed indexes.
            if ((m_classIndexesToNames == null || m_classNamesToIndexes == null) && !SurveyFilesUtil.IsValidTraverseFile(m_sDatasetName))
            {
                // Created before loading, so a failed load leaves them empty but non-null.
                // ClassCount is then 0, and no rebuild is tried again.
                m_classIndexesToNames = new Dictionary<int, string>();
                m_classNamesToIndexes = new Dictionary<string, int>();
                int index = 0;

                GetSurvey();

                if (m_pSurvey == null)
                    return;

                ISurvey survey = (ISurvey)m_pSurvey;

                // Each Size check adds a group only when that collection holds at least one item;
                // a file with none of them gets no classes.
                if (survey.CrossSections.Size > 0)
                {
                    m_crossSectionsIndex = index;
                    m_classIndexesToNames.Add(m_crossSectionsIndex, m_sDatasetName + " " + CS_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + CS_DATASET_NAME, m_crossSectionsIndex);
                    index++;

                    m_crossSectionPointsIndex = index;
                    m_classIndexesToNames.Add(m_crossSectionPointsIndex, m_sDatasetName + " " + CSP_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + CSP_DATASET_NAME, m_crossSectionPointsIndex);
                    index++;
                }

                if (survey.ProfileCenterlines.Size > 0)
                {
                    m_profilesIndex = index;
                    m_classIndexesToNames.Add(m_profilesIndex, m_sDatasetName + " " + P_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + P_DATASET_NAME, m_profilesIndex);
                    index++;

                    m_profilePointsIndex = index;
                    m_classIndexesToNames.Add(m_profilePointsIndex, m_sDatasetName + " " + PP_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + PP_DATASET_NAME, m_profilePointsIndex);
                    index++;
                }

                if (survey.Areas.Size > 0)
                {
                    m_areasIndex = index;
                    m_classIndexesToNames.Add(m_areasIndex, m_sDatasetName + " " + AREA_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + AREA_DATASET_NAME, m_areasIndex);
                    index++;

                    m_areaPointsIndex = index;
                    m_classIndexesToNames.Add(m_areaPointsIndex, m_sDatasetName + " " + AREA_POINT_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + AREA_POINT_DATASET_NAME, m_areaPointsIndex);
                    index++;
                }

                if (survey.MiscShotPoints.Size > 0)
                {
                    m_miscShotPointIndex = index;
                    m_classIndexesToNames.Add(m_miscShotPointIndex, m_sDatasetName + " " + MSP_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + MSP_DATASET_NAME, m_miscShotPointIndex);
                    index++;
                }

                // Benchmarks and gages have no dedicated index field; their numbers are kept only
                // in the dictionaries.
                if (survey.VerticalControls.Size > 0)
                {
                    m_classIndexesToNames.Add(index, m_sDatasetName + " " + BENCHMARK_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + BENCHMARK_DATASET_NAME, index);
                    index++;
                }

                if (survey.Gages.Size > 0)
                {
                    m_classIndexesToNames.Add(index, m_sDatasetName + " " + GAGE_DATASET_NAME);
                    m_classNamesToIndexes.Add(m_sDatasetName + " " + GAGE_DATASET_NAME, index);
                    index++;
                }
            }
        }

        /// <summary>
        /// Loads the file at most once into m_pSurvey. A null result, an unknown type code or an
        /// exception sets m_bFetchSurveyFailed. After that, every call returns at once and
        /// m_pSurvey stays null.
        /// </summary>
        private void GetSurvey()
        {
            //no retries
            if (m_bFetchSurveyFailed)
                return;

            try
            {
                // Recomputed from the current dataset name, so a Rename made before the first load
                // is honoured.
                string fullPath = System.IO.Path.Combine(m_sWorkspacePath, m_sDatasetName);
                switch (m_surveyType)
                {
                    case SurveyTypeCodes.TYPE_SURVEY:
                        if (m_pSurvey == null)
                        {
                            m_pSurvey = SurveyFilesUtil.GetSurveyFile(fullPath);

                            //set as a sentinel value so we never try to load again
                            if (m_pSurvey == null)
                                m_bFetchSurveyFailed = true;
                        }
                        break;
                    case SurveyTypeCodes.TYPE_SURVEY_TRAVERSE:
                        if (m_pSurvey == null)
                        {
                            m_pSurvey = SurveyFilesUtil.GetTraverseFile(fullPath);

                            //set as a sentinel value so we never try to load again
                            if (m_pSurvey == null)
                                m_bFetchSurveyFailed = true;
                        }
                        break;
                    default:
                        //unknown file type
                        m_pSurvey = null;
                        m_bFetchSurveyFailed = true;
                        return;
                }


            }
            catch (Exception e)
            {
                // The error goes to ErrorHandlingUtil and is not rethrown, so callers see only a
                // null m_pSurvey.
                m_pSurvey = null;
                m_bFetchSurveyFailed = true;
                ErrorHandlingUtil.HandleError(e);
            }
        }

        /// <summary>
        /// Every fetch ends here. Returns null when the file did not load or the index has no
        /// class. Otherwise it builds the cursor helper for that class from the matching
        /// collection, with the field map as an Array, the coordinate system id, the file's
        /// horizontal accuracy, the object id and the envelope.
        /// </summary>
        private IPlugInCursorHelper FetchGeneric(int ClassIndex, object FieldMap, int Id = 0, IEnvelope env = null)
        {
            GetIndexDicts();
            if (m_pSurvey == null)
                return null;

            switch (m_surveyType)
            {
                case SurveyTypeCodes.TYPE_SURVEY:
                    {
                        ISurvey survey = (ISurvey)m_pSurvey;
                        ICrossSectionIterator pCSs;
                        IProfileCenterlineIterator pPs;

                        // The lookup goes by name because a group's index depends on which groups
                        // the file contains.
                        if (!m_classIndexesToNames.ContainsKey(ClassIndex))
                            return null;

                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + CS_DATASET_NAME)
                        {
                            pCSs = survey.CrossSections;
                            // The cast to Array throws InvalidCastException if the host passes a
                            // field map that is not an array. Cross section lines and their points
                            // read the same collection through different helpers.
                            SvyCrossSectionCursorHelper pCSCursor = new SvyCrossSectionCursorHelper(pCSs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pCSCursor;
                        }
                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + CSP_DATASET_NAME)
                        {
                            pCSs = survey.CrossSections;
                            SvyCrossSectionPointCursorHelper pCSPCursor = new SvyCrossSectionPointCursorHelper(pCSs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pCSPCursor;
                        }
                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + P_DATASET_NAME)
                        {
                            pPs = survey.ProfileCenterlines;
                            SvyProfileCursorHelper pPCursor = new SvyProfileCursorHelper(pPs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pPCursor;
                        }
                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + PP_DATASET_NAME)
                        {
                            pPs = survey.ProfileCenterlines;
                            SvyProfilePointCursorHelper pPPCursor = new SvyProfilePointCursorHelper(pPs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pPPCursor;
                        }
                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + AREA_DATASET_NAME)
                        {
                            ISurveyAreaIterator pAreas = survey.Areas;
                            SvyAreaCursorHelper pACursor = new SvyAreaCursorHelper(pAreas, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pACursor;
                        }
                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + AREA_POINT_DATASET_NAME)
                        {
                            ISurveyAreaIterator pAreas = survey.Areas;
                            SvyAreaPointCursorHelper pAPCursor = new SvyAreaPointCursorHelper(pAreas, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pAPCursor;                        
                        }

                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + MSP_DATASET_NAME)
                        {
                            IMiscShotPointIterator pMSPs = survey.MiscShotPoints;
                            SvyMiscShotPointCursorHelper pMSPCursor = new SvyMiscShotPointCursorHelper(pMSPs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pMSPCursor;
                        }

                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + BENCHMARK_DATASET_NAME)
                        {
                            IVerticalControlIterator pVCs = survey.VerticalControls;
                            SvyBenchmarkCursorHelper pVCCursor = new SvyBenchmarkCursorHelper(pVCs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pVCCursor;
                        }

                        if (m_classIndexesToNames[ClassIndex] == m_sDatasetName + " " + GAGE_DATASET_NAME)
                        {
                            IGageIterator pGs = survey.Gages;
                            SvyGageCursorHelper pGCursor = new SvyGageCursorHelper(pGs, (Array)FieldMap, GetCoordSysConst(), survey.HorizontalAccuracy, Id, env);
                            return pGCursor;
                        }

                        return null;
                    }
                case SurveyTypeCodes.TYPE_SURVEY_TRAVERSE:
                    {
                        // The traverse file yields one traverse object, and both of its classes
                        // read from it.
                        ITraverse pTrvs = (ITraverse)m_pSurvey;

                        switch (ClassIndex)
                        {
                            case TRAVERSE_DATASET_INDEX:
                                TrvLineCursorHelper pTrvCursor = new TrvLineCursorHelper(pTrvs, (Array)FieldMap, GetCoordSysConst(), pTrvs.HorizontalAccuracy, Id, env);
                                return pTrvCursor;
                            case TRAVERSE_POINT_DATASET_INDEX:
                                TrvPointCursorHelper pPCursor = new TrvPointCursorHelper(pTrvs, (Array)FieldMap, GetCoordSysConst(), pTrvs.HorizontalAccuracy, Id, env);
                                return pPCursor;
                            default:
                                return null;
                        }
                    }
            }

            // Reached only for a survey type code other than the two handled above.
            return null;
        }

        /// <summary>
        /// Loads the file if needed, then derives the coordinate system id once from projection,
        /// horizontal datum, epoch and units, and caches it in m_lCSID. Any value other than -1 is
        /// kept for the life of the helper.
        /// </summary>
        private int GetCoordSysConst()
        {
            GetSurvey();

            if (m_lCSID == -1) //only need to infer the ID and set it if we don't know it
            {
                // A file that failed to load caches 0, and since loads are never retried, the
                // lookup is never attempted later. A loaded object that is neither ISurvey nor
                // ITraverse leaves -1, so the check runs again on the next call.
                if (m_pSurvey != null)
                {
                    if (m_pSurvey is ISurvey)
                    {
                        ISurvey pSrv = (ISurvey)m_pSurvey;
                        m_lCSID = CoordSysUtil.LookUpCoordSystemConst(pSrv.Projection, pSrv.HorizontalDatum, pSrv.HorizontalEpoch, pSrv.Units);
                    }
                    else if (m_pSurvey is ITraverse)
                    {
                        ITraverse pSrv = (ITraverse)m_pSurvey;
                        m_lCSID = CoordSysUtil.LookUpCoordSystemConst(pSrv.Projection, pSrv.HorizontalDatum, pSrv.HorizontalEpoch, pSrv.Units);
                    }
                }
                else
                {
                    //... at least return a sentinel const value if nothing leads to a grid coordid
                    m_lCSID = 0;
                }
            }

            return m_lCSID;
        }
    }
}
