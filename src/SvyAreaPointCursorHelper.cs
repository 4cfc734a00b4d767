using System;
using System.Collections.Generic;
using System.Linq;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Manage a cursor that iterates over the survey points in the areas of a survey.
    /// </summary>
    /// <remarks>
    /// For internal use only.
    /// </remarks>
    [System.Runtime.InteropServices.ComVisible(false)]
    class SvyAreaPointCursorHelper : AbstractCursorHelper
    {
        #region Members
        /// <summary>
        /// Holds -1 after InitializeIterator and is raised once per area in GetFirstPointInArea, so
        /// the first area is numbered 0, the second 1, and so on.
        /// </summary>
        private long                        m_lAreaOID          = 0;
        private ISurveyAreaIterator         m_pAreaIterator     = null;
        private ISurveyArea                 m_pArea             = null;
        private List<IAreaRing>             m_RingList          = null;
        private int                         m_RingIndex         = 0;
        /// <summary>
        /// Iterates the points of the ring at m_RingIndex; it is replaced each time the cursor
        /// moves to the next ring or area.
        /// </summary>
        private ISurveyPointIterator        m_pSurveyPointIterator  = null;
        private ISurveyPoint                m_pSurveyPoint          = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize a new instance of the cursor helper.
        /// </summary>
        /// <param name="pAreas">
        /// An iterator enumerating the areas in a survey.
        /// </param>
        /// <param name="FieldMap">
        /// An array mapping the required ArcGIS fields to corresponding survey attributes.
        /// </param>
        /// <param name="CSID">
        /// The spatial reference ID of the survey.
        /// </param>
        /// <param name="tolerance">
        /// The precision of the survey's measuring equipment.
        /// </param>
        /// <param name="OID">
        /// Not used.
        /// </param>
        /// <param name="env">
        /// The extents of the ArcGIS geometries to be read from the survey.
        /// </param>
        public SvyAreaPointCursorHelper(
            ISurveyAreaIterator pAreas,
            System.Array FieldMap,
            int CSID,
            double tolerance,
            int OID = 0,
            IEnvelope env = null
            )
            : base(FieldMap, CSID, tolerance, OID, env) 
        {
            // Must be assigned before InitializeClass, since the base class setup may call
            // InitializeIterator and GetFirst, which read this field.
            m_pAreaIterator = pAreas;
            InitializeClass();
        }
        #endregion

        #region Abstract Class Implementations
        /// <summary>
        /// Indicates whether there are features remaining to read.
        /// </summary>
        /// <returns>
        /// True if there are features remaining to be read; otherwise, false.
        /// </returns>
        /// <remarks>
        /// GetNextRow will return Nothing when IsFinished is True.
        /// </remarks>
        public override bool IsFinished() { return m_pArea == null; }
        /// <summary>
        /// Initialize the survey iterator.
        /// </summary>
        protected override void InitializeIterator()
        {
            m_pAreaIterator.Initialize();
            // Set to -1 so that the increment in GetFirstPointInArea gives the first area the
            // number 0.
            m_lAreaOID = -1;
        }
        /// <summary>
        /// Get the first feature to be read.
        /// </summary>
        protected override void GetFirst()
        {
            m_pArea = m_pAreaIterator.GetNext();
            // An empty survey leaves m_pArea null, which makes IsFinished return true at once.
            if (m_pArea == null) return;

            GetFirstPointInArea();
            // An area whose first ring has no points gives no row for it; GetNext moves on.
            if (m_pSurveyPoint == null) GetNext();
        }
        /// <summary>
        /// Get the next feature to be read.
        /// </summary>
        protected override void GetNext()
        {
            // Points are read ring by ring: first the remaining points of the current ring, then
            // the next ring in m_RingList, then the first ring of the next area.
            // Rings without points are passed over, so the loop ends on a point or at the end.
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
            while (m_pSurveyPoint == null)
            {
                m_RingIndex++;
                if (m_RingIndex < m_RingList.Count)
                {
                    IAreaRing pRing = m_RingList[m_RingIndex];
                    m_pSurveyPointIterator = pRing.SurveyPoints;
                    m_pSurveyPointIterator.Initialize();
                    // This returns null when the next ring has no points; the loop then goes on.
                    m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
                }
                else
                {
                    m_pArea = m_pAreaIterator.GetNext();
                    // A null area ends the cursor; m_pSurveyPoint is already null at this point.
                    if (m_pArea == null) return;

                    GetFirstPointInArea();
                }
            }
        }
        /// <summary>
        /// Assign a geometry to the geometry of the new feature being constructed.
        /// </summary>
        /// <param name="pGeometry">
        /// The geometry of the new feature.
        /// </param>
        protected override void SetGeometry(IGeometry pGeometry)
        {
            // m_pSurveyPoint is non-null here; SetGeometry is called only while IsFinished is false,
            // and GetFirst and GetNext pass over rings without points.
            IPoint pPoint = (IPoint)pGeometry;

            pPoint.X = m_pSurveyPoint.X;
            pPoint.Y = m_pSurveyPoint.Y;
            pPoint.Z = m_pSurveyPoint.Z;
        }
        /// <summary>
        /// Indicates whether geometries from this survey must be z-aware.
        /// </summary>
        /// <returns>
        /// True if this survey must contains z-aware geometries; otherwise, false.
        /// </returns>
        protected override bool IsZAware() { return true; }
        /// <summary>
        /// Indicates whether geometries from this survey must be m-aware.
        /// </summary>
        /// <returns>
        /// True if this survey must contains m-aware geometries; otherwise, false.
        /// </returns>
        protected override bool IsMAware() { return false; }
        /// <summary>
        /// Indicates the geometry type of this survey.
        /// </summary>
        /// <returns>
        /// esriGeometryPoint.
        /// </returns>
        protected override esriGeometryType GeometryType() { return esriGeometryType.esriGeometryPoint; }
        /// <summary>
        /// Assigns a value to a feature being constructed.
        /// </summary>
        /// <param name="Row">
        /// The feature being constructed.
        /// </param>
        /// <param name="pField">
        /// The ArcGIS field to be populated with <i>value</i>.
        /// </param>
        /// <param name="i">
        /// The displacement in the driver's field mapping corresponding to the <i>pField</i> ArcGIS field.
        /// </param>
        /// <remarks>
        /// The value is read from the survey and then assigned to <i>pField</i> in the feature being constructed.
        /// </remarks>
        protected override void SetValue(IRowBuffer Row, IField pField, int i)
        {
            // Field names must match the names in the field map exactly. Any unmatched name is
            // left unset.
            switch (pField.Name)
            {
                case "AreaOID":
                    // Every point in an area shares that area's sequence number, so the area's
                    // points can be grouped by this field.
                    SetNullableValue(ref Row, i, m_lAreaOID);
                    break;
                case "PointId":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Id);
                    break;
                case "PointTag":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.PointTag);
                    break;
                case "Elevation":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Z);
                    break;
                case "Code":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Code);
                    break;
                case "CodeDef":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.CodeDescription);
                    break;
                case "VAdjustment":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.VerticalAdjustment);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Get the first point in an area.
        /// </summary>
        /// <remarks>
        /// If parts of the area are not ordered properly, there will be orphaned points,
        /// but default behavior is to keep those points and associate them with the area.
        /// </remarks>
        private void GetFirstPointInArea()
        {
            // The first ring is indexed without a count check. GetRings always puts the main ring
            // first, so the list has at least one entry for a non-null area.
            m_RingList = GetRings(m_pArea);
            m_RingIndex = 0;
            IAreaRing pRing = m_RingList[m_RingIndex];
            m_pSurveyPointIterator = pRing.SurveyPoints;
            m_pSurveyPointIterator.Initialize();
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
            // The counter is raised here and not in GetFirst or GetNext, so the AreaOID values run
            // from 0 with one number per area.
            m_lAreaOID++;
        }
        /// <summary>
        /// Get a list containing the main ring of an area and all of its internal rings.
        /// </summary>
        /// <param name="pArea">
        /// An iterator enumerating the areas in a survey.
        /// </param>
        /// <returns>
        /// A list of the rings in the area.
        /// </returns>
        /// <remarks>
        /// Survey organizes an area's rings as a tree with the main ring as its root.
        /// This method converts the tree structure into a list by traversing the tree
        /// in LIFO fashion.
        /// </remarks>
        private List<IAreaRing> GetRings(ISurveyArea pArea)
        {
            // Callers pass only non-null areas; a null return here would fail when the first ring
            // is indexed.
            if (pArea == null) return null;

            List<IAreaRing> pRings = new List<IAreaRing>();
            pRings.Add(pArea.AreaRing);

            // Every level below the main ring is walked: each listed ring's internal rings are
            // inserted right after it, so parents come before their children. For a main ring M
            // with internal rings A and B, where A holds A1, the list is M, A, A1, B.
            for (int iParent = 0; iParent < pRings.Count; iParent++)
            {
                IAreaRingIterator pRingIterator = pRings[iParent].InternalRings;
                pRingIterator.Initialize();
                int iInsert = iParent + 1;
                IAreaRing pRing = pRingIterator.GetNext();
                while (pRing != null)
                {
                    pRings.Insert(iInsert++, pRing);
                    pRing = pRingIterator.GetNext();
                }
            }

            return pRings;
        }
        #endregion
    }
}
