/*
 * Turns benchmarks read from an IVerticalControlIterator into point rows for the
 * AbstractCursorHelper base, one benchmark at a time. The overrides supply the base with each
 * step: InitializeIterator resets the source, GetFirst and GetNext move m_benchmark along, and
 * IsFinished reports when it is null. SetGeometry places the point, and SetValue copies the
 * benchmark's properties into fields by name. The rows are 2D points with no Z or M values.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;
using System;
using System.Runtime.InteropServices;

namespace SurveyDrivers_ArcGIS
{
    [ComVisible(false)]
    class SvyBenchmarkCursorHelper : AbstractCursorHelper
    {
        // Member Variables
        private IVerticalControlIterator m_benchmarkIterator;
        /// <summary>
        /// The current benchmark; null before the first read and after the iterator runs out, which
        /// is what IsFinished tests.
        /// </summary>
        private IVerticalControl m_benchmark;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pBenchmarks">Iterator of all Benchmarks.</param>
        /// <param name="FieldMap">Field mapping information.</param>
        /// <param name="CSID">SRID number.</param>
        /// <param name="tolerance">XY tolerance.</param>
        /// <param name="OID">Object number.</param>
        /// <param name="env">Envelope (Optional).</param>
        public SvyBenchmarkCursorHelper(IVerticalControlIterator pBenchmarks, Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null) :
            base(FieldMap, CSID, tolerance, OID, env)
        {
            // The iterator is stored before InitializeClass runs, so any override reached during
            // that call already sees the source.
            m_benchmarkIterator = pBenchmarks;

            InitializeClass();
        }

        public override bool IsFinished()
        {
            return m_benchmark == null;
        }

        protected override void InitializeIterator()
        {
            m_benchmarkIterator.Initialize();
        }

        protected override void GetFirst()
        {
            // GetFirst reads exactly like GetNext; resetting the source is left to
            // InitializeIterator.
            GetNext();
        }

        protected override void GetNext()
        {
            m_benchmark = m_benchmarkIterator.GetNext();
        }

        protected override void SetGeometry(ESRI.ArcGIS.Geometry.IGeometry pGeometry)
        {
            // A Northing or Easting that GenUtil.ObjectIsNull counts as empty (null, DBNull, or
            // that method's per-type sentinel values) leaves the geometry as passed in, so the row
            // keeps whatever point it was given.
            if (GenUtil.ObjectIsNull(m_benchmark.Northing) ||
                GenUtil.ObjectIsNull(m_benchmark.Easting))
                return;

            IPoint pPoint = (IPoint)pGeometry;
            pPoint.X = m_benchmark.Easting;
            pPoint.Y = m_benchmark.Northing;
        }

        protected override bool IsZAware()
        {
            return false;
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
            // Field names are matched exactly and case-sensitively; a field with no case here,
            // such as a shape or object ID field, is not written by this method.
            switch (pField.Name)
            {
                case "Name":
                    SetNullableValue(ref Row, i, m_benchmark.Name ); 
                    break;
                case "DocumentedElevation":
                    SetNullableValue(ref Row, i, m_benchmark.DocumentedElevation);
                    break;
                case "MeasuredElevation":
                    SetNullableValue(ref Row, i, m_benchmark.MeasuredElevation);
                    break;
                case "VerticalDatum":
                    SetNullableValue(ref Row, i, m_benchmark.VerticalDatum);
                    break;
                case "Epoch":
                    SetNullableValue(ref Row, i, m_benchmark.Epoch);
                    break;
                case "Condition":
                    SetNullableValue(ref Row, i, m_benchmark.Condition);
                    break;
                case "Description":
                    SetNullableValue(ref Row, i, m_benchmark.Description);
                    break;
                // The VAdjustment field takes the benchmark's Adjustment property.
                case "VAdjustment":
                    SetNullableValue(ref Row, i, m_benchmark.Adjustment);
                    break;
                case "PID":
                    SetNullableValue(ref Row, i, m_benchmark.PID);
                    break;
                case "Permanent":
                    // Permanence is stored as the text "Y" or "N" and is never null.
                    if (m_benchmark.IsPermanent())
                        SetNullableValue(ref Row, i, "Y");
                    else
                        SetNullableValue(ref Row, i, "N");
                    break;
                case "SurveyDate":
                    SetNullableValue(ref Row, i, m_benchmark.SurveyDate);
                    break;
                case "FieldBook":
                    SetNullableValue(ref Row, i, m_benchmark.FieldBook);
                    break;
                case "PageNumber":
                    SetNullableValue(ref Row, i, m_benchmark.PageNumber);
                    break;
                case "LocalMeanSeaLevelRelationship":
                    SetNullableValue(ref Row, i, m_benchmark.LocalMeanSeaLevelRelationship);
                    break;
                case "MeanLowerLowWaterRelationship":
                    SetNullableValue(ref Row, i, m_benchmark.MeanLowerLowWaterRelationship);
                    break;
                case "NationalTidalDatumEpoch":
                    SetNullableValue(ref Row, i, m_benchmark.NationalTidalDatumEpoch);
                    break; 
            }
        }
    }
}
