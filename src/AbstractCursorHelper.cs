/*
 * Base class for plug-in cursors that walk a sequence of survey records and expose each one as a
 * geometry plus attribute values. Subclasses supply the iterator steps, the geometry filling and
 * the per-field values. The base keeps a running object ID, the field map, the coordinate system
 * and an optional query envelope. A subclass constructor must call InitializeClass once its
 * iterator is set: it rewinds, seeks forward to the starting OID, then skips records that are not
 * near the envelope. NextRecord advances and applies the same envelope skip, throwing
 * EndOfPluginCursorException when the sequence runs out.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace SurveyDrivers_ArcGIS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    abstract class AbstractCursorHelper : IPlugInCursorHelper
    {
        /// <summary>
        /// Indexed by row-buffer field position; an entry of -1 means QueryValues writes nothing to
        /// that field.
        /// </summary>
        private System.Array m_vFieldMap;
        private IEnvelope m_pQueryEnv;
        private ISpatialReference m_pCS;
        private double m_tolerance;
        /// <summary>
        /// Returned by QueryValues as the row's OID. It is incremented for every record passed
        /// over, including records skipped by the envelope filter.
        /// </summary>
        private int m_lOID = 0;

        public abstract bool IsFinished();
        protected abstract void InitializeIterator();
        protected abstract void GetFirst();
        protected abstract void GetNext();
        protected abstract void SetGeometry(IGeometry pGeometry);
        protected abstract bool IsZAware();
        protected abstract bool IsMAware();
        protected abstract void SetValue(IRowBuffer Row, IField pField, int i);
        protected abstract esriGeometryType GeometryType();

        public AbstractCursorHelper(System.Array FieldMap, int CSID, double tolerance, int OID = 0, IEnvelope env = null)
        {
            m_vFieldMap = FieldMap;
            m_pCS = CoordSysUtil.GetCoordinateSystem(CSID);
            m_tolerance = tolerance;
            m_lOID = OID;
            m_pQueryEnv = env;
            // The caller's envelope object is projected in place into the cursor's coordinate
            // system, so the IsNear test compares like coordinates.
            if (m_pQueryEnv != null)
                m_pQueryEnv.Project(m_pCS);
        }

        public void NextRecord()
        {
            // The OID moves together with the record. Starting from OID 0, the first NextRecord
            // makes the second record OID 1.
            m_lOID++;
            GetNext();
            if (IsFinished())
                throw new EndOfPluginCursorException("No next record");
            // The envelope skip can itself exhaust the sequence, so finished is checked again
            // afterwards.
            SkipRecordsAwayFromEnvelope();
            if (IsFinished())
                throw new EndOfPluginCursorException("No next record");
        }

        public void QueryShape(IGeometry pGeometry)
        {
            // Emptying first means a finished cursor yields an empty shape. It also stops points
            // from accumulating when SkipRecordsAwayFromEnvelope reuses one geometry across
            // records.
            pGeometry.SetEmpty();
            if (IsFinished())
                return;

            // Z and M awareness are set before SetGeometry so the subclass's Z and M values are
            // kept. The geometry must support both interfaces or the cast throws.
            IZAware pZAware = (IZAware)pGeometry;
            pZAware.ZAware = IsZAware();
            IMAware pMAware = (IMAware)pGeometry;
            pMAware.MAware = IsMAware();
            SetGeometry(pGeometry);
        }

        public int QueryValues(IRowBuffer Row)
        {
            if (IsFinished())
                return -1;

            IFields pFields = Row.Fields;
            for (int i = 0; i < pFields.FieldCount; i++)
            {
                IField pField = pFields.get_Field(i);
                // Geometry comes from QueryShape and the OID is the return value, so both are
                // skipped here, as are unmapped fields.
                if ((pField.Type != esriFieldType.esriFieldTypeGeometry) &&
                    (pField.Type != esriFieldType.esriFieldTypeOID) &&
                    ((int)m_vFieldMap.GetValue(i) != -1))
                {
                    SetValue(Row, pField, i);
                }
            }
            return m_lOID;
        }

        /// <summary>
        /// Example with OID 3: GetFirst yields the first record, and the loop calls GetNext three
        /// times to reach the fourth. It throws if there are fewer than four records.
        /// </summary>
        protected void InitializeClass()
        {
            InitializeIterator();
            GetFirst();
            int lCount = 0;
            while (lCount != m_lOID)
            {
                GetNext();
                if (IsFinished())
                    throw new EndOfPluginCursorException("No next record");
                lCount++;
            }
            SkipRecordsAwayFromEnvelope();
        }

        /// <summary>
        /// Skips records away from the query envelope, for the first record and for every advance.
        /// When no record is near, the cursor is left finished; NextRecord then throws.
        /// </summary>
        private void SkipRecordsAwayFromEnvelope()
        {
            if (m_pQueryEnv == null || IsFinished())
                return;

            IGeometry pGeometry = QueryEmptyShape();
            QueryShape(pGeometry);
            IRelationalOperator2 pRelOp = (IRelationalOperator2)pGeometry;
            // A zero distance means the record's shape must touch or overlap the envelope.
            while (!pRelOp.IsNear(m_pQueryEnv, 0.0))
            {
                // Skipped records still use up an OID, so OIDs stay equal to positions in the
                // unfiltered sequence, which is what InitializeClass's seek assumes.
                m_lOID++;
                GetNext();
                if (IsFinished())
                    return;
                QueryShape(pGeometry);
            }
        }

        protected void SetNullableValue(ref IRowBuffer Row, int i, object value)
        {
            // DBNull.Value is passed to GenUtil.NVL as the alternative to the record value.
            Row.set_Value(i, GenUtil.NVL(value, System.DBNull.Value));
        }

        public double Tolerance
        {
            get { return m_tolerance; }
        }

        public IGeometry QueryEmptyShape()
        {
            IGeometry pGeometry;
            // Only point, polyline and polygon geometries are built; any other type returns null.
            switch (GeometryType())
            {
                case esriGeometryType.esriGeometryPoint: pGeometry = new PointClass(); break;
                case esriGeometryType.esriGeometryPolyline: pGeometry = new PolylineClass(); break;
                case esriGeometryType.esriGeometryPolygon: pGeometry = new PolygonClass(); break;
                default: return null;
            }
            // Shapes filled by QueryShape carry the cursor's coordinate system.
            pGeometry.SpatialReference = m_pCS;
            return pGeometry;
        }
    }
}
