// Stands in for the ArcObjects geometry library (ESRI.ArcGIS.Geometry), which is not available
// here. Only the types and members the plug-in uses are provided, with simple planar behaviour:
// data and queries share one coordinate system, so Project only relabels a geometry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Geometry
{
    #region Enumerations

    /// <summary>Kinds of geometry.</summary>
    public enum esriGeometryType
    {
        /// <summary>No geometry.</summary>
        esriGeometryNull = 0,
        /// <summary>A single point.</summary>
        esriGeometryPoint = 1,
        /// <summary>A line made of connected vertices.</summary>
        esriGeometryPolyline = 3,
        /// <summary>An area bounded by rings.</summary>
        esriGeometryPolygon = 4,
        /// <summary>An axis-aligned rectangle.</summary>
        esriGeometryEnvelope = 5,
        /// <summary>A multipatch (surface) geometry.</summary>
        esriGeometryMultipatch = 9,
        /// <summary>A closed ring of vertices.</summary>
        esriGeometryRing = 11
    }

    #endregion

    #region Spatial References

    /// <summary>A coordinate system.</summary>
    public interface ISpatialReference
    {
        /// <summary>Name of the coordinate system.</summary>
        string Name { get; }
    }

    /// <summary>A geographic (latitude and longitude) coordinate system.</summary>
    public interface IGeographicCoordinateSystem : ISpatialReference
    {
    }

    /// <summary>A projected coordinate system, based on a geographic one.</summary>
    public interface IProjectedCoordinateSystem5 : ISpatialReference
    {
        /// <summary>The geographic coordinate system the projection is based on.</summary>
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
    }

    /// <summary>A coordinate system whose definition is not known.</summary>
    public interface IUnknownCoordinateSystem : ISpatialReference
    {
    }

    /// <summary>Coclass interface of a projected coordinate system.</summary>
    public interface ProjectedCoordinateSystem : IProjectedCoordinateSystem5
    {
    }

    /// <summary>A projected coordinate system with a name and a geographic coordinate system.</summary>
    public class ProjectedCoordinateSystemClass : ProjectedCoordinateSystem, IProjectedCoordinateSystem5
    {
        private readonly string m_name;
        private readonly IGeographicCoordinateSystem m_geographicCoordinateSystem;

        /// <summary>Creates a projected coordinate system (unnamed, on an unnamed GCS, by default).</summary>
        public ProjectedCoordinateSystemClass(string name = "", IGeographicCoordinateSystem geographicCoordinateSystem = null)
        {
            m_name = name;
            m_geographicCoordinateSystem = geographicCoordinateSystem ?? new GeographicCoordinateSystemClass();
        }

        /// <summary>Name of the projected coordinate system.</summary>
        public string Name { get { return m_name; } }
        /// <summary>The geographic coordinate system the projection is based on.</summary>
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get { return m_geographicCoordinateSystem; } }
    }

    /// <summary>A geographic coordinate system with a name.</summary>
    public class GeographicCoordinateSystemClass : IGeographicCoordinateSystem
    {
        private readonly string m_name;

        /// <summary>Creates a geographic coordinate system (unnamed by default).</summary>
        public GeographicCoordinateSystemClass(string name = "")
        {
            m_name = name;
        }

        /// <summary>Name of the geographic coordinate system.</summary>
        public string Name { get { return m_name; } }
    }

    /// <summary>The unknown coordinate system. Its name is always "Unknown".</summary>
    public class UnknownCoordinateSystemClass : IUnknownCoordinateSystem
    {
        /// <summary>Always "Unknown".</summary>
        public string Name { get { return "Unknown"; } }
    }

    /// <summary>Creates spatial references.</summary>
    public interface ISpatialReferenceFactory
    {
        /// <summary>Reads a spatial reference from an ESRI .prj (WKT) file.</summary>
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        /// <summary>Creates a projected coordinate system from its factory code.</summary>
        IProjectedCoordinateSystem5 CreateProjectedCoordinateSystem(int pcsType);
    }

    /// <summary>
    /// Spatial reference factory. Only the names in a .prj file are read; no factory codes are
    /// known.
    /// </summary>
    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        private static readonly Regex m_projectedPattern =
            new Regex("^\\s*PROJCS\\s*\\[\\s*\"([^\"]*)\"\\s*,\\s*GEOGCS\\s*\\[\\s*\"([^\"]*)\"");
        private static readonly Regex m_geographicPattern =
            new Regex("^\\s*GEOGCS\\s*\\[\\s*\"([^\"]*)\"");

        /// <summary>
        /// Returns a projected coordinate system for PROJCS["name",GEOGCS["gname",...],...], a
        /// geographic one for GEOGCS["gname",...], and throws ArgumentException for anything
        /// else. File errors propagate as thrown by File.ReadAllText.
        /// </summary>
        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            if (string.IsNullOrEmpty(prjFile))
                throw new ArgumentException("No .prj file given.", "prjFile");
            string wkt = File.ReadAllText(prjFile);

            Match match = m_projectedPattern.Match(wkt);
            if (match.Success)
                return new ProjectedCoordinateSystemClass(match.Groups[1].Value,
                    new GeographicCoordinateSystemClass(match.Groups[2].Value));
            match = m_geographicPattern.Match(wkt);
            if (match.Success)
                return new GeographicCoordinateSystemClass(match.Groups[1].Value);
            throw new ArgumentException("Not an ESRI projected or geographic coordinate system: " + prjFile, "prjFile");
        }

        /// <summary>Always throws ArgumentException: this stand-in knows no factory codes.</summary>
        public IProjectedCoordinateSystem5 CreateProjectedCoordinateSystem(int pcsType)
        {
            throw new ArgumentException("Unknown projected coordinate system code: " + pcsType, "pcsType");
        }
    }

    #endregion

    #region Geometry Interfaces

    /// <summary>Members common to all geometries.</summary>
    public interface IGeometry
    {
        /// <summary>Kind of geometry.</summary>
        esriGeometryType GeometryType { get; }
        /// <summary>A new envelope of the geometry's bounds; empty if the geometry is.</summary>
        IEnvelope Envelope { get; }
        /// <summary>True when the geometry has no coordinates.</summary>
        bool IsEmpty { get; }
        /// <summary>Coordinate system of the geometry.</summary>
        ISpatialReference SpatialReference { get; set; }
        /// <summary>Removes all coordinates.</summary>
        void SetEmpty();
        /// <summary>Moves the geometry into another coordinate system (here: relabels it).</summary>
        void Project(ISpatialReference newReferenceSystem);
    }

    /// <summary>Whether a geometry carries Z values.</summary>
    public interface IZAware
    {
        /// <summary>True when Z values are kept.</summary>
        bool ZAware { get; set; }
    }

    /// <summary>Whether a geometry carries M values.</summary>
    public interface IMAware
    {
        /// <summary>True when M values are kept.</summary>
        bool MAware { get; set; }
    }

    /// <summary>Spatial relations between geometries.</summary>
    public interface IRelationalOperator2
    {
        /// <summary>True when this geometry lies within distance of the other geometry's envelope.</summary>
        bool IsNear(IGeometry other, double distance);
    }

    /// <summary>A point with X, Y, Z and M values.</summary>
    public interface IPoint : IGeometry
    {
        /// <summary>X coordinate.</summary>
        double X { get; set; }
        /// <summary>Y coordinate.</summary>
        double Y { get; set; }
        /// <summary>Z value.</summary>
        double Z { get; set; }
        /// <summary>M (measure) value.</summary>
        double M { get; set; }
    }

    /// <summary>An ordered list of vertices.</summary>
    public interface IPointCollection
    {
        /// <summary>Number of vertices.</summary>
        int PointCount { get; }
        /// <summary>A copy of the vertex at index i.</summary>
        IPoint get_Point(int i);
        /// <summary>
        /// Adds a copy of the point: appended when before and after are both missing, else inserted
        /// before or after the given index.
        /// </summary>
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        /// <summary>Removes count vertices starting at index.</summary>
        void RemovePoints(int index, int count);
    }

    /// <summary>A line through its vertices.</summary>
    public interface IPolyline : IGeometry
    {
    }

    /// <summary>A ring of vertices, closed when the last vertex equals the first.</summary>
    public interface IRing : IGeometry
    {
        /// <summary>True when the ring has vertices and the last equals the first in X and Y.</summary>
        bool IsClosed { get; }
        /// <summary>Appends a copy of the first vertex unless the ring is already closed.</summary>
        void Close();
    }

    /// <summary>An ordered list of parts.</summary>
    public interface IGeometryCollection
    {
        /// <summary>Number of parts.</summary>
        int GeometryCount { get; }
        /// <summary>The part at index i (not a copy).</summary>
        IGeometry get_Geometry(int i);
        /// <summary>
        /// Adds a part: appended when before and after are both missing, else inserted before or
        /// after the given index.
        /// </summary>
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    /// <summary>An area made of rings.</summary>
    public interface IPolygon : IGeometry
    {
        /// <summary>Closes every ring.</summary>
        void Close();
    }

    /// <summary>An axis-aligned rectangle.</summary>
    public interface IEnvelope : IGeometry
    {
        /// <summary>Left bound.</summary>
        double XMin { get; set; }
        /// <summary>Bottom bound.</summary>
        double YMin { get; set; }
        /// <summary>Right bound.</summary>
        double XMax { get; set; }
        /// <summary>Top bound.</summary>
        double YMax { get; set; }
        /// <summary>Grows this envelope to cover the other.</summary>
        void Union(IEnvelope inEnvelope);
    }

    #endregion

    #region Shared Helpers

    /// <summary>Helpers shared by the geometry classes.</summary>
    internal static class GeometryUtil
    {
        /// <summary>
        /// Resolves the before/after arguments of AddPoint and AddGeometry to an insert position.
        /// </summary>
        internal static int InsertIndex(object before, object after, int count)
        {
            bool noBefore = before == null || before is System.Reflection.Missing;
            bool noAfter = after == null || after is System.Reflection.Missing;
            if (noBefore && noAfter)
                return count;
            if (!noBefore && !noAfter)
                throw new ArgumentException("Give either before or after, not both.");
            object index = noBefore ? after : before;
            if (!(index is int))
                throw new ArgumentException("The before or after index must be an int.");
            int i = (int)index;
            if (i < 0 || i >= count)
                throw new ArgumentOutOfRangeException(noBefore ? "after" : "before", i, "Index out of range.");
            return noBefore ? i + 1 : i;
        }

        /// <summary>A new envelope covering the points; empty when there are none.</summary>
        internal static IEnvelope EnvelopeOf(IEnumerable<IPoint> points, ISpatialReference spatialReference)
        {
            EnvelopeClass envelope = new EnvelopeClass();
            envelope.SpatialReference = spatialReference;
            foreach (IPoint p in points)
                envelope.Extend(p.X, p.Y);
            return envelope;
        }

        /// <summary>
        /// The other geometry's envelope grown by distance on every side, or null when the other
        /// geometry is empty.
        /// </summary>
        internal static IEnvelope GrownEnvelope(IGeometry other, double distance)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            IEnvelope envelope = other.Envelope;
            if (envelope.IsEmpty)
                return null;
            envelope.XMin -= distance;
            envelope.YMin -= distance;
            envelope.XMax += distance;
            envelope.YMax += distance;
            return envelope;
        }

        /// <summary>
        /// True when a vertex lies inside the rectangle or a segment between consecutive vertices
        /// (and, when closed, from the last back to the first) crosses it.
        /// </summary>
        internal static bool IsNear(IList<IPoint> vertices, bool closed, IEnvelope rect)
        {
            if (rect == null || vertices.Count == 0)
                return false;
            foreach (IPoint p in vertices)
            {
                if (p.X >= rect.XMin && p.X <= rect.XMax && p.Y >= rect.YMin && p.Y <= rect.YMax)
                    return true;
            }
            int segments = closed ? vertices.Count : vertices.Count - 1;
            for (int i = 0; i < segments; i++)
            {
                IPoint a = vertices[i];
                IPoint b = vertices[(i + 1) % vertices.Count];
                if (SegmentCrosses(a.X, a.Y, b.X, b.Y, rect))
                    return true;
            }
            return false;
        }

        /// <summary>Clips the segment to the rectangle (Liang-Barsky); true if anything is left.</summary>
        private static bool SegmentCrosses(double x1, double y1, double x2, double y2, IEnvelope rect)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1 - rect.XMin, rect.XMax - x1, y1 - rect.YMin, rect.YMax - y1 };
            double t0 = 0.0;
            double t1 = 1.0;
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0.0)
                {
                    if (q[i] < 0.0)
                        return false;
                    continue;
                }
                double t = q[i] / p[i];
                if (p[i] < 0.0)
                    t0 = Math.Max(t0, t);
                else
                    t1 = Math.Min(t1, t);
                if (t0 > t1)
                    return false;
            }
            return true;
        }
    }

    /// <summary>Vertex storage and behaviour shared by PolylineClass and RingClass.</summary>
    internal sealed class PointList
    {
        private readonly List<IPoint> m_points = new List<IPoint>();

        /// <summary>The stored vertices.</summary>
        internal List<IPoint> Points { get { return m_points; } }

        /// <summary>A copy of the vertex at index i.</summary>
        internal IPoint Get(int i)
        {
            return PointClass.Copy(m_points[i]);
        }

        /// <summary>Inserts a copy of the point where before/after say.</summary>
        internal void Add(IPoint inPoint, object before, object after)
        {
            if (inPoint == null)
                throw new ArgumentNullException("inPoint");
            m_points.Insert(GeometryUtil.InsertIndex(before, after, m_points.Count), PointClass.Copy(inPoint));
        }

        /// <summary>Removes count vertices starting at index.</summary>
        internal void Remove(int index, int count)
        {
            m_points.RemoveRange(index, count);
        }
    }

    #endregion

    #region Point

    /// <summary>A point. Empty until both X and Y are set.</summary>
    public class PointClass : IPoint, IZAware, IMAware, IRelationalOperator2
    {
        private double m_x = double.NaN;
        private double m_y = double.NaN;
        private double m_z = double.NaN;
        private double m_m = double.NaN;
        private ISpatialReference m_spatialReference;
        private bool m_zAware;
        private bool m_mAware;

        /// <summary>X coordinate; NaN while unset.</summary>
        public double X { get { return m_x; } set { m_x = value; } }
        /// <summary>Y coordinate; NaN while unset.</summary>
        public double Y { get { return m_y; } set { m_y = value; } }
        /// <summary>Z value; NaN while unset.</summary>
        public double Z { get { return m_z; } set { m_z = value; } }
        /// <summary>M value; NaN while unset.</summary>
        public double M { get { return m_m; } set { m_m = value; } }
        /// <summary>Plain flag.</summary>
        public bool ZAware { get { return m_zAware; } set { m_zAware = value; } }
        /// <summary>Plain flag.</summary>
        public bool MAware { get { return m_mAware; } set { m_mAware = value; } }
        /// <summary>Coordinate system of the point.</summary>
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }

        /// <summary>Always esriGeometryPoint.</summary>
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        /// <summary>True while X or Y is unset (NaN).</summary>
        public bool IsEmpty { get { return double.IsNaN(m_x) || double.IsNaN(m_y); } }

        /// <summary>A degenerate envelope at the point; empty if the point is.</summary>
        public IEnvelope Envelope
        {
            get { return GeometryUtil.EnvelopeOf(IsEmpty ? new IPoint[0] : new IPoint[] { this }, m_spatialReference); }
        }

        /// <summary>Sets X, Y, Z and M to NaN.</summary>
        public void SetEmpty()
        {
            m_x = m_y = m_z = m_m = double.NaN;
        }

        /// <summary>Only sets SpatialReference.</summary>
        public void Project(ISpatialReference newReferenceSystem)
        {
            m_spatialReference = newReferenceSystem;
        }

        /// <summary>True when the point lies inside the other's envelope grown by distance.</summary>
        public bool IsNear(IGeometry other, double distance)
        {
            IEnvelope rect = GeometryUtil.GrownEnvelope(other, distance);
            return !IsEmpty && GeometryUtil.IsNear(new IPoint[] { this }, false, rect);
        }

        /// <summary>A new point with the same values, flags and spatial reference.</summary>
        internal static IPoint Copy(IPoint source)
        {
            PointClass copy = new PointClass();
            copy.m_x = source.X;
            copy.m_y = source.Y;
            copy.m_z = source.Z;
            copy.m_m = source.M;
            copy.m_spatialReference = source.SpatialReference;
            IZAware zAware = source as IZAware;
            copy.m_zAware = zAware != null && zAware.ZAware;
            IMAware mAware = source as IMAware;
            copy.m_mAware = mAware != null && mAware.MAware;
            return copy;
        }
    }

    #endregion

    #region Polyline and Ring

    /// <summary>A polyline through its vertices.</summary>
    public class PolylineClass : IPolyline, IPointCollection, IZAware, IMAware, IRelationalOperator2
    {
        private readonly PointList m_points = new PointList();
        private ISpatialReference m_spatialReference;
        private bool m_zAware;
        private bool m_mAware;

        /// <summary>Always esriGeometryPolyline.</summary>
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        /// <summary>True when there are no vertices.</summary>
        public bool IsEmpty { get { return m_points.Points.Count == 0; } }
        /// <summary>A new envelope of the vertices.</summary>
        public IEnvelope Envelope { get { return GeometryUtil.EnvelopeOf(m_points.Points, m_spatialReference); } }
        /// <summary>Coordinate system of the polyline.</summary>
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }
        /// <summary>Plain flag.</summary>
        public bool ZAware { get { return m_zAware; } set { m_zAware = value; } }
        /// <summary>Plain flag.</summary>
        public bool MAware { get { return m_mAware; } set { m_mAware = value; } }
        /// <summary>Number of vertices.</summary>
        public int PointCount { get { return m_points.Points.Count; } }

        /// <summary>A copy of the vertex at index i.</summary>
        public IPoint get_Point(int i) { return m_points.Get(i); }
        /// <summary>Adds a copy of the point (see IPointCollection.AddPoint).</summary>
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { m_points.Add(inPoint, before, after); }
        /// <summary>Removes count vertices starting at index.</summary>
        public void RemovePoints(int index, int count) { m_points.Remove(index, count); }
        /// <summary>Removes all vertices.</summary>
        public void SetEmpty() { m_points.Points.Clear(); }
        /// <summary>Only sets SpatialReference.</summary>
        public void Project(ISpatialReference newReferenceSystem) { m_spatialReference = newReferenceSystem; }

        /// <summary>True when a vertex or segment lies inside the other's envelope grown by distance.</summary>
        public bool IsNear(IGeometry other, double distance)
        {
            return GeometryUtil.IsNear(m_points.Points, false, GeometryUtil.GrownEnvelope(other, distance));
        }
    }

    /// <summary>A ring of vertices; its edges include the closing one from the last back to the first.</summary>
    public class RingClass : IRing, IPointCollection, IZAware, IMAware, IRelationalOperator2
    {
        private readonly PointList m_points = new PointList();
        private ISpatialReference m_spatialReference;
        private bool m_zAware;
        private bool m_mAware;

        /// <summary>Always esriGeometryRing.</summary>
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryRing; } }
        /// <summary>True when there are no vertices.</summary>
        public bool IsEmpty { get { return m_points.Points.Count == 0; } }
        /// <summary>A new envelope of the vertices.</summary>
        public IEnvelope Envelope { get { return GeometryUtil.EnvelopeOf(m_points.Points, m_spatialReference); } }
        /// <summary>Coordinate system of the ring.</summary>
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }
        /// <summary>Plain flag.</summary>
        public bool ZAware { get { return m_zAware; } set { m_zAware = value; } }
        /// <summary>Plain flag.</summary>
        public bool MAware { get { return m_mAware; } set { m_mAware = value; } }
        /// <summary>Number of vertices.</summary>
        public int PointCount { get { return m_points.Points.Count; } }

        /// <summary>A copy of the vertex at index i.</summary>
        public IPoint get_Point(int i) { return m_points.Get(i); }
        /// <summary>Adds a copy of the point (see IPointCollection.AddPoint).</summary>
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { m_points.Add(inPoint, before, after); }
        /// <summary>Removes count vertices starting at index.</summary>
        public void RemovePoints(int index, int count) { m_points.Remove(index, count); }
        /// <summary>Removes all vertices.</summary>
        public void SetEmpty() { m_points.Points.Clear(); }
        /// <summary>Only sets SpatialReference.</summary>
        public void Project(ISpatialReference newReferenceSystem) { m_spatialReference = newReferenceSystem; }

        /// <summary>True when the ring has vertices and the last equals the first in X and Y.</summary>
        public bool IsClosed
        {
            get
            {
                List<IPoint> points = m_points.Points;
                if (points.Count == 0)
                    return false;
                IPoint first = points[0];
                IPoint last = points[points.Count - 1];
                return first.X == last.X && first.Y == last.Y;
            }
        }

        /// <summary>Appends a copy of the first vertex unless the ring is empty or already closed.</summary>
        public void Close()
        {
            if (m_points.Points.Count > 0 && !IsClosed)
                m_points.Points.Add(PointClass.Copy(m_points.Points[0]));
        }

        /// <summary>True when a vertex or edge lies inside the other's envelope grown by distance.</summary>
        public bool IsNear(IGeometry other, double distance)
        {
            return GeometryUtil.IsNear(m_points.Points, true, GeometryUtil.GrownEnvelope(other, distance));
        }

        /// <summary>The stored vertices, for the polygon that owns the ring.</summary>
        internal List<IPoint> Points { get { return m_points.Points; } }
    }

    #endregion

    #region Polygon

    /// <summary>A polygon made of rings. Empty when no ring has a vertex.</summary>
    public class PolygonClass : IPolygon, IGeometryCollection, IZAware, IMAware, IRelationalOperator2
    {
        private readonly List<RingClass> m_rings = new List<RingClass>();
        private ISpatialReference m_spatialReference;
        private bool m_zAware;
        private bool m_mAware;

        /// <summary>Always esriGeometryPolygon.</summary>
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        /// <summary>Coordinate system of the polygon.</summary>
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }
        /// <summary>Plain flag.</summary>
        public bool ZAware { get { return m_zAware; } set { m_zAware = value; } }
        /// <summary>Plain flag.</summary>
        public bool MAware { get { return m_mAware; } set { m_mAware = value; } }
        /// <summary>Number of rings.</summary>
        public int GeometryCount { get { return m_rings.Count; } }
        /// <summary>The ring at index i (not a copy).</summary>
        public IGeometry get_Geometry(int i) { return m_rings[i]; }
        /// <summary>Removes all rings.</summary>
        public void SetEmpty() { m_rings.Clear(); }
        /// <summary>Only sets SpatialReference.</summary>
        public void Project(ISpatialReference newReferenceSystem) { m_spatialReference = newReferenceSystem; }

        /// <summary>True when no ring has a vertex.</summary>
        public bool IsEmpty { get { return m_rings.TrueForAll(r => r.PointCount == 0); } }

        /// <summary>A new envelope of all ring vertices.</summary>
        public IEnvelope Envelope
        {
            get
            {
                List<IPoint> all = new List<IPoint>();
                foreach (RingClass ring in m_rings)
                    all.AddRange(ring.Points);
                return GeometryUtil.EnvelopeOf(all, m_spatialReference);
            }
        }

        /// <summary>
        /// Adds a ring (kept by reference): appended when before and after are both missing, else
        /// inserted before or after the given index. Only RingClass parts are accepted.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            RingClass ring = inGeometry as RingClass;
            if (ring == null)
                throw new ArgumentException("A polygon part must be a RingClass.", "inGeometry");
            m_rings.Insert(GeometryUtil.InsertIndex(before, after, m_rings.Count), ring);
        }

        /// <summary>Closes every ring.</summary>
        public void Close()
        {
            foreach (RingClass ring in m_rings)
                ring.Close();
        }

        /// <summary>
        /// True when a vertex or ring edge (including the closing edge) lies inside the other's
        /// envelope grown by distance, or when that envelope lies inside the polygon's area: its
        /// corner crosses the rings' edges an odd number of times going right (even-odd rule).
        /// </summary>
        public bool IsNear(IGeometry other, double distance)
        {
            IEnvelope rect = GeometryUtil.GrownEnvelope(other, distance);
            if (rect == null)
                return false;
            if (m_rings.Exists(r => GeometryUtil.IsNear(r.Points, true, rect)))
                return true;
            bool inside = false;
            foreach (RingClass ring in m_rings)
            {
                List<IPoint> points = ring.Points;
                for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
                {
                    IPoint a = points[i];
                    IPoint b = points[j];
                    if ((a.Y > rect.YMin) != (b.Y > rect.YMin) && rect.XMin < a.X + (b.X - a.X) * (rect.YMin - a.Y) / (b.Y - a.Y))
                        inside = !inside;
                }
            }
            return inside;
        }
    }

    #endregion

    #region Envelope

    /// <summary>An axis-aligned rectangle. Empty until all four bounds are set.</summary>
    public class EnvelopeClass : IEnvelope, IZAware, IMAware, IRelationalOperator2
    {
        private double m_xMin = double.NaN;
        private double m_yMin = double.NaN;
        private double m_xMax = double.NaN;
        private double m_yMax = double.NaN;
        private ISpatialReference m_spatialReference;
        private bool m_zAware;
        private bool m_mAware;

        /// <summary>Left bound; NaN while unset.</summary>
        public double XMin { get { return m_xMin; } set { m_xMin = value; } }
        /// <summary>Bottom bound; NaN while unset.</summary>
        public double YMin { get { return m_yMin; } set { m_yMin = value; } }
        /// <summary>Right bound; NaN while unset.</summary>
        public double XMax { get { return m_xMax; } set { m_xMax = value; } }
        /// <summary>Top bound; NaN while unset.</summary>
        public double YMax { get { return m_yMax; } set { m_yMax = value; } }
        /// <summary>Coordinate system of the envelope.</summary>
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }
        /// <summary>Plain flag.</summary>
        public bool ZAware { get { return m_zAware; } set { m_zAware = value; } }
        /// <summary>Plain flag.</summary>
        public bool MAware { get { return m_mAware; } set { m_mAware = value; } }
        /// <summary>Always esriGeometryEnvelope.</summary>
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        /// <summary>Only sets SpatialReference.</summary>
        public void Project(ISpatialReference newReferenceSystem) { m_spatialReference = newReferenceSystem; }

        /// <summary>A copy of this envelope.</summary>
        public IEnvelope Envelope { get { return (IEnvelope)MemberwiseClone(); } }

        /// <summary>True while any bound is unset (NaN).</summary>
        public bool IsEmpty
        {
            get { return double.IsNaN(m_xMin) || double.IsNaN(m_yMin) || double.IsNaN(m_xMax) || double.IsNaN(m_yMax); }
        }

        /// <summary>Sets all bounds to NaN.</summary>
        public void SetEmpty()
        {
            m_xMin = m_yMin = m_xMax = m_yMax = double.NaN;
        }

        /// <summary>
        /// Grows this envelope to cover the other. An empty envelope takes the other's bounds (and
        /// its spatial reference if it has none); an empty or null other changes nothing.
        /// </summary>
        public void Union(IEnvelope inEnvelope)
        {
            if (inEnvelope == null || inEnvelope.IsEmpty)
                return;
            if (IsEmpty && m_spatialReference == null)
                m_spatialReference = inEnvelope.SpatialReference;
            Extend(inEnvelope.XMin, inEnvelope.YMin);
            Extend(inEnvelope.XMax, inEnvelope.YMax);
        }

        /// <summary>Grows the envelope to cover (x, y); an empty envelope becomes that point.</summary>
        internal void Extend(double x, double y)
        {
            bool empty = IsEmpty;
            m_xMin = empty ? x : Math.Min(m_xMin, x);
            m_yMin = empty ? y : Math.Min(m_yMin, y);
            m_xMax = empty ? x : Math.Max(m_xMax, x);
            m_yMax = empty ? y : Math.Max(m_yMax, y);
        }

        /// <summary>True when this rectangle overlaps the other's envelope grown by distance.</summary>
        public bool IsNear(IGeometry other, double distance)
        {
            IEnvelope rect = GeometryUtil.GrownEnvelope(other, distance);
            return rect != null && !IsEmpty &&
                m_xMin <= rect.XMax && m_xMax >= rect.XMin && m_yMin <= rect.YMax && m_yMax >= rect.YMin;
        }
    }

    #endregion
}
