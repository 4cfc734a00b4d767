/*
 * Flattens a two-level source, profile centerlines that each hold survey points, into one Z-aware
 * point row per survey point for the AbstractCursorHelper base. Together, m_pProfileCenterline and
 * m_pSurveyPoint mark the current row. GetNext advances within the current profile and, when that
 * profile runs out, moves to the next centerline that has points. Every row also carries, as
 * ProfileOID, the zero-based position of its centerline in the iteration.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;
using System;
using System.Runtime.InteropServices;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class SvyProfilePointCursorHelper : AbstractCursorHelper
    {
        // Member Variables
        private int m_lProfileOID;
        private IProfileCenterlineIterator m_pProfileCenterlineIterator;
        /// <summary>
        /// Null once the centerline iterator is exhausted, which is what IsFinished tests.
        /// </summary>
        private IProfileCenterline m_pProfileCenterline;

        private ISurveyPoint m_pSurveyPoint;
        private ISurveyPointIterator m_pSurveyPointIterator;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pProfileCenterlines">Iterator of all OCDs.</param>
        /// <param name="FieldMap">Field mapping information.</param>
        /// <param name="CSID">SRID number.</param>
        /// <param name="tolerance">XY tolerance.</param>
        /// <param name="OID">Object number.</param>
        /// <param name="env">Envelope (Optional).</param>
        public SvyProfilePointCursorHelper(IProfileCenterlineIterator pProfileCenterlines, Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null) :
            base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pProfileCenterlineIterator = pProfileCenterlines;

            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_pProfileCenterline == null;
        }

        protected override void InitializeIterator()
        {
            m_pProfileCenterlineIterator.Initialize();
            // Starts at -1 so the first centerline fetched counts as 0, and each fetch, empty or
            // not, adds one; with centerlines A (points), B (none) and C (points), C's points get
            // ProfileOID 2.
            m_lProfileOID = -1;
        }

        protected override void GetFirst()
        {
            m_pProfileCenterline = m_pProfileCenterlineIterator.GetNext();
            m_lProfileOID++;

            // With no centerlines at all, m_pProfileCenterline stays null and IsFinished is true
            // at once.
            if (m_pProfileCenterline == null) return;
            GetFirstPointInProfile();
            // A profile without points gives no row; GetNext moves on to one with points.
            if (m_pSurveyPoint == null) GetNext();
            return;
        }

        protected override void GetNext()
        {
            // Tries the next point of the current profile first; only when that point is null does
            // it move to another centerline.
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();

            if (m_pSurveyPoint != null) return;

            m_pProfileCenterline = m_pProfileCenterlineIterator.GetNext();
            m_lProfileOID++;

            if (m_pProfileCenterline == null) return;
            // A profile with no points leaves m_pSurveyPoint null, so GetNext moves on to the next
            // centerline, still counting the empty profile in m_lProfileOID.
            GetFirstPointInProfile();
            // The recursion repeats once for each consecutive empty profile, until a point is
            // found or the centerlines run out.
            if (m_pSurveyPoint == null) GetNext();
            return;
        }

        protected override void SetGeometry(ESRI.ArcGIS.Geometry.IGeometry pGeometry)
        {
            // Copies X, Y and Z; the Elevation field in SetValue repeats the same Z value.
            IPoint pPoint = (IPoint)pGeometry;
            pPoint.X = m_pSurveyPoint.X;
            pPoint.Y = m_pSurveyPoint.Y;
            pPoint.Z = m_pSurveyPoint.Z;
        }

        protected override bool IsZAware()
        {
            return true;
        }

        protected override bool IsMAware()
        {
            return false;
        }

        protected override esriGeometryType GeometryType()
        {
            return esriGeometryType.esriGeometryPoint;
        }

        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            switch (pField.Name)
            {
                case "ProfileOID":
                    SetNullableValue(ref Row, i, m_lProfileOID);
                    break;
                case "Station":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Station);
                    break;
                case "Elevation":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Z);
                    break;
                case "Code":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Code);
                    break;
                case "PointId":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Id);
                    break;
                case "PointTag":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.PointTag);
                    break;
                case "VAdjustment":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.VerticalAdjustment);
                    break;
                case "CodeDef":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.CodeDescription);
                    break;
            }
        }

        private void GetFirstPointInProfile()
        {
            // Takes the centerline's point iterator, resets it and reads its first point, which is
            // null for a profile without points.
            m_pSurveyPointIterator = m_pProfileCenterline.Points;
            m_pSurveyPointIterator.Initialize();
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
        }
    }
}
