// The example host: each command creates the plug-in's classes as ArcCatalog or ArcMap does and prints
// what comes back. While a window that the plug-in opened is shown, it runs the message loop.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcCatalog;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using SurveyDrivers_ArcGIS;

namespace SurveyHost
{
    /// <summary>
    /// Command-line host that drives the plug-in's classes through the interfaces ArcCatalog and
    /// ArcMap use. It writes what they return to standard output, then keeps any window the plug-in
    /// showed alive until that window closes or the time limit passes.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed to standard error when no case in Main matches the command line. Query also uses
        /// it as the message of the exception it throws for an unknown option, which Main then
        /// prints after "SurveyHost: ".
        /// </summary>
        private const string USAGE =
            "Usage: SurveyHost [--seconds N] COMMAND ...\n" +
            "  catalog FOLDER\n" +
            "  query FOLDER DATASET CLASS (--envelope XMIN YMIN XMAX YMAX | --oid N)\n" +
            "  metadata FOLDER DATASET\n" +
            "  copy FOLDER DATASET TOFOLDER NAME\n" +
            "  rename FOLDER DATASET NAME\n" +
            "  delete FOLDER DATASET\n" +
            "  view FILE\n" +
            "  arcmap FILE\n" +
            "--seconds N closes the plug-in's windows after N seconds (for runs under Xvfb).";

        /// <summary>
        /// Seconds after which open windows are closed; 0 waits for the user.
        /// </summary>
        private static double m_seconds = 0;

        /// <summary>
        /// The Windows Forms windows that View and ArcMap show need the main thread to be a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // The default culture for new threads and the running thread's culture are both set to
            // invariant. Numbers are then parsed and printed with '.' as the decimal separator
            // whatever the machine's locale. Setting only the default would leave this
            // already-running thread unchanged.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // --seconds is recognised only as the very first argument. It is stripped so the
            // command always sits at args[0]; for example "--seconds 5 view a.txt" becomes "view
            // a.txt" with m_seconds 5.
            if (args.Length >= 2 && args[0] == "--seconds")
            {
                m_seconds = double.Parse(args[1], CultureInfo.InvariantCulture);
                args = args.Skip(2).ToArray();
            }
            try
            {
                // No arguments map to "", which matches no case. Each when clause checks the exact
                // argument count, so a known command with the wrong count also reaches default and
                // returns 2. Query only needs at least six arguments here because it checks its
                // exact count itself.
                switch (args.Length == 0 ? "" : args[0])
                {
                    // Folder and file arguments are made absolute; dataset, class and new names
                    // pass through unchanged. Rename and delete pass null as the destination
                    // folder, which FileOperation drops when listing folders.
                    case "catalog" when args.Length == 2: Catalog(Path.GetFullPath(args[1])); break;
                    case "query" when args.Length >= 6: Query(args); break;
                    case "metadata" when args.Length == 3: Metadata(Path.GetFullPath(args[1]), args[2]); break;
                    case "copy" when args.Length == 5: FileOperation(args[0], Path.GetFullPath(args[1]), args[2], Path.GetFullPath(args[3]), args[4]); break;
                    case "rename" when args.Length == 4: FileOperation(args[0], Path.GetFullPath(args[1]), args[2], null, args[3]); break;
                    case "delete" when args.Length == 3: FileOperation(args[0], Path.GetFullPath(args[1]), args[2], null, null); break;
                    case "view" when args.Length == 2: View(Path.GetFullPath(args[1])); break;
                    case "arcmap" when args.Length == 2: ArcMap(Path.GetFullPath(args[1])); break;
                    default: Console.Error.WriteLine(USAGE); return 2;
                }
                // Reached only after a command succeeded. A command that showed no window returns
                // at once, because no form is visible.
                RunWhileWindowsOpen();
                return 0;
            }
            catch (Exception e)
            {
                // Any exception from a command ends the run with exit code 1 and its message, and
                // open windows are not waited for.
                Console.Error.WriteLine("SurveyHost: " + e.Message);
                return 1;
            }
        }

        #region ArcCatalog

        /// <summary>
        /// ArcCatalog opens a folder: the factory helper decides, the workspace lists its datasets, and
        /// each dataset's classes and features are read.
        /// </summary>
        private static void Catalog(string sFolder)
        {
            new GxApplicationClass();
            IPlugInWorkspaceFactoryHelper pFactory = new SvyWorkspaceFactoryHelper();
            // ContainsWorkspace and GetWorkspaceString each get their own listing. Only the list
            // handed to GetWorkspaceString is walked afterwards, to print which names it still
            // holds.
            Console.WriteLine("ContainsWorkspace: " + pFactory.ContainsWorkspace(sFolder, ListFolder(sFolder)));
            Console.WriteLine("IsWorkspace: " + pFactory.IsWorkspace(sFolder));
            IFileNames pNames = ListFolder(sFolder);
            Console.WriteLine("GetWorkspaceString: " + pFactory.GetWorkspaceString(sFolder, pNames));
            // Rewinds the list before the walk; Next returns null once the names are used up.
            pNames.Reset();
            for (string sName = pNames.Next(); sName != null; sName = pNames.Next())
                Console.WriteLine("  stays in the file list: " + Path.GetFileName(sName));

            IPlugInWorkspaceHelper pWorkspace = pFactory.OpenWorkspace(sFolder);
            // esriDTAny asks for datasets of every type. A null array counts as no datasets
            // through the loop condition.
            IArray pDatasets = pWorkspace.get_DatasetNames(esriDatasetType.esriDTAny);
            for (int d = 0; pDatasets != null && d < pDatasets.Count; d++)
            {
                // Each element is read as IPlugInDatasetInfo for the local name that OpenDataset
                // and get_Metadata take.
                string sDataset = ((IPlugInDatasetInfo)pDatasets.get_Element(d)).LocalDatasetName;
                Console.WriteLine();
                Console.WriteLine("Dataset " + sDataset);
                IPlugInDatasetHelper pDataset = pWorkspace.OpenDataset(sDataset);
                for (int c = 0; c < pDataset.ClassCount; c++)
                {
                    IFields pFields = pDataset.get_Fields(c);
                    // The class's shape field index picks the field whose GeometryDef supplies the
                    // geometry type, the Z and M flags and the spatial reference printed below.
                    IGeometryDef pDef = pFields.get_Field(pDataset.get_ShapeFieldIndex(c)).GeometryDef;
                    Console.WriteLine("  Class " + c + ": " + pDataset.get_ClassName(c) + " (" + pDef.GeometryType +
                        (pDef.HasZ ? ", Z" : "") + (pDef.HasM ? ", M" : "") + ", " + pDef.SpatialReference.Name +
                        ", OID field " + pDataset.get_OIDFieldIndex(c) + ")");
                    // Field types lose their enum prefix, so esriFieldTypeString prints as
                    // "String".
                    Console.WriteLine("    Fields: " + string.Join(", ", Enumerable.Range(0, pFields.FieldCount)
                        .Select(i => pFields.get_Field(i).Name + " " + pFields.get_Field(i).Type.ToString().Replace("esriFieldType", ""))));
                    // An empty where clause and a map asking for every field, so all features of
                    // class c are printed.
                    PrintFeatures(pDataset.FetchAll(c, "", FieldMap(pFields)), pFields);
                }
                IEnvelope pBounds = pDataset.Bounds;
                Console.WriteLine("  Bounds: " + pBounds.XMin + " " + pBounds.YMin + " " + pBounds.XMax + " " + pBounds.YMax);
                // The same workspace helper is read as IPlugInMetadata. A null property set prints
                // "(none)"; otherwise its XML is printed.
                IXmlPropertySet2 pMetadata = (IXmlPropertySet2)((IPlugInMetadata)pWorkspace).get_Metadata(sDataset);
                Console.WriteLine("  Metadata: " + (pMetadata == null ? "(none)" : pMetadata.GetXml("")));
            }
        }

        /// <summary>
        /// ArcMap or ArcCatalog asks for features near an envelope, or for one OID.
        /// </summary>
        private static void Query(string[] args)
        {
            IPlugInDatasetHelper pDataset = OpenDataset(Path.GetFullPath(args[1]), args[2]);
            // The class is looked up first by the name given, then by dataset name, a space and
            // that name. For example, dataset "a.svy" and class "Points" tries "Points", then
            // "a.svy Points". A negative index both times throws.
            int classIndex = pDataset.get_ClassIndex(args[3]);
            if (classIndex < 0)
                classIndex = pDataset.get_ClassIndex(args[2] + " " + args[3]);
            if (classIndex < 0)
                throw new ArgumentException("No class " + args[3]);
            IFields pFields = pDataset.get_Fields(classIndex);
            IPlugInCursorHelper pCursor;
            // --envelope needs exactly nine arguments: command, folder, dataset, class, option and
            // four coordinates. --oid needs exactly six. Anything else throws with the usage text,
            // which gives exit code 1.
            if (args[4] == "--envelope" && args.Length == 9)
            {
                IEnvelope pEnvelope = new EnvelopeClass();
                pEnvelope.XMin = double.Parse(args[5], CultureInfo.InvariantCulture);
                pEnvelope.YMin = double.Parse(args[6], CultureInfo.InvariantCulture);
                pEnvelope.XMax = double.Parse(args[7], CultureInfo.InvariantCulture);
                pEnvelope.YMax = double.Parse(args[8], CultureInfo.InvariantCulture);
                pCursor = pDataset.FetchByEnvelope(classIndex, pEnvelope, false, "", FieldMap(pFields));
            }
            else if (args[4] == "--oid" && args.Length == 6)
            {
                // int.Parse uses the thread culture, which Main set to invariant.
                pCursor = pDataset.FetchByID(classIndex, int.Parse(args[5]), FieldMap(pFields));
            }
            else
            {
                throw new ArgumentException(USAGE);
            }
            // For an OID fetch only the first record is printed.
            PrintFeatures(pCursor, pFields, args[4] == "--oid");
        }

        /// <summary>
        /// ArcCatalog shows a dataset's metadata, then saves it.
        /// </summary>
        private static void Metadata(string sFolder, string sDataset)
        {
            new GxApplicationClass();
            // The workspace helper must also implement IPlugInMetadata; otherwise the cast throws
            // and Main reports it.
            IPlugInMetadata pMetadata = (IPlugInMetadata)new SvyWorkspaceFactoryHelper().OpenWorkspace(sFolder);
            IPropertySet pSet = pMetadata.get_Metadata(sDataset);
            if (pSet == null)
            {
                Console.WriteLine("No metadata for " + sDataset);
                return;
            }
            Console.WriteLine(((IXmlPropertySet2)pSet).GetXml(""));
            // The property set just read is written back unchanged. Success is then reported by
            // whether DATASET.xml exists in the folder.
            pMetadata.set_Metadata(sDataset, pSet);
            string sXml = Path.Combine(sFolder, sDataset + ".xml");
            Console.WriteLine(File.Exists(sXml) ? "Saved " + sXml : "Not saved");
        }

        /// <summary>
        /// ArcCatalog copies, renames or deletes the selected dataset.
        /// </summary>
        private static void FileOperation(string sCommand, string sFolder, string sDataset, string sToFolder, string sName)
        {
            GxApplicationClass pApplication = new GxApplicationClass();
            GxCatalogClass pCatalog = (GxCatalogClass)pApplication.Catalog;
            // Subscribed before the operation, so every refresh the plug-in asks of the catalog
            // during it is printed.
            pCatalog.OnObjectRefreshed += name => Console.WriteLine("ArcCatalog refreshed " + name);
            ((GxSelectionClass)pApplication.Selection).Select(pCatalog.GetObjectFromFullName(Path.Combine(sFolder, sDataset)));

            // The dataset helper itself must implement IPlugInFileOperations; OpenDataset has
            // already thrown if the dataset is missing.
            IPlugInFileOperations pOperations = (IPlugInFileOperations)OpenDataset(sFolder, sDataset);
            switch (sCommand)
            {
                case "copy":
                    // The copy goes under the new name into a workspace built for the destination
                    // folder.
                    pOperations.Copy(sName, new PlugInWorkspace(sToFolder));
                    break;
                case "rename":
                    Console.WriteLine("Rename gave: " + pOperations.Rename(sName));
                    break;
                // Main calls this method only with copy, rename or delete, so any other command is
                // a delete.
                default:
                    pOperations.Delete();
                    break;
            }
            // Lists the source folder and, for copy, the destination. Where drops the null
            // destination of rename and delete. Distinct prints a copy within one folder once.
            // Names are sorted so the output does not depend on file-system order.
            foreach (string sDir in new[] { sFolder, sToFolder }.Where(f => f != null).Distinct())
                Console.WriteLine(sDir + ": " + string.Join(" ", Directory.GetFiles(sDir).Select(Path.GetFileName).OrderBy(n => n)));
        }

        /// <summary>
        /// ArcCatalog's "Text" tab: asks whether it applies, activates it and selects the file.
        /// </summary>
        private static void View(string sFile)
        {
            GxApplicationClass pApplication = new GxApplicationClass();
            GxCatalogClass pCatalog = (GxCatalogClass)pApplication.Catalog;
            IGxObject pFile = pCatalog.GetObjectFromFullName(sFile);
            SvyViewSourceTab pTab = new SvyViewSourceTab();
            // Applies is only printed; the tab is activated whatever it returns.
            Console.WriteLine("Tab \"" + pTab.Name + "\" applies: " + pTab.Applies(pFile));
            pTab.Activate(pApplication, pCatalog);
            ((GxSelectionClass)pApplication.Selection).Select(pFile);

            Form pTabWindow = new Form();
            pTabWindow.Text = "ArcCatalog - " + pTab.Name;
            pTabWindow.Size = new System.Drawing.Size(640, 480);
            // Control.FromHandle finds the managed control behind the handle the tab reports, so
            // the tab's view can be docked to fill this form.
            Control pView = Control.FromHandle(new IntPtr(pTab.hWnd));
            pView.Dock = DockStyle.Fill;
            pTabWindow.Controls.Add(pView);
            // Only closing the form deactivates the tab. The timed Hide in RunWhileWindowsOpen
            // does not raise FormClosed.
            pTabWindow.FormClosed += (s, e) => pTab.Deactivate();
            // Show returns at once; the window stays responsive through RunWhileWindowsOpen, which
            // Main calls after this method.
            pTabWindow.Show();
            // Printed after the selection, so the output shows what the editor holds once the file
            // is selected.
            PrintEditor();
        }

        #endregion

        #region ArcMap

        /// <summary>
        /// ArcMap starts the extension, opens a new document, selects a layer of the file's first class
        /// and runs the layer context menu's command.
        /// </summary>
        private static void ArcMap(string sFile)
        {
            MxApplicationClass pApplication = new MxApplicationClass();
            UID pExtensionID = new UIDClass();
            // The extension is identified in the UID by this class name.
            pExtensionID.Value = "SurveyDrivers_ArcGIS.ArcMapExtensionSurveyDrivers";
            pApplication.StartExtension(pExtensionID);
            MxDocumentClass pDocument = (MxDocumentClass)pApplication.Document;
            // A fresh document is opened before a layer is selected in its contents view.
            pDocument.New();

            string sFolder = Path.GetDirectoryName(sFile);
            string sDataset = Path.GetFileName(sFile);
            // Only class 0 of the dataset becomes the layer. OpenDataset throws if the file is not
            // a dataset in its folder.
            string sClass = OpenDataset(sFolder, sDataset).get_ClassName(0);
            IFeatureLayer pLayer = new FeatureLayerClass();
            // The feature class is built over a workspace for the file's folder, with the same
            // dataset and class names.
            pLayer.FeatureClass = new PlugInFeatureClass(new PlugInWorkspace(sFolder), sDataset, sClass);
            pDocument.CurrentContentsView.SelectedItem = pLayer;
            Console.WriteLine("Selected layer: " + sClass);

            CommandBarClass pMenu = (CommandBarClass)pDocument.CommandBars.Find(MxApplicationClass.FeatureLayerContextMenu, false, false);
            // Every item on the feature layer context menu is executed in turn, including disabled
            // ones. Each caption is printed first, marked when disabled.
            foreach (CommandItemClass pItem in pMenu.Items)
            {
                Console.WriteLine("Context menu: " + pItem.Caption + (pItem.Enabled ? "" : " (disabled)"));
                pItem.Execute();
            }
            PrintEditor();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Every file and subfolder of the folder as a full path. The list is sorted so the factory
        /// helper sees the same order on each run.
        /// </summary>
        private static IFileNames ListFolder(string sFolder)
        {
            IFileNames pNames = new FileNamesClass();
            foreach (string sEntry in Directory.GetFileSystemEntries(sFolder).OrderBy(n => n))
                pNames.Add(sEntry);
            return pNames;
        }

        /// <summary>
        /// Builds a new factory helper and workspace on each call. A null dataset becomes an
        /// ArgumentException, which Main prints with exit code 1.
        /// </summary>
        private static IPlugInDatasetHelper OpenDataset(string sFolder, string sDataset)
        {
            IPlugInDatasetHelper pDataset = new SvyWorkspaceFactoryHelper().OpenWorkspace(sFolder).OpenDataset(sDataset);
            if (pDataset == null)
                throw new ArgumentException("No dataset " + sDataset + " in " + sFolder);
            return pDataset;
        }

        /// <summary>
        /// Every field is asked for: entry i maps field i.
        /// </summary>
        private static object FieldMap(IFields pFields)
        {
            // The map is an int array returned as object. For three fields it is {0, 1, 2}.
            return Enumerable.Range(0, pFields.FieldCount).ToArray();
        }

        /// <summary>
        /// Prints every feature of the cursor, or only its first for a fetch by OID.
        /// </summary>
        private static void PrintFeatures(IPlugInCursorHelper pCursor, IFields pFields, bool onlyFirst = false)
        {
            // A null cursor means nothing was found and is printed as such.
            if (pCursor == null)
            {
                Console.WriteLine("    (no cursor)");
                return;
            }
            // The loop stops when IsFinished is true. An EndOfPluginCursorException from
            // NextRecord is swallowed, and IsFinished is checked again.
            while (!pCursor.IsFinished())
            {
                // A new row buffer and an empty shape are made for each record, so no value from
                // the previous feature carries over.
                IRowBuffer pRow = new RowBufferClass(pFields);
                IGeometry pShape = NewShape(pFields);
                pCursor.QueryShape(pShape);
                // The value QueryValues returns is printed as the feature's OID.
                int oid = pCursor.QueryValues(pRow);
                StringBuilder sb = new StringBuilder("    OID " + oid + ": " + GeometryText(pShape));
                for (int i = 0; i < pFields.FieldCount; i++)
                {
                    object value = pRow.get_Value(i);
                    // Null and DBNull values are skipped, so each feature lists only the fields
                    // that hold a value.
                    if (value != null && value != DBNull.Value)
                        sb.Append("; " + pFields.get_Field(i).Name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                Console.WriteLine(sb.ToString());
                if (onlyFirst)
                    break;
                try
                {
                    pCursor.NextRecord();
                }
                catch (EndOfPluginCursorException)
                {
                }
            }
        }

        /// <summary>
        /// An empty geometry of the class's shape type, for the cursor to fill.
        /// </summary>
        private static IGeometry NewShape(IFields pFields)
        {
            // The first geometry field decides the type. Any type other than polyline or polygon,
            // or a class with no geometry field, gets a point.
            for (int i = 0; i < pFields.FieldCount; i++)
            {
                if (pFields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                    continue;
                switch (pFields.get_Field(i).GeometryDef.GeometryType)
                {
                    case esriGeometryType.esriGeometryPolyline: return new PolylineClass();
                    case esriGeometryType.esriGeometryPolygon: return new PolygonClass();
                    default: return new PointClass();
                }
            }
            return new PointClass();
        }

        private static string GeometryText(IGeometry pShape)
        {
            // An empty shape is answered before the Z and M casts.
            if (pShape.IsEmpty)
                return "EMPTY";
            bool z = ((IZAware)pShape).ZAware;
            bool m = ((IMAware)pShape).MAware;
            // A point is tested first. Any IGeometryCollection is written as POLYGON, with one
            // bracketed point list for each part, such as "POLYGON ((0 0, 0 1, 1 1))". Anything
            // else is written as one POLYLINE point list.
            if (pShape is IPoint)
                return "POINT (" + PointText((IPoint)pShape, z, m) + ")";
            if (pShape is IGeometryCollection)
            {
                IGeometryCollection pRings = (IGeometryCollection)pShape;
                return "POLYGON (" + string.Join(", ", Enumerable.Range(0, pRings.GeometryCount)
                    .Select(r => "(" + PointsText((IPointCollection)pRings.get_Geometry(r), z, m) + ")")) + ")";
            }
            return "POLYLINE (" + PointsText((IPointCollection)pShape, z, m) + ")";
        }

        private static string PointsText(IPointCollection pPoints, bool z, bool m)
        {
            return string.Join(", ", Enumerable.Range(0, pPoints.PointCount).Select(i => PointText(pPoints.get_Point(i), z, m)));
        }

        private static string PointText(IPoint pPoint, bool z, bool m)
        {
            // For example, X 1.5, Y 2 and Z 3 with z set and m clear give "1.5 2 z3".
            string sText = pPoint.X.ToString(CultureInfo.InvariantCulture) + " " + pPoint.Y.ToString(CultureInfo.InvariantCulture);
            if (z)
                sText += " z" + pPoint.Z.ToString(CultureInfo.InvariantCulture);
            if (m)
                sText += " m" + pPoint.M.ToString(CultureInfo.InvariantCulture);
            return sText;
        }

        /// <summary>
        /// Runs the message loop while a window is shown, or closes the windows after --seconds.
        /// </summary>
        private static void RunWhileWindowsOpen()
        {
            // The end time is fixed once, before the loop, and is never consulted when m_seconds
            // is 0. With --seconds 5, visible forms are hidden after five seconds and the loop
            // ends.
            DateTime end = DateTime.Now.AddSeconds(m_seconds);
            // Polling DoEvents every 20 ms, rather than running a message loop, lets the time
            // limit be checked between messages. The loop ends once the user has closed every
            // visible form.
            while (Application.OpenForms.Cast<Form>().Any(f => f.Visible))
            {
                if (m_seconds > 0 && DateTime.Now > end)
                {
                    // A snapshot is taken before hiding, so the OpenForms collection is not
                    // enumerated while the forms change.
                    foreach (Form pForm in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                        pForm.Hide();
                    break;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static void PrintEditor()
        {
            // Prints the shared editor's file label, "(hidden)" when it is not visible, and its
            // first five lines. Each line's trailing '\r' is trimmed, because splitting CRLF text
            // on '\n' leaves the '\r' behind.
            TextEditorGUI pEditor = TextEditorGUI.GetTextEditorGUI();
            Console.WriteLine("Editor: " + pEditor.lblFileName.Text + (pEditor.Visible ? "" : " (hidden)"));
            foreach (string sLine in pEditor.rtbContents.Text.Split('\n').Take(5))
                Console.WriteLine("  | " + sLine.TrimEnd('\r'));
        }

        #endregion
    }
}
