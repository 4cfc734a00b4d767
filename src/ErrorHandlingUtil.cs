/*
 * Reports an unexpected exception in a message box whose body is the exception's full ToString
 * text, including its type, message and stack trace.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    public static class ErrorHandlingUtil
    {
        public static void HandleError(Exception pException)
        {
            MessageBox.Show("Oops, that wasn't supposed to happen. " + Environment.NewLine + Environment.NewLine +
                pException.ToString(), "An unexpected error has occurred in Survey Drivers.");
        }
    }
}
