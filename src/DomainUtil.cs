/*
 * Returns the value that one shared SurveyValueDomain object holds for a record type and key; if
 * the lookup throws, logs an invalid-value error against SurveyFilesUtil.g_lastFileName and
 * returns null.
 */
using System;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
  public static class DomainUtil
  {
    static SurveyValueDomain g_surveyValueDomain = new SurveyValueDomainClass();

    public static string LookupDomain(string strRecordType, string strKey)
    {
      try
      {
        return g_surveyValueDomain.LookupValue(strRecordType, strKey);
      }
      catch
      {
        string strError = "Attribute " + strRecordType + " has invalid value \"" + strKey + "\"";
        ErrorLogWindow.GetErrorLogWindow().AddError(SurveyFilesUtil.g_lastFileName, strError, 0);
      }
      return null;
    }

  }
}
