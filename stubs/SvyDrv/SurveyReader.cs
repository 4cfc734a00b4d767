// Stand-in for the SvyDrv survey-file back-end COM library.
//
// File format
// -----------
// A line a record. ';' starts a comment line; blank lines are skipped. A record is a keyword,
// then name=value pairs separated by spaces; a value with spaces is in double quotes (an
// unterminated quote takes the rest of the line). Numbers use '.' (InvariantCulture); dates are
// yyyy-MM-dd or yyyy-MM-ddTHH:mm. COMMENT takes the rest of its line (each adds a line to
// Comments, joined with Environment.NewLine). Keywords and names are case-insensitive. A blank
// or absent field reads as the null sentinel: "" text, 0.0001 number, 9999999 whole number,
// 2000-12-31 date.
//
// Survey files (keyword: names):
//   SURVEY     title job date contractor location filename projection hdatum hepoch units
//              vdatum vepoch haccuracy (filename defaults to the file's own name)
//   EQUIPMENT  instrument model serial
//   CREW       name
//   WEATHER    time temperature humidity pressure clouds windspeed winddirection
//   BENCHMARK  name northing easting documented measured vdatum epoch condition permanent(Y/N)
//              pid adjustment description fieldbook page date lmsl mllw ntde
//   GAGE       code name northing easting date elevation lmsl mllw description fieldbook page
//              benchmark
//   XSECTION   station altname startx starty stopx stopy baselinex baseliney gridazimuth
//              geodeticazimuth benchmark date fieldbook page gage wse wstime range description
//   PROFILE    station altname startx starty benchmark date fieldbook page gage wse wstime
//              description
//   AREA       altname benchmark date fieldbook page gage wse wstime description (opens the
//              area and its outer ring)
//   RING       level: an internal ring; level 1 lies in the area's outer ring, 2 in the latest
//              level-1 ring, and so on
//   POINT      id tag x y z station code codedef vadj lateral baseline: a point of the latest
//              XSECTION, PROFILE or ring (AREA or RING), whichever came last
//   SHOT       id tag x y z code codedef vadj benchmark date fieldbook page gage wse wstime
//              description (a miscellaneous shot point)
// Traverse files (.83 .27 .bl):
//   TRAVERSE   title job date filename projection hdatum hepoch units fieldbook page haccuracy
//              haccuracyclass
//   STATION    name altname station northing easting latitude longitude backazimuth
//              forwardazimuth measureddistance adjusteddistance measuredangle adjustedangle
//              scalefactor convergence planedistance planeazimuth
//
// benchmark names a BENCHMARK (by name) and gage a GAGE (by name, then code) defined above it.
// Errors are queued with their 1-based line number and reading goes on: an unknown keyword
// (line skipped; survey keywords are unknown in a traverse file and the reverse), an unknown
// name (pair ignored), a number, date or flag that does not parse or an unknown benchmark or
// gage (field left null), a POINT or RING with nothing to belong to (line skipped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SvyDrv
{
    /// <summary>
    /// Reads survey and traverse files into Survey and Traverse records.
    /// </summary>
    internal sealed class SurveyReader
    {
        #region Field tables

        /// <summary>
        /// For each keyword, its names and the properties they fill; "Point." fills the shot's
        /// point.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> g_fields = BuildFields(
            "SURVEY", "title=Title job=JobNumber date=SurveyDate contractor=Contractor location=Location"
                + " filename=OriginalFileName projection=Projection hdatum=HorizontalDatum hepoch=HorizontalEpoch"
                + " units=Units vdatum=VerticalDatum vepoch=Epoch haccuracy=HorizontalAccuracy",
            "EQUIPMENT", "instrument=Instrument model=Model serial=SerialNumber",
            "CREW", "name=Name",
            "WEATHER", "time=TimeStamp temperature=Temperature humidity=Humidity pressure=Pressure"
                + " clouds=CloudConditions windspeed=WindSpeed winddirection=WindDirection",
            "BENCHMARK", "name=Name northing=Northing easting=Easting documented=DocumentedElevation"
                + " measured=MeasuredElevation vdatum=VerticalDatum epoch=Epoch condition=Condition"
                + " permanent=Permanent pid=PID adjustment=Adjustment description=Description fieldbook=FieldBook"
                + " page=PageNumber date=SurveyDate lmsl=LocalMeanSeaLevelRelationship"
                + " mllw=MeanLowerLowWaterRelationship ntde=NationalTidalDatumEpoch",
            "GAGE", "code=Code name=Name northing=Northing easting=Easting date=MeasurementDate"
                + " elevation=WaterSurfaceElevation lmsl=LocalMeanSeaLevelReference mllw=MeanLowerLowWaterReference"
                + " description=Description fieldbook=FieldBook page=PageNumber benchmark=Benchmark",
            "XSECTION", "station=Station altname=AltName startx=StartX starty=StartY stopx=StopX stopy=StopY"
                + " baselinex=BaselineIntersectX baseliney=BaselineIntersectY gridazimuth=GridAzimuth"
                + " geodeticazimuth=GeodeticAzimuth benchmark=Benchmark date=SurveyDate fieldbook=FieldBook"
                + " page=PageNumber gage=Gage wse=WaterSurfaceElevation wstime=WaterSurfaceTime range=RangeName"
                + " description=Description",
            "PROFILE", "station=Station altname=AltName startx=StartX starty=StartY benchmark=Benchmark"
                + " date=SurveyDate fieldbook=FieldBook page=PageNumber gage=Gage wse=WaterSurfaceElevation"
                + " wstime=WaterSurfaceTime description=Description",
            "AREA", "altname=AltName benchmark=Benchmark date=SurveyDate fieldbook=FieldBook page=PageNumber"
                + " gage=Gage wse=WaterSurfaceElevation wstime=WaterSurfaceTime description=Description",
            "RING", "level=Level",
            "POINT", "id=Id tag=PointTag x=X y=Y z=Z station=Station code=Code codedef=CodeDescription"
                + " vadj=VerticalAdjustment lateral=LateralOffset baseline=BaselineOffset",
            "SHOT", "id=ShotPoint.Id tag=ShotPoint.PointTag x=ShotPoint.X y=ShotPoint.Y z=ShotPoint.Z"
                + " code=ShotPoint.Code codedef=ShotPoint.CodeDescription vadj=ShotPoint.VerticalAdjustment"
                + " benchmark=Benchmark date=SurveyDate fieldbook=FieldBook page=PageNumber gage=Gage"
                + " wse=WaterSurfaceElevation wstime=WaterSurfaceTime description=Description",
            "TRAVERSE", "title=Title job=JobNumber date=TraverseDate filename=OriginalFileName"
                + " projection=Projection hdatum=HorizontalDatum hepoch=HorizontalEpoch units=Units"
                + " fieldbook=FieldBook page=PageNumber haccuracy=HorizontalAccuracy"
                + " haccuracyclass=HorizontalAccuracyClass",
            "STATION", "name=StationName altname=AltName station=Station northing=Northing easting=Easting"
                + " latitude=Latitude longitude=Longitude backazimuth=BackGeodeticAzimuth"
                + " forwardazimuth=ForwardGeodeticAzimuth measureddistance=MeasuredDistance"
                + " adjusteddistance=AdjustedDistance measuredangle=MeasuredAngle adjustedangle=AdjustedAngle"
                + " scalefactor=ScaleFactor convergence=Convergence planedistance=PlaneDistance"
                + " planeazimuth=PlaneAzimuth");

        private static readonly string[] g_dateFormats = { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm" };

        #endregion

        #region Fields

        private readonly List<ISurveyError> m_errors;
        private readonly Survey m_pSurvey;
        private int m_lineNumber = 0;

        /// <summary>Where POINT records go: the latest cross section, profile or ring.</summary>
        private List<ISurveyPoint> m_pointOwner = null;

        /// <summary>The latest ring of each level of the current area; index 0 is the outer ring.</summary>
        private List<AreaRing> m_ringPath = null;

        #endregion

        #region Entry points

        private SurveyReader(List<ISurveyError> errors, Survey pSurvey)
        {
            m_errors = errors;
            m_pSurvey = pSurvey;
        }

        /// <summary>
        /// Reads a survey file. Throws FileNotFoundException when the file is missing.
        /// </summary>
        public static Survey ReadSurvey(string path)
        {
            string[] lines = ReadLines(path);
            Survey pSurvey = new Survey();
            pSurvey.OriginalFileName = Path.GetFileName(path);
            SurveyReader reader = new SurveyReader(pSurvey.ErrorList, pSurvey);
            reader.ReadRecords(lines, pSurvey.CommentLines, reader.ReadSurveyRecord);
            return pSurvey;
        }

        /// <summary>
        /// Reads a traverse file. Throws FileNotFoundException when the file is missing.
        /// </summary>
        public static Traverse ReadTraverse(string path)
        {
            string[] lines = ReadLines(path);
            Traverse pTraverse = new Traverse();
            pTraverse.OriginalFileName = Path.GetFileName(path);
            SurveyReader reader = new SurveyReader(pTraverse.ErrorList, null);
            reader.ReadRecords(lines, pTraverse.CommentLines, (keyword, rest) =>
            {
                switch (keyword)
                {
                    case "TRAVERSE":
                        reader.Fill(pTraverse, keyword, rest);
                        break;
                    case "STATION":
                        pTraverse.TraversePointList.Add(reader.Fill(new TraversePoint(), keyword, rest));
                        break;
                    default:
                        reader.AddError("Unknown keyword " + keyword);
                        break;
                }
            });
            return pTraverse;
        }

        #endregion

        #region Records

        /// <summary>
        /// Splits each line into its keyword and the rest, keeps comments and hands the other
        /// records to readRecord with the keyword in upper case.
        /// </summary>
        private void ReadRecords(string[] lines, List<string> comments, Action<string, string> readRecord)
        {
            foreach (string line in lines)
            {
                m_lineNumber++;
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith(";"))
                {
                    continue;
                }

                int end = 0;
                while (end < text.Length && !char.IsWhiteSpace(text[end]))
                {
                    end++;
                }
                string keyword = text.Substring(0, end).ToUpperInvariant();
                string rest = text.Substring(end).Trim();

                if (keyword == "COMMENT")
                {
                    comments.Add(rest);
                }
                else
                {
                    readRecord(keyword, rest);
                }
            }
        }

        /// <summary>
        /// Reads one survey-file record into the survey.
        /// </summary>
        private void ReadSurveyRecord(string keyword, string rest)
        {
            switch (keyword)
            {
                case "SURVEY":
                    Fill(m_pSurvey, keyword, rest);
                    break;
                case "EQUIPMENT":
                    m_pSurvey.EquipmentList.Add(Fill(new Equipment(), keyword, rest));
                    break;
                case "CREW":
                    m_pSurvey.CrewMemberList.Add(Fill(new CrewMember(), keyword, rest));
                    break;
                case "WEATHER":
                    m_pSurvey.WeatherList.Add(Fill(new Weather(), keyword, rest));
                    break;
                case "BENCHMARK":
                    m_pSurvey.VerticalControlList.Add(Fill(new VerticalControl(), keyword, rest));
                    break;
                case "GAGE":
                    m_pSurvey.GageList.Add(Fill(new Gage(), keyword, rest));
                    break;
                case "SHOT":
                    m_pSurvey.MiscShotPointList.Add(Fill(new MiscShotPoint(), keyword, rest));
                    break;
                case "XSECTION":
                    CrossSection pCrossSection = Fill(new CrossSection(), keyword, rest);
                    m_pSurvey.CrossSectionList.Add(pCrossSection);
                    m_pointOwner = pCrossSection.PointList;
                    break;
                case "PROFILE":
                    ProfileCenterline pProfile = Fill(new ProfileCenterline(), keyword, rest);
                    m_pSurvey.ProfileCenterlineList.Add(pProfile);
                    m_pointOwner = pProfile.PointList;
                    break;
                case "AREA":
                    SurveyArea pArea = Fill(new SurveyArea(), keyword, rest);
                    m_pSurvey.AreaList.Add(pArea);
                    pArea.OuterRing.Level = 0;
                    m_ringPath = new List<AreaRing> { pArea.OuterRing };
                    m_pointOwner = pArea.OuterRing.PointList;
                    break;
                case "RING":
                    ReadRing(rest);
                    break;
                case "POINT":
                    if (m_pointOwner == null)
                    {
                        AddError("POINT has no cross section, profile or ring");
                    }
                    else
                    {
                        m_pointOwner.Add(Fill(new SurveyPoint(), keyword, rest));
                    }
                    break;
                default:
                    AddError("Unknown keyword " + keyword);
                    break;
            }
        }

        /// <summary>
        /// Hangs a RING below the latest ring one level up in the current area.
        /// </summary>
        private void ReadRing(string rest)
        {
            if (m_ringPath == null)
            {
                AddError("RING has no area");
                return;
            }

            AreaRing pRing = Fill(new AreaRing(), "RING", rest);
            if (pRing.Level == Sentinel.Whole)
            {
                AddError("RING has no level");
            }
            else if (pRing.Level < 1 || pRing.Level > m_ringPath.Count)
            {
                AddError("RING level " + pRing.Level + " has no parent ring");
            }
            else
            {
                m_ringPath[pRing.Level - 1].RingList.Add(pRing);
                m_ringPath.RemoveRange(pRing.Level, m_ringPath.Count - pRing.Level);
                m_ringPath.Add(pRing);
                m_pointOwner = pRing.PointList;
            }
        }

        #endregion

        #region Fields of a record

        /// <summary>
        /// Sets the record's properties from the name=value pairs of a line. Blank values leave
        /// the property as it is (the null sentinel on a new record).
        /// </summary>
        private T Fill<T>(T record, string keyword, string rest)
        {
            Dictionary<string, string> fields = g_fields[keyword];
            foreach (KeyValuePair<string, string> pair in SplitPairs(rest))
            {
                string propertyPath;
                if (!fields.TryGetValue(pair.Key, out propertyPath))
                {
                    AddError("Unknown field '" + pair.Key + "' in " + keyword);
                    continue;
                }
                if (pair.Value.Length == 0)
                {
                    continue;
                }

                object target = record;
                string[] parts = propertyPath.Split('.');
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    target = target.GetType().GetProperty(parts[i]).GetValue(target);
                }
                PropertyInfo pProperty = target.GetType().GetProperty(parts[parts.Length - 1]);
                object value = ParseValue(pProperty.PropertyType, pair.Key.ToLowerInvariant(), pair.Value);
                if (value != null)
                {
                    pProperty.SetValue(target, value);
                }
            }
            return record;
        }

        /// <summary>
        /// Converts a non-blank value to the property's type; queues an error and returns null
        /// when it does not parse or names an unknown benchmark or gage.
        /// </summary>
        private object ParseValue(Type type, string name, string text)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(double))
            {
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                AddError("Invalid number '" + text + "' for " + name);
            }
            else if (type == typeof(int))
            {
                int whole;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                {
                    return whole;
                }
                AddError("Invalid number '" + text + "' for " + name);
            }
            else if (type == typeof(DateTime))
            {
                DateTime date;
                if (DateTime.TryParseExact(text, g_dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                AddError("Invalid date '" + text + "' for " + name);
            }
            else if (type == typeof(bool))
            {
                if (text.Equals("Y", StringComparison.OrdinalIgnoreCase)) return true;
                if (text.Equals("N", StringComparison.OrdinalIgnoreCase)) return false;
                AddError("Invalid flag '" + text + "' for " + name + " (Y or N)");
            }
            else if (type == typeof(IVerticalControl))
            {
                IVerticalControl pBenchmark = m_pSurvey.VerticalControlList.Find(b => b.Name == text);
                if (pBenchmark != null)
                {
                    return pBenchmark;
                }
                AddError("Unknown benchmark '" + text + "'");
            }
            else if (type == typeof(IGage))
            {
                IGage pGage = m_pSurvey.GageList.Find(g => g.Name == text) ?? m_pSurvey.GageList.Find(g => g.Code == text);
                if (pGage != null)
                {
                    return pGage;
                }
                AddError("Unknown gage '" + text + "'");
            }
            return null;
        }

        /// <summary>
        /// Splits "a=1 b="two words"" into name/value pairs; a token with no '=' is queued as an
        /// error and dropped.
        /// </summary>
        private List<KeyValuePair<string, string>> SplitPairs(string text)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }

                int start = i;
                while (i < text.Length && text[i] != '=' && !char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                string name = text.Substring(start, i - start);
                if (i >= text.Length || text[i] != '=')
                {
                    AddError("Missing '=' after '" + name + "'");
                    continue;
                }

                i++;
                string value;
                if (i < text.Length && text[i] == '"')
                {
                    int close = text.IndexOf('"', i + 1);
                    if (close < 0)
                    {
                        close = text.Length;
                    }
                    value = text.Substring(i + 1, close - i - 1);
                    i = close + 1;
                }
                else
                {
                    start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]))
                    {
                        i++;
                    }
                    value = text.Substring(start, i - start);
                }
                pairs.Add(new KeyValuePair<string, string>(name, value));
            }
            return pairs;
        }

        #endregion

        #region Helpers

        private void AddError(string description)
        {
            m_errors.Add(new SurveyError(m_lineNumber, description));
        }

        private static string[] ReadLines(string path)
        {
            if (path == null || !File.Exists(path))
            {
                throw new FileNotFoundException("Survey file not found: " + path, path);
            }
            return File.ReadAllLines(path);
        }

        /// <summary>
        /// Builds the field tables from keyword / "name=Property ..." pairs.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> BuildFields(params string[] table)
        {
            Dictionary<string, Dictionary<string, string>> fields = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0; i < table.Length; i += 2)
            {
                Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string entry in table[i + 1].Split(' '))
                {
                    string[] parts = entry.Split('=');
                    names.Add(parts[0], parts[1]);
                }
                fields.Add(table[i], names);
            }
            return fields;
        }

        #endregion
    }
}
