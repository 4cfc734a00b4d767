using System;
using System.Windows.Forms;
using SvyDrv;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Lists the errors found while reading survey files: one tree node a file, a child node an error.
    /// </summary>
    public partial class ErrorLogWindow : Form
    {
        /// <summary>
        /// The one window. A closed window is disposed, and GetErrorLogWindow then makes a new one.
        /// </summary>
        static private ErrorLogWindow g_ErrorLogWindow = null;

        static public ErrorLogWindow GetErrorLogWindow()
        {
            if (g_ErrorLogWindow == null || g_ErrorLogWindow.IsDisposed)
                g_ErrorLogWindow = new ErrorLogWindow();
            return g_ErrorLogWindow;
        }

        public ErrorLogWindow()
        {
            InitializeComponent();
        }

        #region Errors

        /// <summary>
        /// Adds "Line N: message" under the file's node, the message alone for line 0, and shows the
        /// window without waiting for it.
        /// </summary>
        public void AddError(string sFileName, string sMessage, int lineNumber)
        {
            TreeNode pFileNode = FindFileNode(sFileName);
            if (pFileNode == null)
            {
                pFileNode = tvErrors.Nodes.Add(FileKey(sFileName), sFileName);
            }
            string sText = lineNumber == 0 ? sMessage : "Line " + lineNumber + ": " + sMessage;
            pFileNode.Nodes.Add(sText);
            pFileNode.Expand();
            if (!Visible)
                Show();
        }

        /// <summary>
        /// Replaces the file's earlier errors with the ones in the queue.
        /// </summary>
        public void PullErrors(ISurveyErrorQueue pErrors, string sFileName)
        {
            RemoveSurveyFileFromErrorTreeGUI(sFileName);
            pErrors.Initialize();
            ISurveyError pError = pErrors.GetNext();
            while (pError != null)
            {
                AddError(sFileName, pError.Description, pError.LineNumber);
                pError = pErrors.GetNext();
            }
        }

        /// <summary>
        /// Drops the file's node and its errors.
        /// </summary>
        public void RemoveSurveyFileFromErrorTreeGUI(string sFileName)
        {
            TreeNode pFileNode = FindFileNode(sFileName);
            if (pFileNode != null)
                pFileNode.Remove();
        }

        /// <summary>
        /// The file's node, whichever separator its path was written with.
        /// </summary>
        private TreeNode FindFileNode(string sFileName)
        {
            TreeNode[] nodes = tvErrors.Nodes.Find(FileKey(sFileName), false);
            return nodes.Length == 0 ? null : nodes[0];
        }

        private static string FileKey(string sFileName)
        {
            return (sFileName ?? "").Replace('\\', '/');
        }

        #endregion
    }
}
