using System;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Manage a cursor that iterates over the gages of a survey.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class SvyGageCursorHelper : AbstractCursorHelper
    {
        #region Members
        /// <summary>
        /// Gages form a flat list with one feature per gage, so no nested iterator is needed.
        /// </summary>
        private IGageIterator       m_gageIterator          = null;
        private IGage               m_gage                  = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize a new instance of the cursor helper.
        /// </summary>
        /// <param name="pGages">
        /// An iterator enumerating the gages in a survey.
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
        public SvyGageCursorHelper(
            IGageIterator pGages,
            System.Array FieldMap,
            int CSID,
            double tolerance,
            int OID = 0,
            IEnvelope env = null
            )
            : base(FieldMap, CSID, tolerance, OID, env)
        {
            m_gageIterator = pGages;
            InitializeClass();
        }
        #endregion

        #region  Abstract Class Implementations
        /// <summary>
        /// Indicates whether there are features remaining to read.
        /// </summary>
        /// <returns>
        /// True if there are features remaining to be read; otherwise, false.
        /// </returns>
        /// <remarks>
        /// GetNextRow will return Nothing when IsFinished is True.
        /// </remarks>
        public override bool IsFinished() { return m_gage == null; }
        /// <summary>
        /// Initialize the survey iterator.
        /// </summary>
        protected override void InitializeIterator() { m_gageIterator.Initialize(); }
        /// <summary>
        /// The first read is the same as any other read, since no parent level has to be stepped
        /// through.
        /// </summary>
        protected override void GetFirst() { GetNext(); }
        /// <summary>
        /// Get the next feature to be read.
        /// </summary>
        protected override void GetNext() { m_gage = m_gageIterator.GetNext(); }
        /// <summary>
        /// Assign a geometry to the geometry of the new feature being constructed.
        /// </summary>
        /// <param name="pGeometry">
        /// The geometry of the new feature.
        /// </param>
        protected override void SetGeometry(IGeometry pGeometry)
        {
            // A gage with a missing easting or northing keeps the default geometry it was given,
            // and its attributes are still written.
            if (m_gage == null || GenUtil.ObjectIsNull(m_gage.Northing) || GenUtil.ObjectIsNull(m_gage.Easting))
                return;

            IPoint pPoint = (IPoint)pGeometry;

            // Easting maps to X and northing maps to Y. Gages are 2D, so Z is never set.
            pPoint.X = m_gage.Easting;
            pPoint.Y = m_gage.Northing;
        }
        /// <summary>
        /// Indicates whether geometries from this survey must be z-aware.
        /// </summary>
        /// <returns>
        /// True if this survey must contains z-aware geometries; otherwise, false.
        /// </returns>
        protected override bool IsZAware() { return false; }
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
                case "Name":
                    SetNullableValue(ref Row, i, m_gage.Name);
                    break;
                case "WaterSurfaceElevation":
                    SetNullableValue(ref Row, i, m_gage.WaterSurfaceElevation);
                    break;
                case "SurveyDate":
                    // The ArcGIS field is named SurveyDate, but its value comes from the gage's
                    // MeasurementDate.
                    SetNullableValue(ref Row, i, m_gage.MeasurementDate);
                    break;
                // Both the short and long field names, LMSL and LocalMeanSeaLevelReference, map to
                // the same property, so either name in the field map works. MLLW is handled the
                // same way.
                case "LMSL":
                    SetNullableValue(ref Row, i, m_gage.LocalMeanSeaLevelReference);
                    break;
                case "MLLW":
                    SetNullableValue(ref Row, i, m_gage.MeanLowerLowWaterReference);
                    break;
                case "Description":
                    SetNullableValue(ref Row, i, m_gage.Description);
                    break;
                case "GageCode":
                    SetNullableValue(ref Row, i, m_gage.Code);
                    break;
                case "MeanLowerLowWaterReference":
                    SetNullableValue(ref Row, i, m_gage.MeanLowerLowWaterReference);
                    break;
                case "LocalMeanSeaLevelReference":
                    SetNullableValue(ref Row, i, m_gage.LocalMeanSeaLevelReference);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_gage.FieldBook);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_gage.PageNumber);
                    break;
                case "Benchmark":
                    // When the gage has no benchmark, the field is left unset.
                    if (m_gage.Benchmark != null)
                        SetNullableValue(ref Row, i, m_gage.Benchmark.Name);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
