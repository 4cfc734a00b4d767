// Stand-in for the SvyDrv survey-file back-end COM library.
// The coclasses: the file factory and the two lookup domains with their fixed tables.
using System;
using System.Collections.Generic;
using System.IO;

namespace SvyDrv
{
    /// <summary>
    /// Opens survey and traverse files.
    /// </summary>
    public class SurveyFactoryClass : SurveyFactory
    {
        #region Fields
        private static readonly string[] g_traverseExtensions = { ".83", ".27", ".bl" };
        #endregion

        #region Methods
        /// <summary>
        /// Reads a file: an ITraverse for a .83, .27 or .bl file (any case), else an ISurvey.
        /// Throws FileNotFoundException for a missing file; bad lines are queued in Errors.
        /// </summary>
        public object OpenSurveyFile(string path)
        {
            string extension = Path.GetExtension(path ?? "");
            foreach (string traverseExtension in g_traverseExtensions)
            {
                if (string.Equals(extension, traverseExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return SurveyReader.ReadTraverse(path);
                }
            }
            return SurveyReader.ReadSurvey(path);
        }

        /// <summary>
        /// Reads a file as a traverse, whatever its extension. Throws FileNotFoundException for a
        /// missing file.
        /// </summary>
        public ITraverse OpenTraverseFile(string path)
        {
            return SurveyReader.ReadTraverse(path);
        }
        #endregion
    }

    /// <summary>
    /// Translates file codes into their display values.
    /// </summary>
    public class SurveyValueDomainClass : SurveyValueDomain
    {
        #region Fields
        /// <summary>Record type, then code / value pairs.</summary>
        private static readonly Dictionary<string, string[]> g_values = new Dictionary<string, string[]>
        {
            { "PROJECTION", new[] { "1701", "1701", "1702", "1702", "UTM15", "UTM Zone 15N" } },
            { "HORIZONTAL_DATUM", new[] { "NAD27", "NAD27", "NAD83", "NAD83" } },
            { "HORIZONTAL_EPOCH", new[] { "", "", "2011", "2011" } },
            { "UNITS", new[] { "USFT", "US Survey Feet", "M", "Meters" } },
            { "VERTICAL_DATUM", new[] { "NAVD88", "NAVD88", "MLLW", "Mean Lower Low Water" } },
        };
        #endregion

        #region Methods
        /// <summary>
        /// The value for a code of a record type; a value looks up as itself. Matching is exact.
        /// Throws ArgumentException for an unknown record type or key, ArgumentNullException for
        /// a null.
        /// </summary>
        public string LookupValue(string recordType, string key)
        {
            if (recordType == null)
            {
                throw new ArgumentNullException(nameof(recordType));
            }
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            string[] pairs;
            if (!g_values.TryGetValue(recordType, out pairs))
            {
                throw new ArgumentException("Unknown record type '" + recordType + "'", nameof(recordType));
            }
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (pairs[i] == key || pairs[i + 1] == key)
                {
                    return pairs[i + 1];
                }
            }
            throw new ArgumentException("Unknown " + recordType + " value '" + key + "'", nameof(key));
        }
        #endregion
    }

    /// <summary>
    /// Finds coordinate system ids from looked-up projection, datum, epoch and units values.
    /// </summary>
    public class SurveyCoordinateSystemDomainClass : SurveyCoordinateSystemDomain
    {
        #region Fields
        /// <summary>Projection, datum, epoch, units and id of each known system.</summary>
        private static readonly object[][] g_systems =
        {
            new object[] { "1702", "NAD83", "", "US Survey Feet", 3452 },
            new object[] { "1702", "NAD83", "2011", "US Survey Feet", 6479 },
            new object[] { "1701", "NAD27", "", "US Survey Feet", 26781 },
            new object[] { "UTM Zone 15N", "NAD83", "", "Meters", 26915 },
        };
        #endregion

        #region Methods
        /// <summary>
        /// The id whose projection, datum, epoch and units all match exactly, or 0 where none
        /// does (a null matches nothing).
        /// </summary>
        public int LookupCoordinateSystemId(string projection, string datum, string epoch, string units)
        {
            foreach (object[] system in g_systems)
            {
                if ((string)system[0] == projection && (string)system[1] == datum
                    && (string)system[2] == epoch && (string)system[3] == units)
                {
                    return (int)system[4];
                }
            }
            return 0;
        }
        #endregion
    }
}
