/*
 * Feeds survey areas to the shared cursor base class as Z-aware polygons with attribute values.
 * The iterator overrides keep the current area in m_pArea, and IsFinished reports the end once
 * GetNext returns null. SetGeometry reads that same current area and builds the polygon from its
 * outer ring, then adds every inner ring, descending recursively into nested rings. When a
 * tolerance is set, each ring drops its last point if that point repeats the first within the
 * tolerance. SetValue copies area attributes into the row by field name.
 */
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class SvyAreaCursorHelper : AbstractCursorHelper
    {
        /// <summary>
        /// Assigned before InitializeClass is called.
        /// </summary>
        private SvyDrv.ISurveyAreaIterator m_pAreaIterator;

        /// <summary>
        /// The area currently being converted. Null means iteration is finished, and both
        /// SetGeometry and SetValue read it.
        /// </summary>
        private SvyDrv.ISurveyArea m_pArea;

        public SvyAreaCursorHelper
            (SvyDrv.ISurveyAreaIterator pAreas, System.Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null)
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pAreaIterator = pAreas;
            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_pArea == null;
        }

        protected override void InitializeIterator()
        {
            m_pAreaIterator.Initialize();
        }

        protected override void GetFirst()
        {
            // The first item is simply the first GetNext after the iterator has been initialized.
            GetNext();
        }

        protected override void GetNext()
        {
            m_pArea = m_pAreaIterator.GetNext();
        }

        protected override void SetGeometry(IGeometry pGeometry)
        {
            // The cast requires the geometry passed in to be a polygon, which matches
            // GeometryType.
            IGeometryCollection pGeometryCollection = (IGeometryCollection)pGeometry;
            SvyDrv.IAreaRing pOuterRing = m_pArea.AreaRing;
            AddRing(ref pGeometryCollection, pOuterRing);
            // Inner rings are taken from the outer ring and added as further parts after it.
            AddInnerRings(ref pGeometryCollection, pOuterRing);
            ((IPolygon)pGeometry).Close();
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
            return esriGeometryType.esriGeometryPolygon;
        }

        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            switch (pField.Name)
            {
                case "AltName":
                    // Field names not listed in the switch are left untouched. Benchmark and Gage
                    // are also left untouched when the area has none.
                    SetNullableValue(ref Row, i, m_pArea.AltName);
                    break;
                case "Benchmark":
                    if (m_pArea.Benchmark != null)
                        SetNullableValue(ref Row, i, m_pArea.Benchmark.Name);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_pArea.FieldBook);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_pArea.PageNumber);
                    break;
                case "SurveyDate":
                    SetNullableValue(ref Row, i, m_pArea.SurveyDate);
                    break;
                case "Description":
                    SetNullableValue(ref Row, i, m_pArea.Description);
                    break;
                case "Gage":
                    if (m_pArea.Gage != null)
                        SetNullableValue(ref Row, i, m_pArea.Gage.Name);
                    break;
                case "WaterSurfaceElevation":
                    SetNullableValue(ref Row, i, m_pArea.WaterSurfaceElevation);
                    break;
                case "WaterSurfaceTime":
                    SetNullableValue(ref Row, i, m_pArea.WaterSurfaceTime);
                    break;
            }
        }

        /// <summary>
        /// Returns the squared distance, so it is compared against the tolerance squared. For
        /// example, (0,0) and (0.003,0.004) give 0.000025, which is below 0.01² = 0.0001.
        /// </summary>
        private static double GridDistance(double x1, double y1, double x2, double y2)
        {
            return (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
        }

        private void AddRing(ref IGeometryCollection pGeometryCollection, SvyDrv.IAreaRing pRing)
        {
            // Each ring starts as a new empty ring and receives the survey points in iterator
            // order.
            IPointCollection pPointCollection = new RingClass();

            SvyDrv.ISurveyPointIterator pPoints = pRing.SurveyPoints;
            pPoints.Initialize();
            SvyDrv.ISurveyPoint pPoint = pPoints.GetNext();

            IPoint pNewPoint;

            object Before;
            object After;
            while (pPoint != null)
            {
                pNewPoint = new PointClass();
                pNewPoint.X = pPoint.X;
                pNewPoint.Y = pPoint.Y;
                pNewPoint.Z = pPoint.Z;

                // Missing values for both the before and after positions append the point at the
                // end.
                Before = System.Reflection.Missing.Value;
                After = System.Reflection.Missing.Value;

                pPointCollection.AddPoint(pNewPoint, ref Before, ref After);

                pPoint = pPoints.GetNext();
            }
            double gridDistance;
            // A null tolerance disables trimming. A ring with no points is skipped here because
            // the check reads the first and last points.
            if (!GenUtil.ObjectIsNull(Tolerance) && pPointCollection.PointCount > 0)
            {
                // This reads point 0 and point PointCount-1, so a ring without points is skipped.
                gridDistance = GridDistance(pPointCollection.get_Point(0).X, pPointCollection.get_Point(0).Y, pPointCollection.get_Point(pPointCollection.PointCount - 1).X, pPointCollection.get_Point(pPointCollection.PointCount - 1).Y);
                if (gridDistance < Tolerance * Tolerance)
                {
                    // Removes a last point that repeats the first within the tolerance; closing
                    // the polygon in SetGeometry then joins the ring back to its start.
                    pPointCollection.RemovePoints(pPointCollection.PointCount - 1, 1);
                }
            }
            object rpvGeometry = System.Reflection.Missing.Value;
            object Index = System.Reflection.Missing.Value;
            // Missing values append the ring as the next part of the polygon.
            pGeometryCollection.AddGeometry((IGeometry)pPointCollection, ref rpvGeometry, ref Index);
        }

        private void AddInnerRings(ref IGeometryCollection pGeometryCollection, SvyDrv.IAreaRing pOuterRing)
        {
            SvyDrv.IAreaRingIterator pInnerRings = pOuterRing.InternalRings;

            SvyDrv.IAreaRing pInnerRing = pInnerRings.GetNext();

            while (pInnerRing != null)
            {
                AddRing(ref pGeometryCollection, pInnerRing);
                // The recursion also adds rings nested inside inner rings, depth-first, all as
                // parts of the same polygon.
                AddInnerRings(ref pGeometryCollection, pInnerRing);
                pInnerRing = pInnerRings.GetNext();
            }
        }
    }
}
