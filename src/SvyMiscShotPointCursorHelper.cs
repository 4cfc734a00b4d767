/*
 * Feeds miscellaneous survey shot points to the shared cursor base class as Z-aware point
 * features. The iterator overrides keep the current shot in m_pMiscShotPoint, and IsFinished
 * reports the end once GetNext returns null. SetGeometry copies X, Y and Z from the shot's survey
 * point. SetValue fills fields from both the shot and its survey point.
 */
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class SvyMiscShotPointCursorHelper : AbstractCursorHelper
    {
        /// <summary>
        /// Assigned before InitializeClass is called.
        /// </summary>
        private SvyDrv.IMiscShotPointIterator m_pMiscShotPointIterator;

        /// <summary>
        /// The shot currently being converted. Null means iteration is finished.
        /// </summary>
        private SvyDrv.IMiscShotPoint m_pMiscShotPoint;

        public SvyMiscShotPointCursorHelper
            (SvyDrv.IMiscShotPointIterator pMiscShotPoints, System.Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null)
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pMiscShotPointIterator = pMiscShotPoints;
            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_pMiscShotPoint == null;
        }

        protected override void InitializeIterator()
        {
            m_pMiscShotPointIterator.Initialize();
        }

        protected override void GetFirst()
        {
            // The first item is simply the first GetNext after the iterator has been initialized.
            GetNext();
        }

        protected override void GetNext()
        {
            m_pMiscShotPoint = m_pMiscShotPointIterator.GetNext();
        }

        protected override void SetGeometry(IGeometry pGeometry)
        {
            SvyDrv.ISurveyPoint pSurveyPoint = m_pMiscShotPoint.Point;
            // The cast relies on the point geometry that GeometryType declares, and no M value is
            // set, which matches IsMAware.
            IPoint pPoint = ((IPoint)pGeometry);
            pPoint.X = pSurveyPoint.X;
            pPoint.Y = pSurveyPoint.Y;
            pPoint.Z = pSurveyPoint.Z;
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
            // The shot's survey point supplies the code, elevation, ID, tag, adjustment and code
            // description fields; the shot itself supplies the rest.
            SvyDrv.ISurveyPoint pPoint = m_pMiscShotPoint.Point;

            switch (pField.Name)
            {
                case "Code":
                    SetNullableValue(ref Row, i, pPoint.Code);
                    break;
                // Benchmark and Gage are left untouched when the shot has none, unlike in the
                // cross-section helper.
                case "Benchmark":
                    if (m_pMiscShotPoint.Benchmark != null)
                        SetNullableValue(ref Row, i, m_pMiscShotPoint.Benchmark.Name);
                    break;
                case "Elevation":
                    // Elevation repeats the Z value that is also written into the geometry.
                    SetNullableValue(ref Row, i, pPoint.Z);
                    break;
                case "PointId":
                    SetNullableValue(ref Row, i, pPoint.Id);
                    break;
                case "PointTag":
                    SetNullableValue(ref Row, i, pPoint.PointTag);
                    break;
                case "VAdjustment":
                    SetNullableValue(ref Row, i, pPoint.VerticalAdjustment);
                    break;
                case "Description":
                    SetNullableValue(ref Row, i, m_pMiscShotPoint.Description);
                    break;
                case "Gage":
                    if (m_pMiscShotPoint.Gage != null)
                        SetNullableValue(ref Row, i, m_pMiscShotPoint.Gage.Name);
                    break;
                case "SurveyDate":
                    SetNullableValue(ref Row, i, m_pMiscShotPoint.SurveyDate);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_pMiscShotPoint.FieldBook);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_pMiscShotPoint.PageNumber);
                    break;
                case "CodeDef":
                    SetNullableValue(ref Row, i, pPoint.CodeDescription);
                    break;
                case "WaterSurfaceElevation":
                    // Water surface values pass through GenUtil.NVL with null as the second
                    // argument before they are written.
                    SetNullableValue(ref Row, i, GenUtil.NVL(m_pMiscShotPoint.WaterSurfaceElevation, null));
                    break;
                case "WaterSurfaceTime":
                    SetNullableValue(ref Row, i, GenUtil.NVL(m_pMiscShotPoint.WaterSurfaceTime, null));
                    // Field names not listed in the switch are left untouched.
                    break;
            }
        }
    }
}
