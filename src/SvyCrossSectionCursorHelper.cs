/*
 * Feeds survey cross sections to the shared cursor base class as polylines that carry Z and M
 * values. The iterator overrides keep the current section in m_pCrossSection, and IsFinished
 * reports the end once GetNext returns null. SetGeometry copies the section's points in order,
 * putting each point's station into M. SetValue writes section attributes by field name; Benchmark
 * and Gage are written as null when absent.
 */
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class SvyCrossSectionCursorHelper : AbstractCursorHelper
    {
        /// <summary>
        /// Assigned before InitializeClass is called.
        /// </summary>
        private SvyDrv.ICrossSectionIterator m_pCrossSectionIterator;

        /// <summary>
        /// The section currently being converted. Null means iteration is finished, and both
        /// SetGeometry and SetValue read it.
        /// </summary>
        private SvyDrv.ICrossSection m_pCrossSection;

        public SvyCrossSectionCursorHelper
            (SvyDrv.ICrossSectionIterator pCrossSections, System.Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null)
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pCrossSectionIterator = pCrossSections;
            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_pCrossSection == null;
        }

        protected override void InitializeIterator()
        {
            m_pCrossSectionIterator.Initialize();
        }

        protected override void GetFirst()
        {
            // The first item is simply the first GetNext after the iterator has been initialized.
            GetNext();
        }

        protected override void GetNext()
        {
            m_pCrossSection = m_pCrossSectionIterator.GetNext();
        }

        protected override void SetGeometry(IGeometry pGeometry)
        {
            SvyDrv.ISurveyPointIterator pPoints = m_pCrossSection.Points;
            // The cast relies on the polyline geometry that GeometryType declares, which exposes
            // its vertices as a point collection.
            IPointCollection pPointCollection = (IPointCollection)pGeometry;

            // The point iterator is reset before reading so that the section's points are walked
            // from the start.
            pPoints.Initialize();
            SvyDrv.ISurveyPoint pPoint = pPoints.GetNext();

            while (pPoint != null)
            {
                IPoint pNewPoint = new PointClass();
                pNewPoint.X = pPoint.X;
                pNewPoint.Y = pPoint.Y;
                pNewPoint.Z = pPoint.Z;

                // M holds the station, so measures along the line follow the surveyed stations.
                // This is why IsMAware returns true.
                pNewPoint.M = pPoint.Station;

                // Missing values for both the before and after positions append the point at the
                // end of the line.
                object Before = System.Reflection.Missing.Value;
                object After = System.Reflection.Missing.Value;

                pPointCollection.AddPoint(pNewPoint, ref Before, ref After);

                pPoint = pPoints.GetNext();
            }
        }

        protected override bool IsZAware()
        {
            return true;
        }

        protected override bool IsMAware()
        {
            // Must stay true while SetGeometry writes station values into M.
            return true;
        }

        protected override esriGeometryType GeometryType()
        {
            return esriGeometryType.esriGeometryPolyline;
        }

        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            switch (pField.Name)
            {
                case "AltName":
                    SetNullableValue(ref Row, i, m_pCrossSection.AltName);
                    break;
                // When no benchmark is present, null is written so the field is set on every row
                // rather than left as it was.
                case "Benchmark":
                    if (m_pCrossSection.Benchmark != null)
                        SetNullableValue(ref Row, i, m_pCrossSection.Benchmark.Name);
                    else
                        SetNullableValue(ref Row, i, null);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_pCrossSection.FieldBook);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_pCrossSection.PageNumber);
                    break;
                case "SurveyDate":
                    SetNullableValue(ref Row, i, m_pCrossSection.SurveyDate);
                    break;
                case "Description":
                    SetNullableValue(ref Row, i, m_pCrossSection.Description);
                    break;
                // BaselineX and BaselineY come from the point where the section meets the
                // baseline.
                case "BaselineX":
                    SetNullableValue(ref Row, i, m_pCrossSection.BaselineIntersectX);
                    break;
                case "BaselineY":
                    SetNullableValue(ref Row, i, m_pCrossSection.BaselineIntersectY);
                    break;
                // Grid and geodetic azimuths go to separate fields.
                case "GridAzimuth":
                    SetNullableValue(ref Row, i, m_pCrossSection.GridAzimuth);
                    break;
                case "GeodeticAzimuth":
                    SetNullableValue(ref Row, i, m_pCrossSection.GeodeticAzimuth);
                    break;
                // As with Benchmark, a missing gage writes null.
                case "Gage":
                    if (m_pCrossSection.Gage != null)
                        SetNullableValue(ref Row, i, m_pCrossSection.Gage.Name);
                    else
                        SetNullableValue(ref Row, i, null);
                    break;
                // Start and stop coordinates are written as attributes only; the line geometry
                // comes from the points.
                case "StartX":
                    SetNullableValue(ref Row, i, m_pCrossSection.StartX);
                    break;
                case "StartY":
                    SetNullableValue(ref Row, i, m_pCrossSection.StartY);
                    break;
                case "Station":
                    SetNullableValue(ref Row, i, m_pCrossSection.Station);
                    break;
                case "StopX":
                    SetNullableValue(ref Row, i, m_pCrossSection.StopX);
                    break;
                case "StopY":
                    SetNullableValue(ref Row, i, m_pCrossSection.StopY);
                    break;
                case "WaterSurfaceElevation":
                    SetNullableValue(ref Row, i, m_pCrossSection.WaterSurfaceElevation);
                    break;
                case "WaterSurfaceTime":
                    SetNullableValue(ref Row, i, m_pCrossSection.WaterSurfaceTime);
                    break;
                // Field names not listed in the switch are left untouched.
                case "RangeName":
                    SetNullableValue(ref Row, i, m_pCrossSection.RangeName);
                    break;
            }
        }
    }
}
