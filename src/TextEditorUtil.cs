/*
 * Holds the state of the single survey text editor: the open file, whether editing is on, and the
 * text last read or saved. LoadSurveyFileIntoTextViewer first ends any edit session, prompting to
 * save, then loads the new file or hides the editor. StartEditing and StopEditing switch the text
 * box between editable and read-only and toggle the buttons. PromptToSaveEdits compares the
 * current text with the saved baseline and either saves or restores that baseline. SaveEdits
 * writes the text to disk and then advances the baseline.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;

namespace SurveyDrivers_ArcGIS
{
    public static class TextEditorUtil
    {
        /// <summary>
        /// "" means no valid file is loaded.
        /// </summary>
        private static string m_sFileName = "";
        private static bool m_InEditMode = false;
        /// <summary>
        /// The text last read or saved, used to detect unsaved changes.
        /// </summary>
        private static string m_sOldFileContents = "";

        public static void StartEditing()
        {
            m_InEditMode = true;
            TextEditorGUI editor = TextEditorGUI.GetTextEditorGUI();
            editor.rtbContents.ReadOnly = false;
            // The green background marks edit mode; StopEditing restores white.
            editor.rtbContents.BackColor = Color.PaleGreen;
            editor.cmdStartEditing.Enabled = false;
            editor.cmdStopEditing.Enabled = true;
            editor.cmdSaveEdits.Enabled = true;
        }

        public static void StopEditing(bool bRefreshCatalog)
        {
            // Stopping when not editing does nothing: there is no prompt and no catalog refresh.
            if (!m_InEditMode)
                return;

            // The prompt must run while m_InEditMode is still true, because PromptToSaveEdits
            // returns early otherwise.
            PromptToSaveEdits();
            m_InEditMode = false;
            TextEditorGUI editor = TextEditorGUI.GetTextEditorGUI();
            editor.rtbContents.ReadOnly = true;
            editor.rtbContents.BackColor = Color.White;
            editor.cmdStopEditing.Enabled = false;
            editor.cmdStartEditing.Enabled = true;
            editor.cmdSaveEdits.Enabled = false;

            IApplication pApplication = GenUtil.GetAppRef();
            // Only ArcCatalog refreshes its survey view, and only when the caller asks for it.
            if (pApplication.Name == "ArcCatalog" && bRefreshCatalog == true)
                SvyViewSourceTab.RefreshSurvey();
        }

        public static bool SaveEdits()
        {
            ESRI.ArcGIS.Framework.MouseCursor cursor = new ESRI.ArcGIS.Framework.MouseCursorClass();
            cursor.SetCursor(2);
            string sFileContents = TextEditorGUI.GetTextEditorGUI().rtbContents.Text;
            try
            {
                // Overwrites the whole file with the editor text.
                System.IO.File.WriteAllText(m_sFileName, sFileContents);
            }
            catch (System.Exception e)
            {
                ErrorHandlingUtil.HandleError(e);
                System.Windows.Forms.MessageBox.Show("Save was unsuccessful.");
                return false;
            }
            // The baseline moves only after a successful write, so after a failed save the text
            // still counts as unsaved.
            m_sOldFileContents = sFileContents;
            return true;
        }

        public static void ShowSearchAndReplace()
        {
            SearchReplace searchBox = SearchReplace.GetSearchReplace();
            searchBox.Show(GenUtil.GetAppWinRef());
        }

        public static bool InEditMode
        {
            get
            {
                return m_InEditMode;
            }
        }

        public static string FileName
        {
            get { return m_sFileName; }
        }

        public static void LoadSurveyFileIntoTextViewer(string FileName)
        {
            // Ends editing on the previous file first, which may prompt to save it.
            StopEditing(true);
            m_sFileName = FileName;
            if (!SurveyFilesUtil.IsValidSurveyFile(m_sFileName))
                m_sFileName = "";
            TextEditorGUI.GetTextEditorGUI().lblFileName.Text = System.IO.Path.GetFileName(m_sFileName);
            // The text box is cleared before reading, so a failed read leaves it empty.
            TextEditorGUI.GetTextEditorGUI().rtbContents.Text = "";
            if (m_sFileName == "")
            {
                DisableEditor();
                return;
            }

            try
            {
                string sFileText = System.IO.File.ReadAllText(m_sFileName);
                TextEditorGUI.GetTextEditorGUI().rtbContents.Text = sFileText;
                m_sOldFileContents = sFileText;
            }
            catch (System.Exception e)
            {
                ErrorHandlingUtil.HandleError(e);
                // After a failed read the baseline is empty, matching the cleared text box.
                m_sOldFileContents = "";
                DisableEditor();
                return;
            }
            EnableEditor();
        }

        private static void DisableEditor()
        {
            TextEditorGUI.GetTextEditorGUI().Visible = false;
        }

        private static void EnableEditor()
        {
            TextEditorGUI.GetTextEditorGUI().Visible = true;
        }

        private static void PromptToSaveEdits()
        {
            if (!m_InEditMode)
                return;
            string sOldFileContents = m_sOldFileContents;
            string sNewFileContents = TextEditorGUI.GetTextEditorGUI().rtbContents.Text;
            // Unchanged text needs no prompt and keeps the text as it is.
            if (sOldFileContents == sNewFileContents)
                return;

            string message = @"Do you wish to save your edits?";
            string caption = "Stop Editing";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result;
            result = MessageBox.Show(message, caption, buttons);
            if (result == DialogResult.Yes)
            {
                // User requested saving of edits.
                bool bResult = SaveEdits();
                // A failed save leaves the baseline unchanged, so the edits are discarded by the
                // restore below.
                if (!bResult)
                    MessageBox.Show("Failed to save your edits. Your changes will be discarded.");
            }
            else
            {
                // Discard changes.
                MessageBox.Show("Your changes will be discarded.");
            }
            // Discarded edits leave the editor too; after a save the text is already the baseline.
            TextEditorGUI.GetTextEditorGUI().rtbContents.Text = m_sOldFileContents;
        }
    }
}
