/*
 * The tests drive the survey text editor through the ArcCatalog tab, ArcMap's dockable window, the
 * extension and the command, and then test its save and replace rules. Each body runs inside Run
 * on the UI thread through Ui.Run. Run returns a list of strings that the tests match against the
 * message boxes raised, and those boxes get the DialogResult passed to Run. The editor is one
 * shared instance from TextEditorGUI.GetTextEditorGUI, and TextEditorUtil holds its file name and
 * edit mode. That state would carry from test to test without Run's cleanup. Survey files are
 * written into a SurveyFolder that each test disposes at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcCatalog;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// The ArcCatalog "Text" tab, the shared text editor with its search and replace
    /// window, the ArcMap extension and the ArcMap command; then the editor's rules. Every test leaves
    /// editing stopped and the editor out of any host window.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Four lines with two POINT records and one XS-1. The search tests count on this: "point"
        /// matches twice, so ReplaceAll reports 2, and "XS-1" matches once.
        /// </summary>
        private const string SURVEY = "SURVEY title=\"Editor\" projection=1702 hdatum=NAD83 units=USFT\n" +
            "XSECTION station=1000 altname=XS-1\n" +
            "POINT id=1 x=3300000 y=500100 z=8.1 station=0\n" +
            "POINT id=2 x=3300100 y=500100 z=-4.2 station=100\n";

        #region ArcCatalog's "Text" tab

        [Fact]
        public void TextTabFollowsTheSelectionWhileActive()
        {
            // The folder and the files written into it are disposed when the test ends.
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SURVEY);
                string sTraverse = folder.Write("b.83", SurveyFolder.TRAVERSE);
                string sNotes = folder.Write("notes.txt", "notes");
                Run(() =>
                {
                    GxApplicationClass pApplication = new GxApplicationClass();
                    GxCatalogClass pCatalog = (GxCatalogClass)pApplication.Catalog;
                    GxSelectionClass pSelection = (GxSelectionClass)pApplication.Selection;
                    SvyViewSourceTab pTab = new SvyViewSourceTab();
                    TextEditorGUI pEditor = TextEditorGUI.GetTextEditorGUI();
                    // The tab applies to the .em survey file. The check against the traverse file
                    // comes only after deactivation.
                    Assert.True(pTab.Applies(pCatalog.GetObjectFromFullName(sSurvey)));

                    // The host shows the tab's window in its own, as ArcCatalog does.
                    pTab.Activate(pApplication, pCatalog);
                    // The tab's window handle is wrapped as a Control and placed in a visible
                    // Form, so the editor's Visible reflects the tab being shown.
                    Form pTabWindow = new Form();
                    pTabWindow.Controls.Add(Control.FromHandle(new IntPtr(pTab.hWnd)));
                    pTabWindow.Show();
                    // While the tab is active, selecting a survey file loads it into the shared
                    // editor and records its full path.
                    pSelection.Select(pCatalog.GetObjectFromFullName(sSurvey));
                    Assert.Equal(sSurvey, TextEditorUtil.FileName);
                    Assert.Equal(SURVEY, pEditor.rtbContents.Text);
                    Assert.True(pEditor.Visible);

                    // Selecting a plain text file hides the editor instead of loading it.
                    pSelection.Select(pCatalog.GetObjectFromFullName(sNotes));
                    Assert.False(pEditor.Visible);

                    // Once the tab is deactivated, selecting a survey file no longer loads it, and
                    // the file name reads empty.
                    pTab.Deactivate();
                    pSelection.Select(pCatalog.GetObjectFromFullName(sTraverse));
                    Assert.Equal("", TextEditorUtil.FileName);
                    Assert.False(pEditor.Visible);
                });
            }
        }

        #endregion

        #region The text editor

        [Fact]
        public void EditorEditsSavesShowsLineAndSearchesAndReplaces()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SURVEY);
                List<string> boxes = Run(() =>
                {
                    // ArcMap's dockable window shows the editor, as the ArcMap command has it shown.
                    EditorWindow(new MxApplicationClass()).Show(true);
                    TextEditorGUI pEditor = TextEditorGUI.GetTextEditorGUI();
                    // Loading leaves the text read-only until StartEditing is called.
                    TextEditorUtil.LoadSurveyFileIntoTextViewer(sSurvey);
                    TextEditorUtil.StartEditing();
                    Assert.True(TextEditorUtil.InEditMode);
                    Assert.False(pEditor.rtbContents.ReadOnly);
                    // A line wider than the editor is saved whole, not cut where the editor wraps it.
                    string sWide = SURVEY.Replace("Editor", "Editor " + new string('W', 300));
                    pEditor.rtbContents.Text = sWide;
                    Assert.True(TextEditorUtil.SaveEdits());
                    Assert.Equal(sWide, File.ReadAllText(sSurvey));

                    // A second save over the first shows that each save rewrites the file with the
                    // current text.
                    pEditor.rtbContents.Text = SURVEY.Replace("XS-1", "XS-9");
                    Assert.True(TextEditorUtil.SaveEdits());
                    Assert.Equal(SURVEY.Replace("XS-1", "XS-9"), File.ReadAllText(sSurvey));

                    // The status line follows the caret, here to the start of the fourth line.
                    pEditor.rtbContents.Select(SURVEY.IndexOf("POINT id=2"), 0);
                    Assert.Equal("Line number: 4", pEditor.tsslLineNumber.Text);

                    // Ctrl+H's window: the match at the caret, then the next one, wrapping to the first.
                    TextEditorUtil.ShowSearchAndReplace();
                    SearchReplace pSearch = SearchReplace.GetSearchReplace();
                    Assert.True(pSearch.Visible);
                    pSearch.txtFind.Text = "point";
                    Assert.True(pSearch.FindNext());
                    Assert.Equal(SURVEY.IndexOf("POINT id=2"), pEditor.rtbContents.SelectionStart);
                    Assert.True(pSearch.FindNext());
                    Assert.Equal(SURVEY.IndexOf("POINT id=1"), pEditor.rtbContents.SelectionStart);
                    Assert.Equal("POINT", pEditor.rtbContents.SelectedText);

                    pSearch.txtReplace.Text = "SHOT";
                    // The return value is the number of replacements, one for each of the two
                    // POINT records.
                    Assert.Equal(2, pSearch.ReplaceAll());
                    Assert.Equal(SURVEY.Replace("XS-1", "XS-9").Replace("POINT", "SHOT"), pEditor.rtbContents.Text);
                    // The text is saved before stopping, so stopping finds nothing changed and
                    // raises no box. This is why the list checked below is empty.
                    Assert.True(TextEditorUtil.SaveEdits());
                    pSearch.Close();

                    TextEditorUtil.StopEditing(false);
                    Assert.False(TextEditorUtil.InEditMode);
                    Assert.True(pEditor.rtbContents.ReadOnly);
                });
                Assert.Empty(boxes);
                // The file keeps the last saved text after Run has stopped editing and detached
                // the editor.
                Assert.Equal(SURVEY.Replace("XS-1", "XS-9").Replace("POINT", "SHOT"), File.ReadAllText(sSurvey));
            }
        }

        #endregion

        #region The ArcMap extension

        [Fact]
        public void ExtensionAddsCommandOnceAndClosingEndsEditing()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SURVEY);
                List<string> boxes = Run(() =>
                {
                    MxApplicationClass pApplication = StartArcMap();
                    MxDocumentClass pDocument = (MxDocumentClass)pApplication.Document;
                    pDocument.New();
                    // Opening the document after New still leaves a single command on the menu, so
                    // the extension adds it only once.
                    pDocument.Open();
                    CommandItemClass pItem = Assert.Single(ContextMenu(pApplication).Items);
                    Assert.Equal("Edit Survey File (SELLANO Survey Drivers)", pItem.Caption);
                    // Group marks the command as starting a group on the context menu.
                    Assert.True(pItem.Group);

                    TextEditorUtil.LoadSurveyFileIntoTextViewer(sSurvey);
                    TextEditorUtil.StartEditing();
                    TextEditorGUI.GetTextEditorGUI().rtbContents.Text = "changed";
                    // Closing with changed text asks to save. The No answer given to Run discards
                    // the text, Close returns false, and edit mode ends.
                    Assert.False(pDocument.Close());
                    Assert.False(TextEditorUtil.InEditMode);
                }, DialogResult.No);
                Assert.Equal("Stop Editing: Do you wish to save your edits?", boxes[0]);
                // Answering No left the file as written.
                Assert.Equal(SURVEY, File.ReadAllText(sSurvey));
            }
        }

        #endregion

        #region The ArcMap command

        [Fact]
        public void CommandIsForSurveyLayersAndOpensTheEditorOnTheFile()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                folder.Write("a.em", SURVEY);
                Run(() =>
                {
                    MxApplicationClass pApplication = StartArcMap();
                    MxDocumentClass pDocument = (MxDocumentClass)pApplication.Document;
                    pDocument.New();
                    CommandItemClass pItem = Assert.Single(ContextMenu(pApplication).Items);
                    // With no layer selected, and then with a shapefile layer, the command stays
                    // disabled. It enables only for a layer on a survey class.
                    Assert.False(pItem.Enabled);
                    pDocument.CurrentContentsView.SelectedItem = Layer(folder.Path, "roads.shp", "roads");
                    Assert.False(pItem.Enabled);

                    // The class name is taken from the plug-in's own dataset, so the layer matches
                    // what the command checks for.
                    string sClass = Plugin.OpenDataset(folder.Path, "a.em").get_ClassName(0);
                    pDocument.CurrentContentsView.SelectedItem = Layer(folder.Path, "a.em", sClass);
                    Assert.True(pItem.Enabled);
                    pItem.Execute();

                    Assert.True(EditorWindow(pApplication).IsVisible());
                    // The command joins the workspace's folder and the file name with a backslash.
                    Assert.Equal(folder.Path + "\\a.em", TextEditorUtil.FileName);
                    Assert.Equal(SURVEY, TextEditorGUI.GetTextEditorGUI().rtbContents.Text);
                });
            }
        }

        #endregion

        #region Rules

        /// <summary>
        /// Stopping with changed text asks to save: Yes writes the file, No leaves it and says so.
        /// Unchanged text stops without asking.
        /// </summary>
        [Fact]
        public void StoppingAsksToSaveOnlyChangedText()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SURVEY);
                // Text set to its original value counts as unchanged, so no box is raised.
                Assert.Empty(Run(() => EditAndStop(sSurvey, SURVEY)));

                // Answering No brings a second box saying the changes are discarded. The editor
                // then shows the file's text again.
                Assert.Equal(new[] { "Stop Editing: Do you wish to save your edits?", ": Your changes will be discarded." },
                    Run(() =>
                    {
                        EditAndStop(sSurvey, "discarded");
                        Assert.Equal(SURVEY, TextEditorGUI.GetTextEditorGUI().rtbContents.Text);
                    }, DialogResult.No));
                Assert.Equal(SURVEY, File.ReadAllText(sSurvey));

                // Answering Yes raises only the save prompt and writes the new text to the file.
                Assert.Equal(new[] { "Stop Editing: Do you wish to save your edits?" },
                    Run(() => EditAndStop(sSurvey, "saved"), DialogResult.Yes));
                Assert.Equal("saved", File.ReadAllText(sSurvey));
            }
        }

        /// <summary>
        /// Replace and Replace All leave the text alone outside edit mode and replace inside it.
        /// </summary>
        [Fact]
        public void ReplacingNeedsEditMode()
        {
            using (SurveyFolder folder = new SurveyFolder())
            {
                string sSurvey = folder.Write("a.em", SURVEY);
                Run(() =>
                {
                    new GxApplicationClass();
                    RichTextBox pText = TextEditorGUI.GetTextEditorGUI().rtbContents;
                    TextEditorUtil.LoadSurveyFileIntoTextViewer(sSurvey);
                    SearchReplace pSearch = SearchReplace.GetSearchReplace();
                    pSearch.txtFind.Text = "XS-1";
                    pSearch.txtReplace.Text = "XS-2";
                    Assert.True(pSearch.FindNext());
                    pSearch.ReplaceNext();
                    // Outside edit mode, ReplaceNext changes nothing and ReplaceAll returns 0. The
                    // status label asks the user to start editing.
                    Assert.Equal(0, pSearch.ReplaceAll());
                    Assert.Equal(SURVEY, pText.Text);
                    Assert.Equal("Start editing to replace.", pSearch.lblStatus.Text);

                    TextEditorUtil.StartEditing();
                    // The match selected by FindNext is still selected, so this ReplaceNext
                    // replaces it once edit mode is on.
                    pSearch.ReplaceNext();
                    Assert.Equal(SURVEY.Replace("XS-1", "XS-2"), pText.Text);
                    TextEditorUtil.StopEditing(false);
                }, DialogResult.No);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the body on the UI thread; afterwards, even when the body fails, stops editing and
        /// hides the window that shows the shared editor, taking the editor out for the next host.
        /// </summary>
        private static List<string> Run(Action body, DialogResult answer = DialogResult.OK)
        {
            // The cleanup in finally runs even when an assertion in the body throws. This keeps
            // later tests from inheriting edit mode or a host window.
            return Ui.Run(() =>
            {
                try
                {
                    body();
                }
                finally
                {
                    // Stopping with false here raises no prompt when nothing changed. Bodies that
                    // leave changed text pass an answer to Run for the prompt.
                    TextEditorUtil.StopEditing(false);
                    TextEditorGUI pEditor = TextEditorGUI.GetTextEditorGUI();
                    // The editor is removed from its host's controls so the next test's host can
                    // add it. A null parent means no host was used.
                    Control pHost = pEditor.Parent;
                    if (pHost != null)
                    {
                        pHost.Hide();
                        pHost.Controls.Remove(pEditor);
                    }
                }
            }, answer);
        }

        /// <summary>
        /// ArcMap with the plug-in's extension started.
        /// </summary>
        private static MxApplicationClass StartArcMap()
        {
            // Starting the extension by its ProgID is what puts the command on the feature-layer
            // context menu.
            MxApplicationClass pApplication = new MxApplicationClass();
            UID pExtensionID = new UIDClass();
            pExtensionID.Value = "SurveyDrivers_ArcGIS.ArcMapExtensionSurveyDrivers";
            pApplication.StartExtension(pExtensionID);
            return pApplication;
        }

        /// <summary>
        /// The survey editor's dockable window, as the command asks for it.
        /// </summary>
        private static IDockableWindow EditorWindow(MxApplicationClass pApplication)
        {
            UID pWindowID = new UIDClass();
            // The window's GUID comes from the command class, so this finds the same window the
            // command shows.
            pWindowID.Value = CommandShowSurveyDriversEditor.DockableWindowGuid;
            return pApplication.GetDockableWindow(pWindowID);
        }

        private static CommandBarClass ContextMenu(MxApplicationClass pApplication)
        {
            // The context menu is found in the document's command bars by its identifier, and the
            // result is cast so the tests can read its Items.
            return (CommandBarClass)pApplication.Document.CommandBars.Find(MxApplicationClass.FeatureLayerContextMenu, false, false);
        }

        private static IFeatureLayer Layer(string folder, string datasetName, string className)
        {
            IFeatureLayer pLayer = new FeatureLayerClass();
            // The layer's feature class is a plug-in class on a workspace over the given folder.
            // For the shapefile case, no file with that name is written.
            pLayer.FeatureClass = new PlugInFeatureClass(new PlugInWorkspace(folder), datasetName, className);
            return pLayer;
        }

        /// <summary>
        /// Loads the file, edits it to the given text and stops editing.
        /// </summary>
        private static void EditAndStop(string sFile, string text)
        {
            // An ArcCatalog application is created before loading, as the replace test does.
            new GxApplicationClass();
            TextEditorUtil.LoadSurveyFileIntoTextViewer(sFile);
            TextEditorUtil.StartEditing();
            TextEditorGUI.GetTextEditorGUI().rtbContents.Text = text;
            // StopEditing(false) raises the save prompt only when the text differs from the file.
            // The answer given to Run decides what happens.
            TextEditorUtil.StopEditing(false);
            Assert.False(TextEditorUtil.InEditMode);
        }

        #endregion
    }
}
