/*
 * Writes a survey's or a traverse's attributes into an ArcGIS XML metadata property set, under
 * both Esri-format and FGDC paths. Each public entry point first builds a plain-text supplemental
 * block from the source object. It then writes the shared citation fields and resolves the
 * domain-translated projection, datum, epoch and units into a coordinate system, whose
 * spatial-reference fields are written only when it is projected. The survey path also writes
 * vertical datum, epoch and units. Every write uses replace-existing, and any exception is passed
 * to ErrorHandlingUtil instead of propagating.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
  public static class MetadataUtil
  {
    /// <summary>
    /// Esri-format paths. The citation paths are written together with their FGDC counterparts in
    /// SetCommonMetadata, while the coordRef paths are written only for projected systems.
    /// </summary>
    private const string ARC_MD_VERSION = "Esri/ArcGISFormat";
    private const string ARC_MD_ORIGINAL_FILENAME = "dataIdInfo/idCitation/resTitle";
    private const string ARC_MD_CONTRACTOR = "dataIdInfo/idCitation/citRespParty/rpOrgName";
    private const string ARC_MD_DATE = "dataIdInfo/idCitation/date/pubDate";
    private const string ARC_MD_TITLE = "dataIdInfo/idCitation/datasetSeries/seriesName";
    private const string ARC_MD_JOB_NUMBER = "dataIdInfo/idCitation/datasetSeries/issId";
    private const string ARC_MD_LOCATION = "dataIdInfo/placeKeys/keyword";
    private const string ARC_MD_COMMENTS = "dataIdInfo/suppInfo";
    private const string ARC_MD_CR_TYPE = "Esri/DataProperties/coordRef/type";
    private const string ARC_MD_GEO_CS_NAME = "Esri/DataProperties/coordRef/geogcsn";
    private const string ARC_MD_PROJ_CS_NAME = "Esri/DataProperties/coordRef/projcsn";
    private const string ARC_MD_CS_UNITS = "Esri/DataProperties/coordRef/csUnits";

    /// <summary>
    /// FGDC paths. The citation group mirrors the Esri values, and the spref group is filled from
    /// the resolved coordinate system and from the survey's vertical fields.
    /// </summary>
    private const string FGDC_MD_ORIGINAL_FILENAME = "idinfo/citation/citeinfo/title";
    private const string FGDC_MD_CONTRACTOR = "idinfo/citation/citeinfo/origin";
    private const string FGDC_MD_DATE = "idinfo/citation/citeinfo/pubdate";
    private const string FGDC_MD_TITLE = "idinfo/citation/citeinfo/serinfo/sername";
    private const string FGDC_MD_JOB_NUMBER = "idinfo/citation/citeinfo/serinfo/issue";
    private const string FGDC_MD_LOCATION = "idinfo/keywords/place/placekey";
    private const string FGDC_MD_COMMENTS = "idinfo/descript/supplinf";
    private const string FGDC_MD_HORIZONTAL_DATUM = "spref/horizsys/geodetic/horizdn";
    private const string FGDC_MD_GRID_COORD_SYS = "spref/horizsys/planar/gridsys/gridsysn";
    private const string FGDC_MD_SPCS_ZONE = "spref/horizsys/planar/gridsys/spcs/spcszone";
    private const string FGDC_MD_UTM_ZONE = "spref/horizsys/planar/gridsys/utm/utmzone";
    private const string FGDC_MD_UNITS = "spref/horizsys/planar/planci/plandu";
    private const string FGDC_MD_VERTICAL_DATUM = "spref/vertdef/altsys/altdatum";
    private const string FGDC_MD_EPOCH = "spref/vertdef/depthsys/depthdn";
    private const string FGDC_MD_VUNITS = "spref/vertdef/altsys/altUnits";

    /// <summary>
    /// Long-date pattern of the current culture, so the written date text varies with the machine's
    /// culture settings.
    /// </summary>
    private const string DATE_FORMAT = "{0:D}";

    /// <summary>
    /// Fallback passed to GenUtil.NVL for optional numeric and date values in the supplemental
    /// text.
    /// </summary>
    private const string sNULL = "(none)";

    //Set values from a survey	
    static public void SetMetadataValuesFromSurvey(IXmlPropertySet pps, ISurvey survey)
    {
      // The steps run in order: supplemental text, common fields, horizontal system, then vertical
      // fields. An exception part way through leaves the properties already set in place and skips
      // the rest.
      try
      {
        string comments = GetSuppInfoTextFromSurvey(survey);

        SetCommonMetadata(ref pps, survey.OriginalFileName, survey.Title, survey.SurveyDate, survey.JobNumber, comments, survey.Contractor, survey.Location);

        // The epoch goes through NVL with an empty-string fallback before its domain lookup.
        string epoch = (string)GenUtil.NVL(survey.HorizontalEpoch, "");
        SetHorizontalCoordSysMetadata(ref pps, survey.Projection, survey.HorizontalDatum, epoch, survey.Units);

        // Vertical datum and units are domain-translated, and a failed lookup passes null here
        // after logging. Units are also looked up in SetHorizontalCoordSysMetadata, so one invalid
        // units key logs two errors. The epoch is written untranslated.
        pps.SetPropertyX(FGDC_MD_VERTICAL_DATUM, DomainUtil.LookupDomain("VERTICAL_DATUM", survey.VerticalDatum), esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
        pps.SetPropertyX(FGDC_MD_EPOCH, survey.Epoch, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
        pps.SetPropertyX(FGDC_MD_VUNITS, DomainUtil.LookupDomain("UNITS", survey.Units), esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      }
      catch (Exception ex)
      {
        ErrorHandlingUtil.HandleError(ex);
      }
    }

    //Set values from a traverse.	
    static public void SetMetadataValuesFromTraverse(IXmlPropertySet pps, ITraverse traverse)
    {
      try
      {
        string comments = GetSuppInfoTextFromTraverse(traverse);

        // Traverses have no contractor or location, so those paths are replaced with empty
        // strings. No vertical fields are written.
        SetCommonMetadata(ref pps, traverse.OriginalFileName, traverse.Title, traverse.TraverseDate, traverse.JobNumber, comments, "", "");

        string epoch = (string)GenUtil.NVL(traverse.HorizontalEpoch, "");
        SetHorizontalCoordSysMetadata(ref pps, traverse.Projection, traverse.HorizontalDatum, epoch, traverse.Units);
      }
      catch (Exception ex)
      {
        ErrorHandlingUtil.HandleError(ex);
      }
    }

    //Set metadata values common to both surveys and traverses
    private static void SetCommonMetadata(ref IXmlPropertySet pps, string sFileName, string sTitle, DateTime oDate, string sJobNum, string sSuppInfo, string sContractor, string sLocation)
    {
      // The metadata format marker is stamped first, on every call.
      pps.SetPropertyX(ARC_MD_VERSION, "1.0", esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_ORIGINAL_FILENAME, sFileName, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_TITLE, sTitle, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      // The date is written only when GenUtil.ObjectIsNull reports it as present; otherwise any
      // existing date at that path is left unchanged.
      if (!GenUtil.ObjectIsNull(oDate))
        pps.SetPropertyX(ARC_MD_DATE, String.Format(DATE_FORMAT, oDate), esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_JOB_NUMBER, sJobNum, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_COMMENTS, sSuppInfo, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_CONTRACTOR, sContractor, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(ARC_MD_LOCATION, sLocation, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);

      // Same values as the Esri block, repeated under the FGDC paths so that both schemas carry
      // them.
      pps.SetPropertyX(FGDC_MD_ORIGINAL_FILENAME, sFileName, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(FGDC_MD_TITLE, sTitle, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      if (!GenUtil.ObjectIsNull(oDate))
        pps.SetPropertyX(FGDC_MD_DATE, String.Format(DATE_FORMAT, oDate), esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(FGDC_MD_JOB_NUMBER, sJobNum, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(FGDC_MD_COMMENTS, sSuppInfo, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(FGDC_MD_CONTRACTOR, sContractor, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
      pps.SetPropertyX(FGDC_MD_LOCATION, sLocation, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
    }

    //Set metadata values pertaining to the horizontal coordinate system
    private static void SetHorizontalCoordSysMetadata(ref IXmlPropertySet pps, string sProjection, string sHorizontalDatum, string sHorizontalEpoch, string sUnits)
    {

      // look up the domain values for these values
      sProjection = SurveyDrivers_ArcGIS.DomainUtil.LookupDomain("PROJECTION", sProjection);
      // From here on the parameters hold domain text instead of raw codes. Any lookup that throws
      // leaves null in its parameter and logs one error.
      sHorizontalDatum = SurveyDrivers_ArcGIS.DomainUtil.LookupDomain("HORIZONTAL_DATUM", sHorizontalDatum);
      sHorizontalEpoch = SurveyDrivers_ArcGIS.DomainUtil.LookupDomain("HORIZONTAL_EPOCH", sHorizontalEpoch);
      sUnits = SurveyDrivers_ArcGIS.DomainUtil.LookupDomain("UNITS", sUnits);


      // The four translated values select a coordinate-system constant, which is then turned into
      // a spatial reference. Only a projected result leads to any coordinate writes below.
      int naCSID = CoordSysUtil.LookUpCoordSystemConst(sProjection, sHorizontalDatum, sHorizontalEpoch, sUnits);

      ISpatialReference poCS = CoordSysUtil.GetCoordinateSystem(naCSID);

      if (poCS is ProjectedCoordinateSystem)
      {
        // The cast is needed to reach the underlying geographic coordinate system's name for the
        // geogcsn path.
        IProjectedCoordinateSystem5 poPCS = (IProjectedCoordinateSystem5)poCS;

        pps.SetPropertyX(ARC_MD_CR_TYPE, "projected", esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);

        pps.SetPropertyX(ARC_MD_GEO_CS_NAME, poPCS.GeographicCoordinateSystem.Name, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
        pps.SetPropertyX(ARC_MD_PROJ_CS_NAME, poPCS.Name, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
        // The translated units go to both the Esri csUnits path and the FGDC planar units path.
        pps.SetPropertyX(ARC_MD_CS_UNITS, sUnits, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);

        pps.SetPropertyX(FGDC_MD_UNITS, sUnits, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);

        // The epoch is appended in parentheses when it is not an empty string; for example, datum
        // "D" with epoch "E" gives "D (E)". An empty epoch leaves the datum text alone.
        string horizontalDatum = sHorizontalDatum;
        if (sHorizontalEpoch != "")
          horizontalDatum = horizontalDatum + " (" + sHorizontalEpoch + ")";
        pps.SetPropertyX(FGDC_MD_HORIZONTAL_DATUM, horizontalDatum, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);

        // Case-insensitive test, so "utm 15" and "UTM15" both match, and the whole projection text
        // is written as the UTM zone. A null projection throws here, and that exception ends up in
        // the entry point's catch.
        if (sProjection.ToUpper().Contains("UTM"))
        {
          pps.SetPropertyX(FGDC_MD_GRID_COORD_SYS, "Universal Transverse Mercator ", esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
          pps.SetPropertyX(FGDC_MD_UTM_ZONE, sProjection, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
        }
        else
        {
          int i;
          // A projection that parses as an integer, such as "3501", is treated as a State Plane
          // zone. Text that is neither UTM nor an integer writes no grid-system paths.
          if (Int32.TryParse(sProjection, out i))
          {
            // The grid-system name embeds the datum text, including any epoch suffix built above.
            pps.SetPropertyX(FGDC_MD_GRID_COORD_SYS, "State Plane Coordinate System " + horizontalDatum, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
            pps.SetPropertyX(FGDC_MD_SPCS_ZONE, sProjection, esriXmlPropertyType.esriXPTDefault, esriXmlSetPropertyAction.esriSPAReplaceExistingValue, false);
          }
        }
      }
    }

    //Get supplemental information from a survey
    private static string GetSuppInfoTextFromSurvey(ISurvey survey)
    {

      // Starts from the free-text comments; C# concatenation treats a null here as empty. Each
      // section below adds its header only when its iterator reports a size greater than zero.
      string ret = survey.Comments;

      // These are the survey's raw datum and epoch values, not the domain-translated ones used for
      // the spatial-reference fields.
      ret = ret + Environment.NewLine + Environment.NewLine + "Horizontal Datum: " + survey.HorizontalDatum;
      ret = ret + Environment.NewLine + "Horizontal Epoch: " + survey.HorizontalEpoch;
      ret = ret + Environment.NewLine + Environment.NewLine + "Vertical Datum: " + survey.VerticalDatum;
      ret = ret + Environment.NewLine + "Verical Epoch: " + survey.Epoch;

      IVerticalControlIterator vc_iterator = survey.VerticalControls;
      // Only the vertical-control iterator is null-checked and reset with Initialize before
      // reading. The other iterators are read from their current position until GetNext returns
      // null.
      if (vc_iterator != null && vc_iterator.Size > 0)
      {
        ret = ret + Environment.NewLine + Environment.NewLine + "Vertical Controls: ";
        vc_iterator.Initialize();
        IVerticalControl oVc = vc_iterator.GetNext();
        while (oVc != null)
        {
          ret = ret + Environment.NewLine + Environment.NewLine + "Name: " + oVc.Name;
          ret = ret + Environment.NewLine + "Type: ";
          // Permanent controls are labeled PBM; all others are labeled TBM.
          if (oVc.IsPermanent()) ret = ret + "PBM"; else ret = ret + "TBM";
          ret = ret + Environment.NewLine + "PID: " + oVc.PID;
          ret = ret + Environment.NewLine + "Vertical Datum: " + oVc.VerticalDatum;
          ret = ret + Environment.NewLine + "Vertical Epoch: " + oVc.Epoch;
          // Elevations that NVL replaces print as "(none)", the same as the gage and weather
          // fields below.
          ret = ret + Environment.NewLine + "Documented Elevation: " + GenUtil.NVL(oVc.DocumentedElevation, sNULL);
          ret = ret + Environment.NewLine + "Measured Elevation: " + GenUtil.NVL(oVc.MeasuredElevation, sNULL);
          ret = ret + Environment.NewLine + "Vertical Control Adjustment: " + oVc.Adjustment;
          ret = ret + Environment.NewLine + "Vertical Control Description: " + oVc.Description;
          oVc = vc_iterator.GetNext();
        }
      }


      IGageIterator oGages = survey.Gages;
      if (oGages.Size > 0)
      {
        ret = ret + Environment.NewLine + Environment.NewLine + "Gage Readings:";
        IGage oGage = oGages.GetNext();
        while (oGage != null)
        {
          ret = ret + Environment.NewLine + Environment.NewLine + "Gage Name: " + oGage.Name;
          ret = ret + Environment.NewLine + "Gage Id: " + oGage.Code;
          ret = ret + Environment.NewLine + "Description: " + oGage.Description;
          ret = ret + Environment.NewLine + "Water Surface Elevation: " + GenUtil.NVL(oGage.WaterSurfaceElevation, sNULL);
          ret = ret + Environment.NewLine + "Local Mean Sea Level Reference: " + GenUtil.NVL(oGage.LocalMeanSeaLevelReference, sNULL);
          ret = ret + Environment.NewLine + "Mean Lower Low Water Reference: " + GenUtil.NVL(oGage.MeanLowerLowWaterReference, sNULL);
          ret = ret + Environment.NewLine + "Measurement Date: " + GenUtil.NVL(oGage.MeasurementDate, sNULL).ToString();
          oGage = oGages.GetNext();
        }
      }

      IEquipmentIterator oEquipment = survey.Equipment;
      if (oEquipment.Size > 0)
      {
        ret = ret + Environment.NewLine + Environment.NewLine + "Equipment:";
        IEquipment oEquip = oEquipment.GetNext();
        while (oEquip != null)
        {
          ret = ret + Environment.NewLine + Environment.NewLine + "Name: " + oEquip.Instrument;
          ret = ret + Environment.NewLine + "Model: " + oEquip.Model;
          ret = ret + Environment.NewLine + "Serial Number: " + oEquip.SerialNumber;
          oEquip = oEquipment.GetNext();
        }
      }

      ICrewMemberIterator oCrew = survey.CrewMembers;
      if (oCrew.Size > 0)
      {
        // The trailing newline after the header plus the newline before each name leaves a blank
        // line, then one crew name per line.
        ret = ret + Environment.NewLine + Environment.NewLine + "Crew Members:" + Environment.NewLine;
        ICrewMember oMember = oCrew.GetNext();
        while (oMember != null)
        {
          ret = ret + Environment.NewLine + oMember.Name;
          oMember = oCrew.GetNext();
        }
      }

      IWeatherIterator oWeathers = survey.Weather;
      if (oWeathers.Size > 0)
      {
        ret = ret + Environment.NewLine + Environment.NewLine + "Weather:";
        IWeather oWeather = oWeathers.GetNext();
        while (oWeather != null)
        {
          ret = ret + Environment.NewLine + Environment.NewLine + "Date/Time: " + GenUtil.NVL(oWeather.TimeStamp, sNULL);
          ret = ret + Environment.NewLine + "Temperature: " + oWeather.Temperature;
          ret = ret + Environment.NewLine + "Humidity: " + oWeather.Humidity;
          ret = ret + Environment.NewLine + "Pressure: " + oWeather.Pressure;
          ret = ret + Environment.NewLine + "Cloud Cover: " + oWeather.CloudConditions;
          ret = ret + Environment.NewLine + "Wind Speed: " + oWeather.WindSpeed;
          ret = ret + Environment.NewLine + "Wind Direction: " + oWeather.WindDirection;
          oWeather = oWeathers.GetNext();
        }
      }

      // Sections come out in a fixed order: vertical controls, gages, equipment, crew, weather.
      // The caller writes this text to both the Esri and FGDC supplemental-info paths.
      return ret;
    }

    //Get supplemental information from a traverse
    private static string GetSuppInfoTextFromTraverse(ITraverse traverse)
    {
      // Traverse text holds only the comments and the raw horizontal datum and epoch; there is no
      // vertical, gage, equipment, crew or weather content.
      string ret = traverse.Comments;

      ret = ret + Environment.NewLine + Environment.NewLine + "Horizontal Datum: " + traverse.HorizontalDatum;
      ret = ret + Environment.NewLine + "Horizontal Epoch: " + traverse.HorizontalEpoch;

      return ret;
    }
  }
}
