// Stand-in for the ArcObjects geodatabase library (ESRI.ArcGIS.Geodatabase): the plug-in data source
// interfaces, fields, row buffers, XML property sets and the host's plug-in workspaces and feature classes,
// with only the members that the plug-in and its host call.
using System;
using System.Collections.Generic;
using System.Xml;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    #region Enumerations

    public enum esriDatasetType
    {
        esriDTAny = 1,
        esriDTFeatureDataset = 4,
        esriDTFeatureClass = 5,
        esriDTPlugInDataset = 6,
        esriDTTable = 10
    }

    public enum esriWorkspaceType
    {
        esriFileSystemWorkspace = 0,
        esriLocalDatabaseWorkspace = 1,
        esriRemoteDatabaseWorkspace = 2
    }

    public enum esriFieldType
    {
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7
    }

    public enum esriXmlPropertyType
    {
        esriXPTDefault = 0
    }

    public enum esriXmlSetPropertyAction
    {
        esriSPAReplaceExistingValue = 0
    }

    #endregion

    #region Plug-in data source interfaces

    /// <summary>
    /// Implemented by a plug-in data source: tells folders that hold its data and opens them.
    /// </summary>
    public interface IPlugInWorkspaceFactoryHelper
    {
        string get_DatasetDescription(esriDatasetType DatasetType);
        string get_WorkspaceDescription(bool plural);
        bool CanSupportSQL { get; }
        string DataSourceName { get; }
        bool ContainsWorkspace(string parentDirectory, IFileNames fileNames);
        UID WorkspaceFactoryTypeID { get; }
        bool IsWorkspace(string wksString);
        esriWorkspaceType WorkspaceType { get; }
        IPlugInWorkspaceHelper OpenWorkspace(string wksString);
        string GetWorkspaceString(string parentDirectory, IFileNames fileNames);
    }

    /// <summary>
    /// Implemented by a plug-in workspace: lists and opens its datasets.
    /// </summary>
    public interface IPlugInWorkspaceHelper
    {
        bool OIDIsRecordNumber { get; }
        IArray get_DatasetNames(esriDatasetType DatasetType);
        IPlugInDatasetHelper OpenDataset(string localName);
        INativeType get_NativeType(esriDatasetType DatasetType, string localName);
        bool RowCountIsCalculated { get; }
    }

    /// <summary>
    /// Implemented by a plug-in workspace that gives its datasets' metadata.
    /// </summary>
    public interface IPlugInMetadata
    {
        IPropertySet get_Metadata(string localName);
        void set_Metadata(string localName, IPropertySet RHS);
    }

    /// <summary>
    /// Describes a plug-in dataset without opening it.
    /// </summary>
    public interface IPlugInDatasetInfo
    {
        string LocalDatasetName { get; }
        esriDatasetType DatasetType { get; }
        esriGeometryType GeometryType { get; }
        string ShapeFieldName { get; }
    }

    /// <summary>
    /// Implemented by a plug-in dataset: its classes, their fields, its extent and cursors over its records.
    /// </summary>
    public interface IPlugInDatasetHelper
    {
        int ClassCount { get; }
        string get_ClassName(int Index);
        int get_ClassIndex(string Name);
        IFields get_Fields(int ClassIndex);
        int get_OIDFieldIndex(int ClassIndex);
        int get_ShapeFieldIndex(int ClassIndex);
        IEnvelope Bounds { get; }
        IPlugInCursorHelper FetchAll(int ClassIndex, string WhereClause, object FieldMap);
        IPlugInCursorHelper FetchByID(int ClassIndex, int Id, object FieldMap);
        IPlugInCursorHelper FetchByEnvelope(int ClassIndex, IEnvelope env, bool strictSearch, string WhereClause, object FieldMap);
    }

    /// <summary>
    /// Implemented by a plug-in dataset that can be copied, deleted and renamed.
    /// </summary>
    public interface IPlugInFileOperations
    {
        bool CanCopy();
        void Copy(string copyName, IWorkspace copyWorkspace);
        bool CanDelete();
        void Delete();
        bool CanRename();
        string Rename(string Name);
    }

    /// <summary>
    /// A cursor over one class of a plug-in dataset.
    /// </summary>
    public interface IPlugInCursorHelper
    {
        bool IsFinished();
        void NextRecord();
        void QueryShape(IGeometry pGeometry);
        int QueryValues(IRowBuffer Row);
    }

    /// <summary>
    /// A native type of a plug-in dataset.
    /// </summary>
    public interface INativeType
    {
    }

    #endregion

    #region Fields

    /// <summary>
    /// An ordered list of fields.
    /// </summary>
    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        int FindField(string Name);
    }

    /// <summary>
    /// Adds fields to a list.
    /// </summary>
    public interface IFieldsEdit
    {
        void AddField(IField Field);
    }

    /// <summary>
    /// A list of fields, found by position or by name.
    /// </summary>
    public class FieldsClass : IFields, IFieldsEdit
    {
        private readonly List<IField> m_fields = new List<IField>();

        public int FieldCount
        {
            get { return m_fields.Count; }
        }

        public IField get_Field(int Index)
        {
            return m_fields[Index];
        }

        /// <summary>
        /// The index of the field with this name, ignoring case, or -1.
        /// </summary>
        public int FindField(string Name)
        {
            return m_fields.FindIndex(f => string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddField(IField Field)
        {
            m_fields.Add(Field);
        }
    }

    /// <summary>
    /// A field of a class.
    /// </summary>
    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
        int Length { get; }
        int Precision { get; }
        int Scale { get; }
        bool IsNullable { get; }
        IGeometryDef GeometryDef { get; }
    }

    /// <summary>
    /// Sets the properties of a new field.
    /// </summary>
    public interface IFieldEdit
    {
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        bool IsNullable_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    /// <summary>
    /// A field: name, type, size and, for a geometry field, its geometry definition.
    /// </summary>
    public class FieldClass : IField, IFieldEdit
    {
        private string m_name;
        private esriFieldType m_type;
        private int m_length;
        private int m_precision;
        private int m_scale;
        private bool m_isNullable = true;
        private IGeometryDef m_geometryDef;

        public string Name { get { return m_name; } }
        public esriFieldType Type { get { return m_type; } }
        public int Length { get { return m_length; } }
        public int Precision { get { return m_precision; } }
        public int Scale { get { return m_scale; } }
        public bool IsNullable { get { return m_isNullable; } }
        public IGeometryDef GeometryDef { get { return m_geometryDef; } }

        public string Name_2 { set { m_name = value; } }
        public esriFieldType Type_2 { set { m_type = value; } }
        public int Length_2 { set { m_length = value; } }
        public int Precision_2 { set { m_precision = value; } }
        public int Scale_2 { set { m_scale = value; } }
        public bool IsNullable_2 { set { m_isNullable = value; } }
        public IGeometryDef GeometryDef_2 { set { m_geometryDef = value; } }
    }

    /// <summary>
    /// The geometry of a class's shape field.
    /// </summary>
    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        bool HasZ { get; }
        bool HasM { get; }
        ISpatialReference SpatialReference { get; }
    }

    /// <summary>
    /// Sets the geometry of a shape field.
    /// </summary>
    public interface IGeometryDefEdit
    {
        esriGeometryType GeometryType { set; }
        bool HasZ { set; }
        bool HasM { set; }
        ISpatialReference SpatialReference { set; }
    }

    /// <summary>
    /// Geometry type, Z and M awareness and spatial reference of a shape field.
    /// </summary>
    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        private esriGeometryType m_geometryType = esriGeometryType.esriGeometryPoint;
        private bool m_hasZ;
        private bool m_hasM;
        private ISpatialReference m_spatialReference;

        esriGeometryType IGeometryDef.GeometryType { get { return m_geometryType; } }
        bool IGeometryDef.HasZ { get { return m_hasZ; } }
        bool IGeometryDef.HasM { get { return m_hasM; } }
        ISpatialReference IGeometryDef.SpatialReference { get { return m_spatialReference; } }

        esriGeometryType IGeometryDefEdit.GeometryType { set { m_geometryType = value; } }
        bool IGeometryDefEdit.HasZ { set { m_hasZ = value; } }
        bool IGeometryDefEdit.HasM { set { m_hasM = value; } }
        ISpatialReference IGeometryDefEdit.SpatialReference { set { m_spatialReference = value; } }
    }

    /// <summary>
    /// Describes a new class.
    /// </summary>
    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
    }

    /// <summary>
    /// A feature class description: its required fields are OBJECTID, then SHAPE.
    /// </summary>
    public class FeatureClassDescriptionClass : IObjectClassDescription
    {
        /// <summary>
        /// A new list on every read, so each caller may add its own fields.
        /// </summary>
        public IFields RequiredFields
        {
            get
            {
                FieldsClass pFields = new FieldsClass();
                FieldClass pOid = new FieldClass();
                pOid.Name_2 = "OBJECTID";
                pOid.Type_2 = esriFieldType.esriFieldTypeOID;
                pOid.IsNullable_2 = false;
                pFields.AddField(pOid);

                FieldClass pShape = new FieldClass();
                pShape.Name_2 = "SHAPE";
                pShape.Type_2 = esriFieldType.esriFieldTypeGeometry;
                pShape.GeometryDef_2 = new GeometryDefClass();
                pFields.AddField(pShape);
                return pFields;
            }
        }
    }

    /// <summary>
    /// The values of one row.
    /// </summary>
    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int Index);
        void set_Value(int Index, object Value);
    }

    /// <summary>
    /// A row of values for a list of fields, as the host hands it to a cursor; every value starts null.
    /// </summary>
    public class RowBufferClass : IRowBuffer
    {
        private readonly IFields m_fields;
        private readonly object[] m_values;

        public RowBufferClass(IFields pFields)
        {
            m_fields = pFields;
            m_values = new object[pFields.FieldCount];
        }

        public IFields Fields
        {
            get { return m_fields; }
        }

        public object get_Value(int Index)
        {
            return m_values[Index];
        }

        public void set_Value(int Index, object Value)
        {
            m_values[Index] = Value;
        }
    }

    #endregion

    #region Workspaces, datasets and feature classes

    /// <summary>
    /// A workspace: a folder here.
    /// </summary>
    public interface IWorkspace
    {
        string PathName { get; }
    }

    /// <summary>
    /// A dataset in a workspace.
    /// </summary>
    public interface IDataset
    {
        string Name { get; }
        IWorkspace Workspace { get; }
    }

    /// <summary>
    /// A dataset that holds feature classes; for a plug-in data source, one file.
    /// </summary>
    public interface IFeatureDataset
    {
        string Name { get; }
    }

    /// <summary>
    /// A class of features.
    /// </summary>
    public interface IFeatureClass
    {
        IFeatureDataset FeatureDataset { get; }
    }

    /// <summary>
    /// The host's workspace of a plug-in data source: the folder it was opened on.
    /// </summary>
    public class PlugInWorkspace : IWorkspace
    {
        private readonly string m_pathName;

        public PlugInWorkspace(string pathName)
        {
            m_pathName = pathName;
        }

        public string PathName
        {
            get { return m_pathName; }
        }
    }

    /// <summary>
    /// The host's feature class of a plug-in dataset: a class of one file in a workspace.
    /// </summary>
    public class PlugInFeatureClass : IFeatureClass, IDataset, IFeatureDataset
    {
        private readonly IWorkspace m_workspace;
        private readonly string m_datasetName;
        private readonly string m_className;

        public PlugInFeatureClass(IWorkspace pWorkspace, string datasetName, string className)
        {
            m_workspace = pWorkspace;
            m_datasetName = datasetName;
            m_className = className;
        }

        /// <summary>
        /// The class name, as the dataset helper gives it.
        /// </summary>
        string IDataset.Name
        {
            get { return m_className; }
        }

        /// <summary>
        /// The dataset's name: the file name.
        /// </summary>
        string IFeatureDataset.Name
        {
            get { return m_datasetName; }
        }

        public IWorkspace Workspace
        {
            get { return m_workspace; }
        }

        public IFeatureDataset FeatureDataset
        {
            get { return this; }
        }
    }

    #endregion

    #region XML property sets

    /// <summary>
    /// Sets values in an XML document by element path.
    /// </summary>
    public interface IXmlPropertySet
    {
        void SetPropertyX(string Name, object Value, esriXmlPropertyType propType, esriXmlSetPropertyAction Action, bool asAttribute);
    }

    /// <summary>
    /// Starts, gives and saves the XML document.
    /// </summary>
    public interface IXmlPropertySet2 : IXmlPropertySet
    {
        void InitGeneric(string rootName);
        string GetXml(string Name);
        void SaveAsFile(string xslFile, string header, bool bUnicode, ref string outputFile);
    }

    /// <summary>
    /// An XML document whose elements are set by slash paths under the root.
    /// </summary>
    public class XmlPropertySetClass : IXmlPropertySet2, IPropertySet
    {
        private readonly XmlDocument m_document = new XmlDocument();

        public void InitGeneric(string rootName)
        {
            m_document.RemoveAll();
            m_document.AppendChild(m_document.CreateElement(rootName));
        }

        /// <summary>
        /// Makes the missing elements of the path under the root and sets the last one's text; a null
        /// value gives an empty element.
        /// </summary>
        public void SetPropertyX(string Name, object Value, esriXmlPropertyType propType, esriXmlSetPropertyAction Action, bool asAttribute)
        {
            if (m_document.DocumentElement == null)
                InitGeneric("metadata");
            XmlElement pElement = m_document.DocumentElement;
            foreach (string sPart in Name.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlElement pChild = pElement[sPart];
                if (pChild == null)
                    pChild = (XmlElement)pElement.AppendChild(m_document.CreateElement(sPart));
                pElement = pChild;
            }
            pElement.InnerText = Value == null ? "" : Value.ToString();
        }

        /// <summary>
        /// The whole document's XML; the name is not used.
        /// </summary>
        public string GetXml(string Name)
        {
            return m_document.OuterXml;
        }

        public void SaveAsFile(string xslFile, string header, bool bUnicode, ref string outputFile)
        {
            m_document.Save(outputFile);
        }
    }

    #endregion
}
