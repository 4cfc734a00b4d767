/*
 * Converts survey coordinate-system attributes into numeric coordinate-system IDs, and converts
 * those IDs into ArcGIS spatial references. LookUpCoordSystemConst first translates the
 * projection, datum, epoch and units values through DomainUtil, then asks a shared survey
 * coordinate-system domain for the ID. It returns 0 and logs an error when no ID is found.
 * GetCoordinateSystem turns an ID into a spatial reference, preferring a .prj file named after the
 * ID in the folder chosen by GetCoordSysPrjPath. That folder is worked out on the first call and
 * cached in static state.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using SvyDrv;

using ESRI.ArcGIS.Geometry;

namespace SurveyDrivers_ArcGIS
{
    public static class CoordSysUtil
    {
        /// <summary>
        /// Record names passed to DomainUtil.LookupDomain to choose which domain each attribute
        /// string is translated through.
        /// </summary>
        const string PROJECTION_RECORD = "PROJECTION";
        const string UNITS_RECORD = "UNITS";
        const string HORIZONTAL_DATUM_RECORD = "HORIZONTAL_DATUM";
        const string HORIZONTAL_EPOCH_RECORD = "HORIZONTAL_EPOCH";

        const String DEFAULT_COORD_SYS_FILE = @"E:\development\Source\SurveyDrivers\config\COORDSYS.csv";
        /// <summary>
        /// Only its last folder name, coordsys, is used when probing beside the assembly; the full
        /// path is the final fallback.
        /// </summary>
        const String DEFAULT_PRJ_PATH = @"E:\development\Source\SurveyDrivers\coordsys";

        /// <summary>
        /// A single domain object shared by every lookup, created when the class is first used.
        /// </summary>
        static SurveyCoordinateSystemDomain g_surveyCoordSysDomain = new SurveyCoordinateSystemDomainClass();
        /// <summary>
        /// Null until the first GetCoordSysPrjPath call. After that the chosen folder is reused
        /// even if it later disappears.
        /// </summary>
        static string g_coordSysPrjPath = null;

        public static ISpatialReference GetCoordinateSystem(int Coord_System)
        {
            try
            {
                // ID 0 is the value LookUpCoordSystemConst returns on failure, and it maps to an
                // unknown coordinate system.
                if (Coord_System == 0)
                    return new UnknownCoordinateSystemClass();

                // For example, ID 2001 gives <prj folder>\2001.prj.
                String PrjPath = System.IO.Path.Combine(GetCoordSysPrjPath(), Coord_System.ToString() + ".prj");

                ISpatialReferenceFactory pSRF = new SpatialReferenceEnvironmentClass();
                if (System.IO.File.Exists(PrjPath))
                    return pSRF.CreateESRISpatialReferenceFromPRJFile(PrjPath);

                // Without a .prj file, the ID is passed to the factory as a projected coordinate
                // system code. An ID the factory rejects throws and ends in the catch below.
                return pSRF.CreateProjectedCoordinateSystem(Coord_System);
            }
            catch (Exception e)
            {
                ErrorHandlingUtil.HandleError(e);
                // Failures are reported and turned into an unknown coordinate system instead of
                // being passed on to the caller.
                return new UnknownCoordinateSystemClass();
            }
        }

        public static int LookUpCoordSystemConst(String strProjection,
                                                 String strHorizontalDatum,
                                                 String strHorizontalEpoch,
                                                 String strUnits)
        {
            try
            {
                String sProjection = DomainUtil.LookupDomain(PROJECTION_RECORD, strProjection);
                String sHorizontalDatum = DomainUtil.LookupDomain(HORIZONTAL_DATUM_RECORD, strHorizontalDatum);
                String sUnits = DomainUtil.LookupDomain(UNITS_RECORD, strUnits);
                String sHorizontalEpoch = DomainUtil.LookupDomain(HORIZONTAL_EPOCH_RECORD, strHorizontalEpoch);

                int CS_ID = g_surveyCoordSysDomain.LookupCoordinateSystemId(sProjection,
                    sHorizontalDatum, sHorizontalEpoch, sUnits);
                // A zero ID is turned into an exception so it takes the same logging path as a
                // failed domain lookup.
                if (CS_ID == 0)
                    throw new ApplicationException("Unknown Coordinate System");
                return CS_ID;
            }
            catch
            {
                String sLogMessage = "Invalid Coordinate System Parameters; Check values of Horizontal Datum," + 
                    " Zone, and Units attributes. For PRO and LMN830 files, check that the T01,T02, and T03 records are formatted correctly.";

                // The error is logged against the file last recorded in
                // SurveyFilesUtil.g_lastFileName, and the caller receives 0.
                ErrorLogWindow.GetErrorLogWindow().AddError(SurveyFilesUtil.g_lastFileName, sLogMessage, 0);
                return 0;
            }
        }

        public static string GetCoordSysPrjPath()
        {
            if (g_coordSysPrjPath == null)
            {
                // The folder containing the loaded assembly.
                String coordsysDir = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(CoordSysUtil)).Location);

                String coordsysFilePath = Path.Combine(coordsysDir, Path.GetFileName(DEFAULT_PRJ_PATH));
                // A coordsys folder beside the assembly takes precedence over the registry
                // setting.
                if (Directory.Exists(coordsysFilePath))
                    g_coordSysPrjPath = coordsysFilePath;
                else
                {
                    String KeyName = @"HKEY_LOCAL_MACHINE\Software\PRIVONOR\SurveyDrivers\Paths";
                    // Falls back to the default path when the registry key or value is absent; an
                    // absent key gives null rather than the default value.
                    g_coordSysPrjPath = (string)Registry.GetValue(KeyName, "PrjPath", DEFAULT_PRJ_PATH) ?? DEFAULT_PRJ_PATH;
                }
            }
            return g_coordSysPrjPath;
        }
    }
}
