/*
 * Holds shared constant values; at present only the XML file extension, written with its leading
 * dot.
 */
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using SvyDrv;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Configuration.Install;

namespace SurveyDrivers_ArcGIS
{
    static public class Constants
    {
        public const string XML_FILE_EXTENSION = ".xml";

    }
}
