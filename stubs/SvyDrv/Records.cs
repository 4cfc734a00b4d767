// Stand-in for the SvyDrv survey-file back-end COM library.
// The record classes behind the interfaces, and the iterators over them. The reader fills the
// settable properties; hosts see only the read-only interfaces.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SvyDrv
{
    #region Base types

    /// <summary>
    /// The values a blank or absent field reads as.
    /// </summary>
    internal static class Sentinel
    {
        /// <summary>Null text.</summary>
        public const string Text = "";
        /// <summary>Null number.</summary>
        public const double Number = 0.0001;
        /// <summary>Null whole number.</summary>
        public const int Whole = 9999999;
        /// <summary>Null date.</summary>
        public static readonly DateTime Date = new DateTime(2000, 12, 31);

        /// <summary>
        /// The sentinel for a property type, or null for types that have none.
        /// </summary>
        public static object For(Type type)
        {
            if (type == typeof(string)) return Text;
            if (type == typeof(double)) return Number;
            if (type == typeof(int)) return Whole;
            if (type == typeof(DateTime)) return Date;
            return null;
        }
    }

    /// <summary>
    /// Base of every record: a new record has each settable text, number and date property set to
    /// its null sentinel. Record references (benchmark, gage) start as null.
    /// </summary>
    internal abstract class Record
    {
        protected Record()
        {
            foreach (PropertyInfo pProperty in GetType().GetProperties())
            {
                object oNull = Sentinel.For(pProperty.PropertyType);
                if (pProperty.CanWrite && oNull != null)
                {
                    pProperty.SetValue(this, oNull);
                }
            }
        }
    }

    /// <summary>
    /// Walks a list: Size, Initialize back to the start, GetNext giving null after the last item.
    /// The typed iterators below add only their interface.
    /// </summary>
    internal abstract class Iterator<T> where T : class
    {
        #region Fields
        private readonly List<T> m_items;
        private int m_index = 0;
        #endregion

        #region Methods
        protected Iterator(List<T> items)
        {
            m_items = items;
        }

        /// <summary>Number of items.</summary>
        public int Size
        {
            get { return m_items.Count; }
        }

        /// <summary>Goes back to the first item.</summary>
        public void Initialize()
        {
            m_index = 0;
        }

        /// <summary>The next item, or null after the last.</summary>
        public T GetNext()
        {
            return m_index < m_items.Count ? m_items[m_index++] : null;
        }
        #endregion
    }

    #endregion

    #region Files

    /// <summary>A survey file as read.</summary>
    internal sealed class Survey : Record, ISurvey
    {
        #region Header
        public string Title { get; set; }
        public string JobNumber { get; set; }
        public DateTime SurveyDate { get; set; }
        public string Contractor { get; set; }
        public string Location { get; set; }
        public string OriginalFileName { get; set; }
        public string Projection { get; set; }
        public string HorizontalDatum { get; set; }
        public string HorizontalEpoch { get; set; }
        public string Units { get; set; }
        public string VerticalDatum { get; set; }
        public string Epoch { get; set; }
        public double HorizontalAccuracy { get; set; }
        public string Comments
        {
            get { return string.Join(Environment.NewLine, CommentLines); }
        }
        #endregion

        #region Collections
        public List<string> CommentLines { get; } = new List<string>();
        public List<IVerticalControl> VerticalControlList { get; } = new List<IVerticalControl>();
        public List<IGage> GageList { get; } = new List<IGage>();
        public List<IEquipment> EquipmentList { get; } = new List<IEquipment>();
        public List<ICrewMember> CrewMemberList { get; } = new List<ICrewMember>();
        public List<IWeather> WeatherList { get; } = new List<IWeather>();
        public List<ICrossSection> CrossSectionList { get; } = new List<ICrossSection>();
        public List<IProfileCenterline> ProfileCenterlineList { get; } = new List<IProfileCenterline>();
        public List<ISurveyArea> AreaList { get; } = new List<ISurveyArea>();
        public List<IMiscShotPoint> MiscShotPointList { get; } = new List<IMiscShotPoint>();
        public List<ISurveyError> ErrorList { get; } = new List<ISurveyError>();

        public IVerticalControlIterator VerticalControls => new VerticalControlIterator(VerticalControlList);
        public IGageIterator Gages => new GageIterator(GageList);
        public IEquipmentIterator Equipment => new EquipmentIterator(EquipmentList);
        public ICrewMemberIterator CrewMembers => new CrewMemberIterator(CrewMemberList);
        public IWeatherIterator Weather => new WeatherIterator(WeatherList);
        public ICrossSectionIterator CrossSections => new CrossSectionIterator(CrossSectionList);
        public IProfileCenterlineIterator ProfileCenterlines => new ProfileCenterlineIterator(ProfileCenterlineList);
        public ISurveyAreaIterator Areas => new SurveyAreaIterator(AreaList);
        public IMiscShotPointIterator MiscShotPoints => new MiscShotPointIterator(MiscShotPointList);
        public ISurveyErrorQueue Errors => new SurveyErrorQueue(ErrorList);
        #endregion
    }

    /// <summary>A traverse file as read.</summary>
    internal sealed class Traverse : Record, ITraverse
    {
        #region Header
        public string Title { get; set; }
        public string JobNumber { get; set; }
        public DateTime TraverseDate { get; set; }
        public string OriginalFileName { get; set; }
        public string Projection { get; set; }
        public string HorizontalDatum { get; set; }
        public string HorizontalEpoch { get; set; }
        public string Units { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public double HorizontalAccuracy { get; set; }
        public string HorizontalAccuracyClass { get; set; }
        public string Comments
        {
            get { return string.Join(Environment.NewLine, CommentLines); }
        }
        #endregion

        #region Collections
        public List<string> CommentLines { get; } = new List<string>();
        public List<ITraversePoint> TraversePointList { get; } = new List<ITraversePoint>();
        public List<ISurveyError> ErrorList { get; } = new List<ISurveyError>();

        public ITraversePointIterator TraversePoints => new TraversePointIterator(TraversePointList);
        public ISurveyErrorQueue Errors => new SurveyErrorQueue(ErrorList);
        #endregion
    }

    #endregion

    #region Records

    /// <summary>A STATION record.</summary>
    internal sealed class TraversePoint : Record, ITraversePoint
    {
        public string StationName { get; set; }
        public string AltName { get; set; }
        public double Station { get; set; }
        public double Northing { get; set; }
        public double Easting { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double BackGeodeticAzimuth { get; set; }
        public double ForwardGeodeticAzimuth { get; set; }
        public double MeasuredDistance { get; set; }
        public double AdjustedDistance { get; set; }
        public double MeasuredAngle { get; set; }
        public double AdjustedAngle { get; set; }
        public double ScaleFactor { get; set; }
        public double Convergence { get; set; }
        public double PlaneDistance { get; set; }
        public double PlaneAzimuth { get; set; }
    }

    /// <summary>A POINT record, or the point of a SHOT.</summary>
    internal sealed class SurveyPoint : Record, ISurveyPoint
    {
        public int Id { get; set; }
        public string PointTag { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Station { get; set; }
        public string Code { get; set; }
        public string CodeDescription { get; set; }
        public double VerticalAdjustment { get; set; }
        public double LateralOffset { get; set; }
        public double BaselineOffset { get; set; }
    }

    /// <summary>A BENCHMARK record.</summary>
    internal sealed class VerticalControl : Record, IVerticalControl
    {
        public string Name { get; set; }
        public double Northing { get; set; }
        public double Easting { get; set; }
        public double DocumentedElevation { get; set; }
        public double MeasuredElevation { get; set; }
        public string VerticalDatum { get; set; }
        public string Epoch { get; set; }
        public string Condition { get; set; }
        public bool Permanent { get; set; }
        public string PID { get; set; }
        public double Adjustment { get; set; }
        public string Description { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public DateTime SurveyDate { get; set; }
        public double LocalMeanSeaLevelRelationship { get; set; }
        public double MeanLowerLowWaterRelationship { get; set; }
        public string NationalTidalDatumEpoch { get; set; }

        public bool IsPermanent()
        {
            return Permanent;
        }
    }

    /// <summary>A GAGE record.</summary>
    internal sealed class Gage : Record, IGage
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public double Northing { get; set; }
        public double Easting { get; set; }
        public DateTime MeasurementDate { get; set; }
        public double WaterSurfaceElevation { get; set; }
        public double LocalMeanSeaLevelReference { get; set; }
        public double MeanLowerLowWaterReference { get; set; }
        public string Description { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public IVerticalControl Benchmark { get; set; }
    }

    /// <summary>An XSECTION record and its points.</summary>
    internal sealed class CrossSection : Record, ICrossSection
    {
        public double Station { get; set; }
        public string AltName { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double StopX { get; set; }
        public double StopY { get; set; }
        public double BaselineIntersectX { get; set; }
        public double BaselineIntersectY { get; set; }
        public double GridAzimuth { get; set; }
        public double GeodeticAzimuth { get; set; }
        public IVerticalControl Benchmark { get; set; }
        public DateTime SurveyDate { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public IGage Gage { get; set; }
        public double WaterSurfaceElevation { get; set; }
        public DateTime WaterSurfaceTime { get; set; }
        public string RangeName { get; set; }
        public string Description { get; set; }
        public List<ISurveyPoint> PointList { get; } = new List<ISurveyPoint>();
        public ISurveyPointIterator Points => new SurveyPointIterator(PointList);
    }

    /// <summary>A PROFILE record and its points.</summary>
    internal sealed class ProfileCenterline : Record, IProfileCenterline
    {
        public double Station { get; set; }
        public string AltName { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public IVerticalControl Benchmark { get; set; }
        public DateTime SurveyDate { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public IGage Gage { get; set; }
        public double WaterSurfaceElevation { get; set; }
        public DateTime WaterSurfaceTime { get; set; }
        public string Description { get; set; }
        public List<ISurveyPoint> PointList { get; } = new List<ISurveyPoint>();
        public ISurveyPointIterator Points => new SurveyPointIterator(PointList);
    }

    /// <summary>An AREA record; its points and RINGs hang below its outer ring.</summary>
    internal sealed class SurveyArea : Record, ISurveyArea
    {
        public string AltName { get; set; }
        public IVerticalControl Benchmark { get; set; }
        public DateTime SurveyDate { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public IGage Gage { get; set; }
        public double WaterSurfaceElevation { get; set; }
        public DateTime WaterSurfaceTime { get; set; }
        public string Description { get; set; }
        public AreaRing OuterRing { get; } = new AreaRing();
        public IAreaRing AreaRing => OuterRing;
    }

    /// <summary>The outer ring of an area (level 0) or a RING record.</summary>
    internal sealed class AreaRing : Record, IAreaRing
    {
        public int Level { get; set; }
        public List<ISurveyPoint> PointList { get; } = new List<ISurveyPoint>();
        public List<IAreaRing> RingList { get; } = new List<IAreaRing>();
        public ISurveyPointIterator SurveyPoints => new SurveyPointIterator(PointList);
        public IAreaRingIterator InternalRings => new AreaRingIterator(RingList);
    }

    /// <summary>A SHOT record.</summary>
    internal sealed class MiscShotPoint : Record, IMiscShotPoint
    {
        public SurveyPoint ShotPoint { get; } = new SurveyPoint();
        public ISurveyPoint Point => ShotPoint;
        public IVerticalControl Benchmark { get; set; }
        public DateTime SurveyDate { get; set; }
        public string FieldBook { get; set; }
        public string PageNumber { get; set; }
        public IGage Gage { get; set; }
        public double WaterSurfaceElevation { get; set; }
        public DateTime WaterSurfaceTime { get; set; }
        public string Description { get; set; }
    }

    /// <summary>An EQUIPMENT record.</summary>
    internal sealed class Equipment : Record, IEquipment
    {
        public string Instrument { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>A CREW record.</summary>
    internal sealed class CrewMember : Record, ICrewMember
    {
        public string Name { get; set; }
    }

    /// <summary>A WEATHER record.</summary>
    internal sealed class Weather : Record, IWeather
    {
        public DateTime TimeStamp { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
        public double Pressure { get; set; }
        public string CloudConditions { get; set; }
        public double WindSpeed { get; set; }
        public string WindDirection { get; set; }
    }

    /// <summary>An error met while reading.</summary>
    internal sealed class SurveyError : ISurveyError
    {
        public SurveyError(int lineNumber, string description)
        {
            LineNumber = lineNumber;
            Description = description;
        }

        public int LineNumber { get; }
        public string Description { get; }
    }

    #endregion

    #region Iterators

    /// <summary>Walks errors.</summary>
    internal sealed class SurveyErrorQueue : Iterator<ISurveyError>, ISurveyErrorQueue
    {
        public SurveyErrorQueue(List<ISurveyError> items) : base(items)
        {
        }
    }

    /// <summary>Walks traverse stations.</summary>
    internal sealed class TraversePointIterator : Iterator<ITraversePoint>, ITraversePointIterator
    {
        public TraversePointIterator(List<ITraversePoint> items) : base(items)
        {
        }
    }

    /// <summary>Walks survey points.</summary>
    internal sealed class SurveyPointIterator : Iterator<ISurveyPoint>, ISurveyPointIterator
    {
        public SurveyPointIterator(List<ISurveyPoint> items) : base(items)
        {
        }
    }

    /// <summary>Walks benchmarks.</summary>
    internal sealed class VerticalControlIterator : Iterator<IVerticalControl>, IVerticalControlIterator
    {
        public VerticalControlIterator(List<IVerticalControl> items) : base(items)
        {
        }
    }

    /// <summary>Walks gages.</summary>
    internal sealed class GageIterator : Iterator<IGage>, IGageIterator
    {
        public GageIterator(List<IGage> items) : base(items)
        {
        }
    }

    /// <summary>Walks cross sections.</summary>
    internal sealed class CrossSectionIterator : Iterator<ICrossSection>, ICrossSectionIterator
    {
        public CrossSectionIterator(List<ICrossSection> items) : base(items)
        {
        }
    }

    /// <summary>Walks profile centerlines.</summary>
    internal sealed class ProfileCenterlineIterator : Iterator<IProfileCenterline>, IProfileCenterlineIterator
    {
        public ProfileCenterlineIterator(List<IProfileCenterline> items) : base(items)
        {
        }
    }

    /// <summary>Walks areas.</summary>
    internal sealed class SurveyAreaIterator : Iterator<ISurveyArea>, ISurveyAreaIterator
    {
        public SurveyAreaIterator(List<ISurveyArea> items) : base(items)
        {
        }
    }

    /// <summary>Walks area rings.</summary>
    internal sealed class AreaRingIterator : Iterator<IAreaRing>, IAreaRingIterator
    {
        public AreaRingIterator(List<IAreaRing> items) : base(items)
        {
        }
    }

    /// <summary>Walks miscellaneous shots.</summary>
    internal sealed class MiscShotPointIterator : Iterator<IMiscShotPoint>, IMiscShotPointIterator
    {
        public MiscShotPointIterator(List<IMiscShotPoint> items) : base(items)
        {
        }
    }

    /// <summary>Walks equipment.</summary>
    internal sealed class EquipmentIterator : Iterator<IEquipment>, IEquipmentIterator
    {
        public EquipmentIterator(List<IEquipment> items) : base(items)
        {
        }
    }

    /// <summary>Walks crew members.</summary>
    internal sealed class CrewMemberIterator : Iterator<ICrewMember>, ICrewMemberIterator
    {
        public CrewMemberIterator(List<ICrewMember> items) : base(items)
        {
        }
    }

    /// <summary>Walks weather readings.</summary>
    internal sealed class WeatherIterator : Iterator<IWeather>, IWeatherIterator
    {
        public WeatherIterator(List<IWeather> items) : base(items)
        {
        }
    }

    #endregion
}
