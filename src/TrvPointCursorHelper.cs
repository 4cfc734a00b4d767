/*
 * Turns the points of one traverse into point rows for the cursor base class. m_pTraverse doubles
 * as the end flag: it is cleared in the constructor when the traverse has no points, and in
 * GetNext when the iterator runs out, and IsFinished just tests it. GetFirst starts the traverse's
 * point iterator and holds the current point. SetGeometry and SetValue copy that point into the
 * geometry and the row.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
  [System.Runtime.InteropServices.ComVisible(false)]
  class TrvPointCursorHelper : AbstractCursorHelper
  {
    private ITraverse m_pTraverse = null;
    private ITraversePoint m_pTraversePoint = null;
    private ITraversePointIterator m_pTraversePointIterator = null;

    public TrvPointCursorHelper(ITraverse pTraverse, Array FieldMap, int CSID, double tolerance, int OID = 0, ESRI.ArcGIS.Geometry.IEnvelope env = null)
      : base(FieldMap, CSID, tolerance, OID, env)
    {
      //Assign members
      m_pTraverse = pTraverse;

      // Dropping an empty traverse here makes IsFinished true before any point is read, and it
      // makes GetFirst return at once.
      if (m_pTraverse.TraversePoints.Size == 0)
        m_pTraverse = null;

      //Setup this cursor
      InitializeClass();
    }

    public override bool IsFinished()
    {
      return m_pTraverse == null;
    }

    protected override void InitializeIterator()
    {
    }

    protected override void GetFirst()
    {
      if (m_pTraverse == null)
        return;

      // TraversePoints is used directly as the iterator, and Initialize is called on it before the
      // first point is read.
      m_pTraversePointIterator = m_pTraverse.TraversePoints;
      m_pTraversePointIterator.Initialize();

      m_pTraversePoint = m_pTraversePointIterator.GetNext();
    }

    protected override void GetNext()
    {
      // This relies on GetFirst having run, since the iterator is only assigned there.
      m_pTraversePoint = m_pTraversePointIterator.GetNext();

      // When the iterator returns no point, the cursor ends. m_pTraversePoint is then null, so
      // SetGeometry and SetValue must not be called afterwards.
      if (m_pTraversePoint == null)
        m_pTraverse = null;
    }

    protected override void SetGeometry(ESRI.ArcGIS.Geometry.IGeometry pGeometry)
    {
      // The cast matches GeometryType: easting becomes X and northing becomes Y.
      IPoint pPoint = (IPoint)pGeometry;
      pPoint.X = m_pTraversePoint.Easting;
      pPoint.Y = m_pTraversePoint.Northing;
    }

    /// <summary>
    /// Only X and Y are set, so the point is neither Z- nor M-aware.
    /// </summary>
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
      // Fields are matched by exact, case-sensitive name. A field not listed falls to default and
      // is left unchanged in the row.
      switch (pField.Name)
      {
        case "StatName":
          SetNullableValue(ref Row, i, m_pTraversePoint.StationName);
          break;
        case "AltName":
          SetNullableValue(ref Row, i, m_pTraversePoint.AltName);
          break;
        case "Station":
          SetNullableValue(ref Row, i, m_pTraversePoint.Station);
          break;
        case "Latitude":
          SetNullableValue(ref Row, i, m_pTraversePoint.Latitude);
          break;
        case "Longitude":
          SetNullableValue(ref Row, i, m_pTraversePoint.Longitude);
          break;
        case "BackGeoAzimuth":
          SetNullableValue(ref Row, i, m_pTraversePoint.BackGeodeticAzimuth);
          break;
        case "ForwardGeoAzimuth":
          SetNullableValue(ref Row, i, m_pTraversePoint.ForwardGeodeticAzimuth);
          break;
        case "MeasuredDistance":
          SetNullableValue(ref Row, i, m_pTraversePoint.MeasuredDistance);
          break;
        case "MeasuredAngle":
          SetNullableValue(ref Row, i, m_pTraversePoint.MeasuredAngle);
          break;
        case "AdjustedDistance":
          SetNullableValue(ref Row, i, m_pTraversePoint.AdjustedDistance);
          break;
        case "AdjustedAngle":
          SetNullableValue(ref Row, i, m_pTraversePoint.AdjustedAngle);
          break;
        case "ScaleFactor":
          SetNullableValue(ref Row, i, m_pTraversePoint.ScaleFactor);
          break;
        case "Convergence":
          SetNullableValue(ref Row, i, m_pTraversePoint.Convergence);
          break;
        case "PlaneDistance":
          SetNullableValue(ref Row, i, m_pTraversePoint.PlaneDistance);
          break;
        case "PlaneAzimuth":
          SetNullableValue(ref Row, i, m_pTraversePoint.PlaneAzimuth);
          break;
        case "TraverseOID":
          // TraverseOID is written as 0 for every point, whatever the traverse is.
          SetNullableValue(ref Row, i, 0);
          break;
        default:
          break;
      }
    }
  }
}
