// Stand-in for the SvyDrv survey-file back-end COM library.
// The interfaces copy the shape of the VB6 type library: members stand on the underscore
// interface and the plain I-name is an empty interface deriving from it.
using System;

namespace SvyDrv
{
    #region Files

    /// <summary>
    /// A survey file: its header, the records it holds and the errors met while reading it.
    /// Blank or absent values read as the null sentinels "", 0.0001, 9999999 and 2000-12-31.
    /// </summary>
    public interface _ISurvey
    {
        /// <summary>Survey title.</summary>
        string Title { get; }
        /// <summary>Job number.</summary>
        string JobNumber { get; }
        /// <summary>Date of the survey.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Contractor who made the survey.</summary>
        string Contractor { get; }
        /// <summary>Place surveyed.</summary>
        string Location { get; }
        /// <summary>Original file name; defaults to the name of the file read.</summary>
        string OriginalFileName { get; }
        /// <summary>Projection code, a PROJECTION domain key.</summary>
        string Projection { get; }
        /// <summary>Horizontal datum code, a HORIZONTAL_DATUM domain key.</summary>
        string HorizontalDatum { get; }
        /// <summary>Horizontal epoch code, a HORIZONTAL_EPOCH domain key.</summary>
        string HorizontalEpoch { get; }
        /// <summary>Units code, a UNITS domain key.</summary>
        string Units { get; }
        /// <summary>Vertical datum code, a VERTICAL_DATUM domain key.</summary>
        string VerticalDatum { get; }
        /// <summary>Vertical epoch.</summary>
        string Epoch { get; }
        /// <summary>Horizontal accuracy, used as the XY tolerance.</summary>
        double HorizontalAccuracy { get; }
        /// <summary>COMMENT lines, joined with Environment.NewLine.</summary>
        string Comments { get; }
        /// <summary>A new iterator over the benchmarks.</summary>
        IVerticalControlIterator VerticalControls { get; }
        /// <summary>A new iterator over the gages.</summary>
        IGageIterator Gages { get; }
        /// <summary>A new iterator over the equipment used.</summary>
        IEquipmentIterator Equipment { get; }
        /// <summary>A new iterator over the crew members.</summary>
        ICrewMemberIterator CrewMembers { get; }
        /// <summary>A new iterator over the weather readings.</summary>
        IWeatherIterator Weather { get; }
        /// <summary>A new iterator over the cross sections.</summary>
        ICrossSectionIterator CrossSections { get; }
        /// <summary>A new iterator over the profile centerlines.</summary>
        IProfileCenterlineIterator ProfileCenterlines { get; }
        /// <summary>A new iterator over the areas.</summary>
        ISurveyAreaIterator Areas { get; }
        /// <summary>A new iterator over the miscellaneous shot points.</summary>
        IMiscShotPointIterator MiscShotPoints { get; }
        /// <summary>A new queue over the errors met while reading, in file order.</summary>
        ISurveyErrorQueue Errors { get; }
    }

    /// <summary>A survey file.</summary>
    public interface ISurvey : _ISurvey
    {
    }

    /// <summary>
    /// A traverse file: its header, its stations and the errors met while reading it.
    /// </summary>
    public interface _ITraverse
    {
        /// <summary>Traverse title.</summary>
        string Title { get; }
        /// <summary>Job number.</summary>
        string JobNumber { get; }
        /// <summary>Date of the traverse.</summary>
        DateTime TraverseDate { get; }
        /// <summary>Original file name; defaults to the name of the file read.</summary>
        string OriginalFileName { get; }
        /// <summary>Projection code, a PROJECTION domain key.</summary>
        string Projection { get; }
        /// <summary>Horizontal datum code, a HORIZONTAL_DATUM domain key.</summary>
        string HorizontalDatum { get; }
        /// <summary>Horizontal epoch code, a HORIZONTAL_EPOCH domain key.</summary>
        string HorizontalEpoch { get; }
        /// <summary>Units code, a UNITS domain key.</summary>
        string Units { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Horizontal accuracy, used as the XY tolerance.</summary>
        double HorizontalAccuracy { get; }
        /// <summary>Horizontal accuracy class.</summary>
        string HorizontalAccuracyClass { get; }
        /// <summary>COMMENT lines, joined with Environment.NewLine.</summary>
        string Comments { get; }
        /// <summary>A new iterator over the traverse stations.</summary>
        ITraversePointIterator TraversePoints { get; }
        /// <summary>A new queue over the errors met while reading, in file order.</summary>
        ISurveyErrorQueue Errors { get; }
    }

    /// <summary>A traverse file.</summary>
    public interface ITraverse : _ITraverse
    {
    }

    #endregion

    #region Records

    /// <summary>One station of a traverse.</summary>
    public interface _ITraversePoint
    {
        /// <summary>Station name.</summary>
        string StationName { get; }
        /// <summary>Alternate name.</summary>
        string AltName { get; }
        /// <summary>Station along the traverse.</summary>
        double Station { get; }
        /// <summary>Northing.</summary>
        double Northing { get; }
        /// <summary>Easting.</summary>
        double Easting { get; }
        /// <summary>Latitude.</summary>
        double Latitude { get; }
        /// <summary>Longitude.</summary>
        double Longitude { get; }
        /// <summary>Back geodetic azimuth.</summary>
        double BackGeodeticAzimuth { get; }
        /// <summary>Forward geodetic azimuth.</summary>
        double ForwardGeodeticAzimuth { get; }
        /// <summary>Measured distance.</summary>
        double MeasuredDistance { get; }
        /// <summary>Adjusted distance.</summary>
        double AdjustedDistance { get; }
        /// <summary>Measured angle.</summary>
        double MeasuredAngle { get; }
        /// <summary>Adjusted angle.</summary>
        double AdjustedAngle { get; }
        /// <summary>Scale factor.</summary>
        double ScaleFactor { get; }
        /// <summary>Convergence.</summary>
        double Convergence { get; }
        /// <summary>Plane distance.</summary>
        double PlaneDistance { get; }
        /// <summary>Plane azimuth.</summary>
        double PlaneAzimuth { get; }
    }

    /// <summary>One station of a traverse.</summary>
    public interface ITraversePoint : _ITraversePoint
    {
    }

    /// <summary>A surveyed point of a cross section, profile, ring or shot.</summary>
    public interface _ISurveyPoint
    {
        /// <summary>Point number.</summary>
        int Id { get; }
        /// <summary>Point tag.</summary>
        string PointTag { get; }
        /// <summary>X (easting).</summary>
        double X { get; }
        /// <summary>Y (northing).</summary>
        double Y { get; }
        /// <summary>Z (elevation).</summary>
        double Z { get; }
        /// <summary>Station (offset along the line).</summary>
        double Station { get; }
        /// <summary>Point code.</summary>
        string Code { get; }
        /// <summary>Description of the point code.</summary>
        string CodeDescription { get; }
        /// <summary>Vertical adjustment.</summary>
        double VerticalAdjustment { get; }
        /// <summary>Lateral offset.</summary>
        double LateralOffset { get; }
        /// <summary>Baseline offset.</summary>
        double BaselineOffset { get; }
    }

    /// <summary>A surveyed point.</summary>
    public interface ISurveyPoint : _ISurveyPoint
    {
    }

    /// <summary>A benchmark (vertical control).</summary>
    public interface _IVerticalControl
    {
        /// <summary>Benchmark name.</summary>
        string Name { get; }
        /// <summary>Northing.</summary>
        double Northing { get; }
        /// <summary>Easting.</summary>
        double Easting { get; }
        /// <summary>Documented elevation.</summary>
        double DocumentedElevation { get; }
        /// <summary>Measured elevation.</summary>
        double MeasuredElevation { get; }
        /// <summary>Vertical datum.</summary>
        string VerticalDatum { get; }
        /// <summary>Vertical epoch.</summary>
        string Epoch { get; }
        /// <summary>Condition of the mark.</summary>
        string Condition { get; }
        /// <summary>NGS permanent identifier.</summary>
        string PID { get; }
        /// <summary>Vertical adjustment.</summary>
        double Adjustment { get; }
        /// <summary>Description.</summary>
        string Description { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Date surveyed.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Relationship to local mean sea level.</summary>
        double LocalMeanSeaLevelRelationship { get; }
        /// <summary>Relationship to mean lower low water.</summary>
        double MeanLowerLowWaterRelationship { get; }
        /// <summary>National tidal datum epoch.</summary>
        string NationalTidalDatumEpoch { get; }

        /// <summary>True for a permanent benchmark (permanent=Y), false for a temporary one.</summary>
        bool IsPermanent();
    }

    /// <summary>A benchmark (vertical control).</summary>
    public interface IVerticalControl : _IVerticalControl
    {
    }

    /// <summary>A water level gage reading.</summary>
    public interface _IGage
    {
        /// <summary>Gage code.</summary>
        string Code { get; }
        /// <summary>Gage name.</summary>
        string Name { get; }
        /// <summary>Northing.</summary>
        double Northing { get; }
        /// <summary>Easting.</summary>
        double Easting { get; }
        /// <summary>Date and time of the reading.</summary>
        DateTime MeasurementDate { get; }
        /// <summary>Water surface elevation read.</summary>
        double WaterSurfaceElevation { get; }
        /// <summary>Local mean sea level reference.</summary>
        double LocalMeanSeaLevelReference { get; }
        /// <summary>Mean lower low water reference.</summary>
        double MeanLowerLowWaterReference { get; }
        /// <summary>Description.</summary>
        string Description { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Benchmark the gage refers to, or null.</summary>
        IVerticalControl Benchmark { get; }
    }

    /// <summary>A water level gage reading.</summary>
    public interface IGage : _IGage
    {
    }

    /// <summary>A surveyed cross section.</summary>
    public interface _ICrossSection
    {
        /// <summary>Station of the cross section.</summary>
        double Station { get; }
        /// <summary>Alternate name.</summary>
        string AltName { get; }
        /// <summary>Start X.</summary>
        double StartX { get; }
        /// <summary>Start Y.</summary>
        double StartY { get; }
        /// <summary>Stop X.</summary>
        double StopX { get; }
        /// <summary>Stop Y.</summary>
        double StopY { get; }
        /// <summary>X where the section crosses the baseline.</summary>
        double BaselineIntersectX { get; }
        /// <summary>Y where the section crosses the baseline.</summary>
        double BaselineIntersectY { get; }
        /// <summary>Grid azimuth.</summary>
        double GridAzimuth { get; }
        /// <summary>Geodetic azimuth.</summary>
        double GeodeticAzimuth { get; }
        /// <summary>Benchmark used, or null.</summary>
        IVerticalControl Benchmark { get; }
        /// <summary>Date surveyed.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Gage used, or null.</summary>
        IGage Gage { get; }
        /// <summary>Water surface elevation.</summary>
        double WaterSurfaceElevation { get; }
        /// <summary>Time of the water surface reading.</summary>
        DateTime WaterSurfaceTime { get; }
        /// <summary>Range name.</summary>
        string RangeName { get; }
        /// <summary>Description.</summary>
        string Description { get; }
        /// <summary>A new iterator over the points, in file order.</summary>
        ISurveyPointIterator Points { get; }
    }

    /// <summary>A surveyed cross section.</summary>
    public interface ICrossSection : _ICrossSection
    {
    }

    /// <summary>A surveyed profile centerline.</summary>
    public interface _IProfileCenterline
    {
        /// <summary>Station of the profile start.</summary>
        double Station { get; }
        /// <summary>Alternate name.</summary>
        string AltName { get; }
        /// <summary>Start X.</summary>
        double StartX { get; }
        /// <summary>Start Y.</summary>
        double StartY { get; }
        /// <summary>Benchmark used, or null.</summary>
        IVerticalControl Benchmark { get; }
        /// <summary>Date surveyed.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Gage used, or null.</summary>
        IGage Gage { get; }
        /// <summary>Water surface elevation.</summary>
        double WaterSurfaceElevation { get; }
        /// <summary>Time of the water surface reading.</summary>
        DateTime WaterSurfaceTime { get; }
        /// <summary>Description.</summary>
        string Description { get; }
        /// <summary>A new iterator over the points, in file order.</summary>
        ISurveyPointIterator Points { get; }
    }

    /// <summary>A surveyed profile centerline.</summary>
    public interface IProfileCenterline : _IProfileCenterline
    {
    }

    /// <summary>A surveyed area, bounded by its outer ring.</summary>
    public interface _ISurveyArea
    {
        /// <summary>Alternate name.</summary>
        string AltName { get; }
        /// <summary>Benchmark used, or null.</summary>
        IVerticalControl Benchmark { get; }
        /// <summary>Date surveyed.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Gage used, or null.</summary>
        IGage Gage { get; }
        /// <summary>Water surface elevation.</summary>
        double WaterSurfaceElevation { get; }
        /// <summary>Time of the water surface reading.</summary>
        DateTime WaterSurfaceTime { get; }
        /// <summary>Description.</summary>
        string Description { get; }
        /// <summary>The outer ring; inner rings hang below it.</summary>
        IAreaRing AreaRing { get; }
    }

    /// <summary>A surveyed area.</summary>
    public interface ISurveyArea : _ISurveyArea
    {
    }

    /// <summary>A ring of an area: its points and the rings that lie in it.</summary>
    public interface _IAreaRing
    {
        /// <summary>A new iterator over the points, in file order.</summary>
        ISurveyPointIterator SurveyPoints { get; }
        /// <summary>A new iterator over the rings one level down.</summary>
        IAreaRingIterator InternalRings { get; }
    }

    /// <summary>A ring of an area.</summary>
    public interface IAreaRing : _IAreaRing
    {
    }

    /// <summary>A miscellaneous shot: one point with its survey details.</summary>
    public interface _IMiscShotPoint
    {
        /// <summary>The point shot.</summary>
        ISurveyPoint Point { get; }
        /// <summary>Benchmark used, or null.</summary>
        IVerticalControl Benchmark { get; }
        /// <summary>Date surveyed.</summary>
        DateTime SurveyDate { get; }
        /// <summary>Field book.</summary>
        string FieldBook { get; }
        /// <summary>Page in the field book.</summary>
        string PageNumber { get; }
        /// <summary>Gage used, or null.</summary>
        IGage Gage { get; }
        /// <summary>Water surface elevation.</summary>
        double WaterSurfaceElevation { get; }
        /// <summary>Time of the water surface reading.</summary>
        DateTime WaterSurfaceTime { get; }
        /// <summary>Description.</summary>
        string Description { get; }
    }

    /// <summary>A miscellaneous shot.</summary>
    public interface IMiscShotPoint : _IMiscShotPoint
    {
    }

    /// <summary>An instrument used in the survey.</summary>
    public interface _IEquipment
    {
        /// <summary>Instrument name.</summary>
        string Instrument { get; }
        /// <summary>Model.</summary>
        string Model { get; }
        /// <summary>Serial number.</summary>
        string SerialNumber { get; }
    }

    /// <summary>An instrument used in the survey.</summary>
    public interface IEquipment : _IEquipment
    {
    }

    /// <summary>A member of the survey crew.</summary>
    public interface _ICrewMember
    {
        /// <summary>Name.</summary>
        string Name { get; }
    }

    /// <summary>A member of the survey crew.</summary>
    public interface ICrewMember : _ICrewMember
    {
    }

    /// <summary>A weather reading taken during the survey.</summary>
    public interface _IWeather
    {
        /// <summary>Date and time of the reading.</summary>
        DateTime TimeStamp { get; }
        /// <summary>Temperature.</summary>
        double Temperature { get; }
        /// <summary>Humidity.</summary>
        double Humidity { get; }
        /// <summary>Pressure.</summary>
        double Pressure { get; }
        /// <summary>Cloud conditions.</summary>
        string CloudConditions { get; }
        /// <summary>Wind speed.</summary>
        double WindSpeed { get; }
        /// <summary>Wind direction.</summary>
        string WindDirection { get; }
    }

    /// <summary>A weather reading.</summary>
    public interface IWeather : _IWeather
    {
    }

    /// <summary>An error met while reading a file.</summary>
    public interface _ISurveyError
    {
        /// <summary>1-based line number of the offending line.</summary>
        int LineNumber { get; }
        /// <summary>What was wrong.</summary>
        string Description { get; }
    }

    /// <summary>An error met while reading a file.</summary>
    public interface ISurveyError : _ISurveyError
    {
    }

    #endregion

    #region Iterators

    // Every iterator: Size is the number of items, Initialize goes back to the start and GetNext
    // returns the next item, or null after the last. A new iterator starts at the first item.

    /// <summary>Walks the errors of a file in file order.</summary>
    public interface _ISurveyErrorQueue
    {
        /// <summary>Number of errors.</summary>
        int Size { get; }
        /// <summary>Goes back to the first error.</summary>
        void Initialize();
        /// <summary>The next error, or null after the last.</summary>
        ISurveyError GetNext();
    }

    /// <summary>Walks the errors of a file.</summary>
    public interface ISurveyErrorQueue : _ISurveyErrorQueue
    {
    }

    /// <summary>Walks traverse stations.</summary>
    public interface _ITraversePointIterator
    {
        /// <summary>Number of stations.</summary>
        int Size { get; }
        /// <summary>Goes back to the first station.</summary>
        void Initialize();
        /// <summary>The next station, or null after the last.</summary>
        ITraversePoint GetNext();
    }

    /// <summary>Walks traverse stations.</summary>
    public interface ITraversePointIterator : _ITraversePointIterator
    {
    }

    /// <summary>Walks survey points.</summary>
    public interface _ISurveyPointIterator
    {
        /// <summary>Number of points.</summary>
        int Size { get; }
        /// <summary>Goes back to the first point.</summary>
        void Initialize();
        /// <summary>The next point, or null after the last.</summary>
        ISurveyPoint GetNext();
    }

    /// <summary>Walks survey points.</summary>
    public interface ISurveyPointIterator : _ISurveyPointIterator
    {
    }

    /// <summary>Walks benchmarks.</summary>
    public interface _IVerticalControlIterator
    {
        /// <summary>Number of benchmarks.</summary>
        int Size { get; }
        /// <summary>Goes back to the first benchmark.</summary>
        void Initialize();
        /// <summary>The next benchmark, or null after the last.</summary>
        IVerticalControl GetNext();
    }

    /// <summary>Walks benchmarks.</summary>
    public interface IVerticalControlIterator : _IVerticalControlIterator
    {
    }

    /// <summary>Walks gages.</summary>
    public interface _IGageIterator
    {
        /// <summary>Number of gages.</summary>
        int Size { get; }
        /// <summary>Goes back to the first gage.</summary>
        void Initialize();
        /// <summary>The next gage, or null after the last.</summary>
        IGage GetNext();
    }

    /// <summary>Walks gages.</summary>
    public interface IGageIterator : _IGageIterator
    {
    }

    /// <summary>Walks cross sections.</summary>
    public interface _ICrossSectionIterator
    {
        /// <summary>Number of cross sections.</summary>
        int Size { get; }
        /// <summary>Goes back to the first cross section.</summary>
        void Initialize();
        /// <summary>The next cross section, or null after the last.</summary>
        ICrossSection GetNext();
    }

    /// <summary>Walks cross sections.</summary>
    public interface ICrossSectionIterator : _ICrossSectionIterator
    {
    }

    /// <summary>Walks profile centerlines.</summary>
    public interface _IProfileCenterlineIterator
    {
        /// <summary>Number of profiles.</summary>
        int Size { get; }
        /// <summary>Goes back to the first profile.</summary>
        void Initialize();
        /// <summary>The next profile, or null after the last.</summary>
        IProfileCenterline GetNext();
    }

    /// <summary>Walks profile centerlines.</summary>
    public interface IProfileCenterlineIterator : _IProfileCenterlineIterator
    {
    }

    /// <summary>Walks areas.</summary>
    public interface _ISurveyAreaIterator
    {
        /// <summary>Number of areas.</summary>
        int Size { get; }
        /// <summary>Goes back to the first area.</summary>
        void Initialize();
        /// <summary>The next area, or null after the last.</summary>
        ISurveyArea GetNext();
    }

    /// <summary>Walks areas.</summary>
    public interface ISurveyAreaIterator : _ISurveyAreaIterator
    {
    }

    /// <summary>Walks area rings.</summary>
    public interface _IAreaRingIterator
    {
        /// <summary>Number of rings.</summary>
        int Size { get; }
        /// <summary>Goes back to the first ring.</summary>
        void Initialize();
        /// <summary>The next ring, or null after the last.</summary>
        IAreaRing GetNext();
    }

    /// <summary>Walks area rings.</summary>
    public interface IAreaRingIterator : _IAreaRingIterator
    {
    }

    /// <summary>Walks miscellaneous shots.</summary>
    public interface _IMiscShotPointIterator
    {
        /// <summary>Number of shots.</summary>
        int Size { get; }
        /// <summary>Goes back to the first shot.</summary>
        void Initialize();
        /// <summary>The next shot, or null after the last.</summary>
        IMiscShotPoint GetNext();
    }

    /// <summary>Walks miscellaneous shots.</summary>
    public interface IMiscShotPointIterator : _IMiscShotPointIterator
    {
    }

    /// <summary>Walks equipment.</summary>
    public interface _IEquipmentIterator
    {
        /// <summary>Number of instruments.</summary>
        int Size { get; }
        /// <summary>Goes back to the first instrument.</summary>
        void Initialize();
        /// <summary>The next instrument, or null after the last.</summary>
        IEquipment GetNext();
    }

    /// <summary>Walks equipment.</summary>
    public interface IEquipmentIterator : _IEquipmentIterator
    {
    }

    /// <summary>Walks crew members.</summary>
    public interface _ICrewMemberIterator
    {
        /// <summary>Number of crew members.</summary>
        int Size { get; }
        /// <summary>Goes back to the first crew member.</summary>
        void Initialize();
        /// <summary>The next crew member, or null after the last.</summary>
        ICrewMember GetNext();
    }

    /// <summary>Walks crew members.</summary>
    public interface ICrewMemberIterator : _ICrewMemberIterator
    {
    }

    /// <summary>Walks weather readings.</summary>
    public interface _IWeatherIterator
    {
        /// <summary>Number of readings.</summary>
        int Size { get; }
        /// <summary>Goes back to the first reading.</summary>
        void Initialize();
        /// <summary>The next reading, or null after the last.</summary>
        IWeather GetNext();
    }

    /// <summary>Walks weather readings.</summary>
    public interface IWeatherIterator : _IWeatherIterator
    {
    }

    #endregion

    #region Coclasses

    /// <summary>Opens survey and traverse files.</summary>
    public interface SurveyFactory
    {
        /// <summary>
        /// Reads a file: an ITraverse for a .83, .27 or .bl file (any case), else an ISurvey.
        /// Throws FileNotFoundException for a missing file; bad lines are queued in Errors.
        /// </summary>
        object OpenSurveyFile(string path);

        /// <summary>Reads a file as a traverse, whatever its extension.</summary>
        ITraverse OpenTraverseFile(string path);
    }

    /// <summary>Translates file codes into their display values.</summary>
    public interface SurveyValueDomain
    {
        /// <summary>
        /// The value for a code (or for a value itself) of a record type; throws ArgumentException
        /// for an unknown record type or key and ArgumentNullException for a null.
        /// </summary>
        string LookupValue(string recordType, string key);
    }

    /// <summary>Finds coordinate system ids.</summary>
    public interface SurveyCoordinateSystemDomain
    {
        /// <summary>
        /// The coordinate system id for looked-up projection, datum, epoch and units values, or 0
        /// where none matches.
        /// </summary>
        int LookupCoordinateSystemId(string projection, string datum, string epoch, string units);
    }

    #endregion
}
