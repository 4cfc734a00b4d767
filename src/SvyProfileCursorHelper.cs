/*
 * Cursor helper that exposes each profile centerline from an IProfileCenterlineIterator as a Z-
 * and M-aware polyline row. The base class drives the iteration. This class holds the current
 * centerline, which becomes null once the iterator is exhausted. It builds each polyline from the
 * centerline's survey points and fills attributes by matching field names.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class SvyProfileCursorHelper : AbstractCursorHelper
    {
        private IProfileCenterlineIterator m_pProfileCenterlineIterator = null;
        /// <summary>
        /// The current record; null means the cursor is finished, as IsFinished reports.
        /// </summary>
        private IProfileCenterline m_pProfileCenterline = null;

        public SvyProfileCursorHelper(IProfileCenterlineIterator pProfileCenterlines, System.Array FieldMap, int CSID, double tolerance, int OID = 0, IEnvelope env = null)
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pProfileCenterlineIterator = pProfileCenterlines;
            // Must come after the iterator field is set, because InitializeClass calls
            // InitializeIterator and GetFirst on it.
            InitializeClass();
        }

        public override bool IsFinished()
        {
            return (m_pProfileCenterline == null);
        }

        protected override void InitializeIterator()
        {
            m_pProfileCenterlineIterator.Initialize();
        }

        protected override void GetFirst()
        {
            // After InitializeIterator resets the iterator, the first record is fetched the same
            // way as the later ones.
            GetNext();
        }

        protected override void GetNext()
        {
            m_pProfileCenterline = m_pProfileCenterlineIterator.GetNext();
        }

        protected override void SetGeometry(IGeometry pGeometry)
        {
            // Called by QueryShape on an already emptied polyline. Points are appended in iterator
            // order with the station stored as M, so a point at station 12.5 gets M = 12.5.
            ISurveyPointIterator pSurveyPoints = m_pProfileCenterline.Points;
            IPointCollection pPointCollection = pGeometry as IPointCollection;

            pSurveyPoints.Initialize();
            ISurveyPoint pSurveyPoint = pSurveyPoints.GetNext();
            while (pSurveyPoint != null)
            {
                IPoint pPoint = new PointClass();
                pPoint.X = pSurveyPoint.X;
                pPoint.Y = pSurveyPoint.Y;
                pPoint.Z = pSurveyPoint.Z;
                pPoint.M = pSurveyPoint.Station;
                // Passing Type.Missing for both the before and after arguments appends each point
                // at the end.
                object missing = Type.Missing;
                pPointCollection.AddPoint(pPoint, ref missing, ref missing);

                pSurveyPoint = pSurveyPoints.GetNext();
            }
        }

        protected override bool IsZAware()
        {
            return (true);
        }

        protected override bool IsMAware()
        {
            return (true);
        }

        protected override esriGeometryType GeometryType()
        {
            return (esriGeometryType.esriGeometryPolyline);
        }

        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            switch (pField.Name)
            {
                // Field names are matched exactly; any other name leaves the row value untouched.
                case "SurveyDate": SetNullableValue(ref Row, i, m_pProfileCenterline.SurveyDate); break;
                case "FieldBook": SetNullableValue(ref Row, i, m_pProfileCenterline.FieldBook); break;
                case "PageNumber": SetNullableValue(ref Row, i, m_pProfileCenterline.PageNumber); break;
                case "WaterSurfaceElevation": SetNullableValue(ref Row, i, m_pProfileCenterline.WaterSurfaceElevation); break;
                // When the referenced benchmark is absent, no value is written at all rather than
                // a null.
                case "Benchmark": if (m_pProfileCenterline.Benchmark != null) SetNullableValue(ref Row, i, m_pProfileCenterline.Benchmark.Name); break;
                case "StartX": SetNullableValue(ref Row, i, m_pProfileCenterline.StartX); break;
                case "StartY": SetNullableValue(ref Row, i, m_pProfileCenterline.StartY); break;
                case "Station": SetNullableValue(ref Row, i, m_pProfileCenterline.Station); break;
                case "AltName": SetNullableValue(ref Row, i, m_pProfileCenterline.AltName); break;
                case "Description": SetNullableValue(ref Row, i, m_pProfileCenterline.Description); break;
                // The gage works like the benchmark: its name is written only when a gage is
                // present.
                case "Gage": if (m_pProfileCenterline.Gage != null) SetNullableValue(ref Row, i, m_pProfileCenterline.Gage.Name); break;
                case "WaterSurfaceTime": SetNullableValue(ref Row, i, m_pProfileCenterline.WaterSurfaceTime); break;
                default: break;
            }
        }    
    }
}
