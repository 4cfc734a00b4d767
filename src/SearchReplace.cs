using System;
using System.Windows.Forms;

namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Finds text in the survey editor and, while editing, replaces it.
    /// </summary>
    public partial class SearchReplace : Form
    {
        /// <summary>
        /// The one window. A closed window is disposed, and GetSearchReplace then makes a new one.
        /// </summary>
        static private SearchReplace g_SearchReplace = null;

        /// <summary>
        /// Matches ignore case, as a search in a text editor usually does.
        /// </summary>
        private const StringComparison COMPARISON = StringComparison.OrdinalIgnoreCase;

        static public SearchReplace GetSearchReplace()
        {
            if (g_SearchReplace == null || g_SearchReplace.IsDisposed)
                g_SearchReplace = new SearchReplace();
            return g_SearchReplace;
        }

        public SearchReplace()
        {
            InitializeComponent();
        }

        #region Search and replace

        /// <summary>
        /// Selects the next match after the selection, wrapping once to the start of the text.
        /// Returns false when the text holds no match.
        /// </summary>
        public bool FindNext()
        {
            RichTextBox rtb = TextEditorGUI.GetTextEditorGUI().rtbContents;
            string sFind = txtFind.Text;
            lblStatus.Text = "";
            if (sFind == "")
                return false;

            int start = Math.Min(rtb.SelectionStart + rtb.SelectionLength, rtb.Text.Length);
            int index = rtb.Text.IndexOf(sFind, start, COMPARISON);
            if (index < 0)
                index = rtb.Text.IndexOf(sFind, 0, COMPARISON);
            if (index < 0)
            {
                lblStatus.Text = "\"" + sFind + "\" was not found.";
                return false;
            }
            rtb.Select(index, sFind.Length);
            rtb.ScrollToCaret();
            return true;
        }

        /// <summary>
        /// Replaces the selected match, then finds the next one. Replacing needs edit mode.
        /// </summary>
        public void ReplaceNext()
        {
            if (!CanReplace())
                return;
            RichTextBox rtb = TextEditorGUI.GetTextEditorGUI().rtbContents;
            if (txtFind.Text != "" && string.Equals(rtb.SelectedText, txtFind.Text, COMPARISON))
                rtb.SelectedText = txtReplace.Text;
            FindNext();
        }

        /// <summary>
        /// Replaces every match in the text. Replacing needs edit mode.
        /// </summary>
        public int ReplaceAll()
        {
            if (!CanReplace() || txtFind.Text == "")
                return 0;
            RichTextBox rtb = TextEditorGUI.GetTextEditorGUI().rtbContents;
            string sText = rtb.Text;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int count = 0;
            int last = 0;
            int index = sText.IndexOf(txtFind.Text, 0, COMPARISON);
            while (index >= 0)
            {
                sb.Append(sText, last, index - last).Append(txtReplace.Text);
                last = index + txtFind.Text.Length;
                count++;
                index = sText.IndexOf(txtFind.Text, last, COMPARISON);
            }
            if (count > 0)
                rtb.Text = sb.Append(sText, last, sText.Length - last).ToString();
            lblStatus.Text = count + " replaced.";
            return count;
        }

        private bool CanReplace()
        {
            if (TextEditorUtil.InEditMode)
                return true;
            lblStatus.Text = "Start editing to replace.";
            return false;
        }

        #endregion

        #region Event handlers

        private void cmdFindNext_Click(object sender, EventArgs e)
        {
            FindNext();
        }

        private void cmdReplace_Click(object sender, EventArgs e)
        {
            ReplaceNext();
        }

        private void cmdReplaceAll_Click(object sender, EventArgs e)
        {
            ReplaceAll();
        }

        #endregion
    }
}
