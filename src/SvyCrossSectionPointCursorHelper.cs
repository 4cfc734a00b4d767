using System;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Manage a cursor that iterates over the survey points in the cross sections of a survey.
    /// </summary>
    /// <remarks>
    /// For internal use only.
    /// </remarks>
    [System.Runtime.InteropServices.ComVisible(false)]
    class SvyCrossSectionPointCursorHelper : AbstractCursorHelper
    {
        #region Members
        /// <summary>
        /// An int counter, unlike the long used for areas. It runs from 0, with one number per
        /// cross section.
        /// </summary>
        private int                         m_lCrossSectionOID          = 0;
        private ICrossSectionIterator       m_pCrossSectionIterator     = null;
        private ICrossSection               m_pCrossSection             = null;
        private ISurveyPoint                m_pSurveyPoint              = null;
        private ISurveyPointIterator        m_pSurveyPointIterator      = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize a new instance of the cursor helper.
        /// </summary>
        /// <param name="pCrossSections">
        /// An iterator enumerating the cross sections in a survey.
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
        public SvyCrossSectionPointCursorHelper(
            ICrossSectionIterator pCrossSections,
            System.Array FieldMap,
            int CSID,
            double tolerance,
            int OID = 0,
            IEnvelope env = null
            )
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_pCrossSectionIterator = pCrossSections;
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
        public override bool IsFinished() { return m_pCrossSection == null; }
        /// <summary>
        /// Initialize the survey iterator.
        /// </summary>
        protected override void InitializeIterator() 
        { 
            m_pCrossSectionIterator.Initialize();
            // Set to -1 so that the increment in GetFirst makes the first cross section 0.
            m_lCrossSectionOID = -1;
        }
        /// <summary>
        /// Get the first feature to be read.
        /// </summary>
        protected override void GetFirst() 
        {
            m_pCrossSection = m_pCrossSectionIterator.GetNext();
            // The counter is raised before the null check, so it also moves past the end. The
            // cursor is finished by then, so that value is never written.
            m_lCrossSectionOID++;

            if (m_pCrossSection == null) return;
            GetFirstPointInCrossSection();
            // A cross section without points gives no row; GetNext moves on to one with points.
            if (m_pSurveyPoint == null) GetNext();
        }
        /// <summary>
        /// Get the next feature to be read.
        /// </summary>
        protected override void GetNext()
        {
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
            // Cross sections without points are passed over, still counted in m_lCrossSectionOID,
            // so SetGeometry and SetValue always get a point while IsFinished is false.
            while (m_pSurveyPoint == null)
            {
                m_pCrossSection = m_pCrossSectionIterator.GetNext();
                m_lCrossSectionOID++;

                if (m_pCrossSection == null) return;
                GetFirstPointInCrossSection();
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
            switch (pField.Name)
            {
                case "CrossSectionOID":
                    SetNullableValue(ref Row, i, m_lCrossSectionOID);
                    break;
                case "Elevation":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Z);
                    break;
                case "Code":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Code);
                    break;
                case "Station":
                    // Station belongs to the cross section, so every point in it shares this
                    // value.
                    SetNullableValue(ref Row, i, m_pCrossSection.Station);
                    break;
                case "VAdjustment":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.VerticalAdjustment);
                    break;
                case "PointId":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Id);
                    break;
                case "PointTag":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.PointTag);
                    break;

                case "CodeDef":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.CodeDescription);
                    break;
                case "RangeStartOffset":
                    // The field is named RangeStartOffset, but its value comes from the point's
                    // Station.
                    SetNullableValue(ref Row, i, m_pSurveyPoint.Station);
                    break;
                case "LateralOffset":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.LateralOffset);
                    break;
                case "BaselineOffset":
                    SetNullableValue(ref Row, i, m_pSurveyPoint.BaselineOffset);
                    break;
                default:
                    break;
            }
            
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Get the first point in a cross section.
        /// </summary>
        private void GetFirstPointInCrossSection()
        {
            m_pSurveyPointIterator = m_pCrossSection.Points;
            m_pSurveyPointIterator.Initialize();
            m_pSurveyPoint = m_pSurveyPointIterator.GetNext();
        }
        #endregion
    }
}
