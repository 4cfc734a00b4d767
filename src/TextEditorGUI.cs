/*
 * User control hosting the survey text viewer. Button clicks and Ctrl+H forward to TextEditorUtil,
 * and the status strip shows the caret's one-based line.
 */
using System;
using System.Windows.Forms;

namespace SurveyDrivers_ArcGIS
{
    public partial class TextEditorGUI : UserControl
    {
        /// <summary>
        /// A shared instance that GetTextEditorGUI creates on demand. Each constructor call
        /// overwrites it, so the most recently built control wins.
        /// </summary>
        static private TextEditorGUI g_TextEditorGUI=null;
        
        static public TextEditorGUI GetTextEditorGUI()
        {
            if (g_TextEditorGUI == null)
            {
                g_TextEditorGUI = new TextEditorGUI();
                
            }
            return g_TextEditorGUI;
        }

        public TextEditorGUI()
        {
            InitializeComponent();
            g_TextEditorGUI = this;
        }

        private void cmdStartEditing_Click(object sender, EventArgs e)
        {
            TextEditorUtil.StartEditing();
        }

        private void cmdStopEditing_Click(object sender, EventArgs e)
        {
            TextEditorUtil.StopEditing(true);
        }

        private void cmdSaveEdits_Click(object sender, EventArgs e)
        {
            TextEditorUtil.SaveEdits();
        }

        private void cmdSearchReplace_Click(object sender, EventArgs e)
        {
            TextEditorUtil.ShowSearchAndReplace();
        }

        private void rtbContents_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes the modifier keys, so only exactly Ctrl+H matches; Ctrl+Shift+H
            // does not.
            if (e.KeyData == (Keys.H | Keys.Control))
                TextEditorUtil.ShowSearchAndReplace();
        }

        private void rtbContents_SelectionChanged(object sender, EventArgs e)
        {
            int selectionStart = rtbContents.SelectionStart;
            // GetLineFromCharIndex is zero-based, so the caret on the first line shows "Line
            // number: 1".
            int lineNumber = rtbContents.GetLineFromCharIndex(selectionStart)+1;   
            tsslLineNumber.Text = "Line number: " + lineNumber;
        }

        private void TextEditorGUI_MouseEnter(object sender, EventArgs e)
        {
            // Mouse entry and exit on both the control and the text box trigger a repaint.
            Refresh();
        }

        private void TextEditorGUI_MouseLeave(object sender, EventArgs e)
        {
            Refresh();
        }

        private void rtbContents_MouseEnter(object sender, EventArgs e)
        {
            Refresh();
        }

        private void rtbContents_MouseLeave(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
