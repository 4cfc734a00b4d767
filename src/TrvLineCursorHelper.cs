/*
 * Presents a whole traverse as a single polyline row for the AbstractCursorHelper base: the
 * traverse's points become the line's vertices, and its header properties fill the attribute
 * fields. There is no iterator; m_pTraverse serves as the cursor state, holding the traverse while
 * its one row is current and set to null once GetNext is called. A traverse with no points
 * produces no row at all.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class TrvLineCursorHelper : AbstractCursorHelper
    {
        // Member Variables
        private ITraverse m_pTraverse;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pTraverse">Traverse Object.</param>
        /// <param name="FieldMap">Field mapping information.</param>
        /// <param name="CSID">SRID number.</param>
        /// <param name="tolerance">XY tolerance.</param>
        /// <param name="OID">Object number.</param>
        /// <param name="env">Envelope (Optional).</param>
        public TrvLineCursorHelper(ITraverse pTraverse, Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null) :
            base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pTraverse = pTraverse;

            // An empty traverse is dropped here, so IsFinished is true from the start and no
            // zero-vertex line is built.
            if (m_pTraverse.TraversePoints.Size == 0) m_pTraverse = null;

            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_pTraverse == null;
        }

        /// <summary>
        /// There is nothing to reset or read ahead, because the single row is current as soon as
        /// the constructor has run.
        /// </summary>
        protected override void InitializeIterator() { }

        protected override void GetFirst() { }

        protected override void GetNext()
        {
            // Moving past the one row ends the cursor, and a second call has the same effect.
            m_pTraverse = null;
        }

        protected override void SetGeometry(ESRI.ArcGIS.Geometry.IGeometry pGeometry)
        {
            ITraversePointIterator pTraversePointIterator;
            ITraversePoint pTraversePoint;

            pTraversePointIterator = m_pTraverse.TraversePoints;
            IPointCollection pPointCollection = (IPointCollection)pGeometry;

            // Each traverse point, in iterator order, becomes one vertex appended to pGeometry's
            // point collection, so a traverse of n points yields an n-vertex polyline.
            pTraversePointIterator.Initialize();
            pTraversePoint = pTraversePointIterator.GetNext();

            while (pTraversePoint != null)
            {
                IPoint p = new PointClass();
                p.X = pTraversePoint.Easting;
                p.Y = pTraversePoint.Northing;
                // Station is stored as the vertex's M value, and this is why the geometry is
                // M-aware.
                p.M = pTraversePoint.Station;

                // Passing Type.Missing for both the before and after arguments makes AddPoint
                // append the vertex rather than insert it.
                object missing = Type.Missing;
                object missing2 = Type.Missing;
                pPointCollection.AddPoint(p, ref missing, ref missing2);
                pTraversePoint = pTraversePointIterator.GetNext();
            }
        }

        protected override bool IsZAware()
        {
            return true;
        }

        protected override bool IsMAware()
        {
            return true;
        }

        protected override esriGeometryType GeometryType()
        {
            return esriGeometryType.esriGeometryPolyline;
        }

        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            // Field names must match exactly; fields not listed here are not written.
            switch (pField.Name)
            {
                case "JobNumber":
                    SetNullableValue(ref Row, i, m_pTraverse.JobNumber);
                    break;
                case "HorizontalDatum":
                    SetNullableValue(ref Row, i, m_pTraverse.HorizontalDatum);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_pTraverse.FieldBook);
                    break;
                // FIPSZone and Zone both take the same Projection value.
                case "FIPSZone":
                    SetNullableValue(ref Row, i, m_pTraverse.Projection);
                    break;
                case "Title":
                    SetNullableValue(ref Row, i, m_pTraverse.Title);
                    break;
                case "TravDate":
                    SetNullableValue(ref Row, i, m_pTraverse.TraverseDate);
                    break;
                // Using Projection property to get the stateplane projection... old code had "Zone" as a property
                case "Zone":
                    SetNullableValue(ref Row, i, m_pTraverse.Projection);
                    break;
                case "Units":
                    SetNullableValue(ref Row, i, m_pTraverse.Units);
                    break;
                case "HorizontalEpoch":
                    SetNullableValue(ref Row, i, m_pTraverse.HorizontalEpoch);
                    break;
                case "FileName":
                    SetNullableValue(ref Row, i, m_pTraverse.OriginalFileName);
                    break;
                case "Comments":
                    SetNullableValue(ref Row, i, m_pTraverse.Comments);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_pTraverse.PageNumber);
                    break;
                case "HorizontalAccuracy":
                    SetNullableValue(ref Row, i, m_pTraverse.HorizontalAccuracy);
                    break;
                case "HorizontalAccuracyClass":
                    SetNullableValue(ref Row, i, m_pTraverse.HorizontalAccuracyClass);
                    break;
            }
        }
    }
}
