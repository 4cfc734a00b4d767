/*
 * Recognises survey, traverse and metadata files by their trailing extension, and opens survey and
 * traverse files through the SvyDrv survey factory. The open methods record the path in
 * g_lastFileName before calling the factory. They pass any exception to ErrorHandlingUtil and
 * return null. On success they hand the opened object's error queue to the shared error log window
 * under the file's path.
 */
using System;
using SvyDrv;
using System.Windows.Forms;

namespace SurveyDrivers_ArcGIS
{
    public static class SurveyFilesUtil
    {
        private const string EM_FILE_EXTENSION = ".em";
        private const string EM_FILE_EXTENSION_2 = ".cl";
        private const string LMN830_FILE_EXTENSION = ".830";
        private const string PRO_FILE_EXTENSION = ".pro";
        private const string MVN_TRAVERSE_FILE_EXTENSION_83 = ".83";
        private const string MVN_TRAVERSE_FILE_EXTENSION_27 = ".27";
        private const string EM_BASELINE_FILE_EXTENSION = ".bl";

        /// <summary>
        /// Set to the path being opened before the factory call, so it holds the path even when
        /// opening fails.
        /// </summary>
        public static string g_lastFileName;

        /// <summary>
        /// Returns the last characters of the string, or "" if it is shorter than requested. For
        /// example, Right("x.em", 3) is ".em" and Right("em", 3) is "".
        /// </summary>
        private static string Right(string original, int numberCharacters)
        {
            if (numberCharacters > original.Length)
                return "";
            else
                return original.Substring(original.Length - numberCharacters);
        }

        /// <summary>
        /// Compares only the lowered tail, so "SITE.PRO" matches. It does not check that the file
        /// exists. All three traverse extensions also count as survey files here.
        /// </summary>
        public static bool IsValidSurveyFile(string strFilePath)
        {
            return ((Right(strFilePath, EM_FILE_EXTENSION.Length).ToLower() == EM_FILE_EXTENSION) ||
                    (Right(strFilePath, EM_FILE_EXTENSION_2.Length).ToLower() == EM_FILE_EXTENSION_2) ||
                    (Right(strFilePath, LMN830_FILE_EXTENSION.Length).ToLower() == LMN830_FILE_EXTENSION) ||
                    (Right(strFilePath, PRO_FILE_EXTENSION.Length).ToLower() == PRO_FILE_EXTENSION) ||
                    (Right(strFilePath, MVN_TRAVERSE_FILE_EXTENSION_83.Length).ToLower() == MVN_TRAVERSE_FILE_EXTENSION_83) ||
                    (Right(strFilePath, MVN_TRAVERSE_FILE_EXTENSION_27.Length).ToLower() == MVN_TRAVERSE_FILE_EXTENSION_27) ||
                    (Right(strFilePath, EM_BASELINE_FILE_EXTENSION.Length).ToLower() == EM_BASELINE_FILE_EXTENSION));
        }

        /// <summary>
        /// Accepts the .83, .27 and .bl endings, the subset of survey extensions that are opened as
        /// traverses.
        /// </summary>
        public static bool IsValidTraverseFile(string strFilePath)
        {
            return ((Right(strFilePath, MVN_TRAVERSE_FILE_EXTENSION_83.Length).ToLower() == MVN_TRAVERSE_FILE_EXTENSION_83) ||
                    (Right(strFilePath, MVN_TRAVERSE_FILE_EXTENSION_27.Length).ToLower() == MVN_TRAVERSE_FILE_EXTENSION_27) ||
                    (Right(strFilePath, EM_BASELINE_FILE_EXTENSION.Length).ToLower() == EM_BASELINE_FILE_EXTENSION));
        }

        /// <summary>
        /// Unlike the other checks, this one also requires the file to exist on disk.
        /// </summary>
        public static bool IsValidSurveyMetadataFile(string strFilePath)
        {
            const string METADATA_FILE_EXTENSION = ".xml";

            String strExtension = Right(strFilePath, METADATA_FILE_EXTENSION.Length).ToLower();
            return (
                (System.IO.File.Exists(strFilePath)) &&
                (strExtension == METADATA_FILE_EXTENSION));
        }

        public static SvyDrv.ISurvey GetSurveyFile(string strFilePath)
        {
            ISurvey pSurvey = null;

            SvyDrv.SurveyFactory pSurveyFactory = null;

            try
            {
                pSurveyFactory = new SvyDrv.SurveyFactoryClass();
                g_lastFileName = strFilePath;
                pSurvey = (SvyDrv.ISurvey)pSurveyFactory.OpenSurveyFile(strFilePath);

            }
            catch (Exception e)
            {
                // Nulling here makes the finally block skip error pulling and makes the caller
                // receive null.
                pSurvey = null;
                ErrorHandlingUtil.HandleError(e);
            }
            finally
            {
                // This runs after the catch on both paths. The survey's error queue is pulled only
                // when the file actually opened.
                if (pSurvey != null)
                {
                    ISurveyErrorQueue pSvyQueue = pSurvey.Errors;
                    ErrorLogWindow.GetErrorLogWindow().PullErrors(pSvyQueue, strFilePath);
                }
            }
            return pSurvey;
        }

        public static SvyDrv.ITraverse GetTraverseFile(string strFilePath)
        {
            // The factory is created outside the try block, so a failure here reaches the caller
            // instead of ErrorHandlingUtil.
            SvyDrv.SurveyFactory pSurveyFactory = new SvyDrv.SurveyFactoryClass();
            g_lastFileName = strFilePath;
            ITraverse pTraverse = null;

            try
            {
                pTraverse = pSurveyFactory.OpenTraverseFile(strFilePath);
            }
            catch (Exception e)
            {
                pTraverse = null;
                ErrorHandlingUtil.HandleError(e);
            }
            finally
            {
                //write out the errors
                if (pTraverse != null)
                {
                    ISurveyErrorQueue pSvyQueue = pTraverse.Errors;
                    ErrorLogWindow.GetErrorLogWindow().PullErrors(pSvyQueue, strFilePath);
                }
            }
            return pTraverse;
        }
    }
}
