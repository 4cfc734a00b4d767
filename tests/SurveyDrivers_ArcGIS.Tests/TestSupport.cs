/*
 * Test support for the survey plug-in. Ui queues each test body onto one background STA thread and
 * uses a Windows Forms timer to answer any modal form the body opens, returning each form's
 * caption and text. SurveyFolder writes sample survey files into a fresh temporary folder and
 * deletes it on dispose. Plugin opens that folder as a workspace or dataset through the plug-in's
 * own factory helper. Feature reads rows from a plug-in cursor into a shape and a field-name
 * dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

// The plug-in keeps its editor, error log and running application in static state, and its windows
// belong to one thread: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// Runs test bodies one at a time on one STA thread, answering every modal message box they raise.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Queue of pending bodies; one consumer thread takes them in order, so two bodies never
        /// run at once.
        /// </summary>
        private static readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();

        static Ui()
        {
            // Runs once, on the first use of Ui; the loop blocks waiting for the next queued
            // action, and Run catches the body's exceptions so the thread keeps running.
            Thread pThread = new Thread(() =>
            {
                foreach (Action pAction in m_work.GetConsumingEnumerable())
                    pAction();
            });
            // Windows Forms dialogs must be shown from a single-threaded apartment thread.
            pThread.SetApartmentState(ApartmentState.STA);
            // A background thread lets the test process exit even though the consuming loop does
            // not return on its own.
            pThread.IsBackground = true;
            pThread.Start();
        }

        /// <summary>
        /// Runs the body on the UI thread and gives the message boxes it showed, as "caption: text".
        /// Each box is answered with the given result.
        /// </summary>
        public static List<string> Run(Action body, DialogResult answer = DialogResult.OK)
        {
            // Filled on the UI thread and read by the caller only after done.Wait returns, so the
            // two threads never touch it at the same time.
            List<string> boxes = new List<string>();
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_work.Add(() =>
                {
                    // This timer ticks on the UI thread only while messages are pumped, which a
                    // modal dialog's own message loop does, so the tick can reach a box shown
                    // inside body.
                    System.Windows.Forms.Timer pTimer = new System.Windows.Forms.Timer();
                    pTimer.Interval = 20;
                    pTimer.Tick += (s, e) =>
                    {
                        // The copy made by ToArray keeps closing forms from changing OpenForms
                        // while it is being enumerated.
                        foreach (Form pBox in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                        {
                            boxes.Add(pBox.Text + ": " + MessageText(pBox));
                            // Setting DialogResult on a modal form ends its modal loop, so the
                            // call that showed it returns this answer.
                            pBox.DialogResult = answer;
                        }
                    };
                    pTimer.Start();
                    // Any exception from body is caught so it cannot end the worker thread; it is
                    // rethrown on the caller's thread.
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        // Disposing the timer here keeps it from ticking into a later run;
                        // done.Set in finally means the caller is released even when body throws.
                        pTimer.Dispose();
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return boxes;
        }

        private static string MessageText(Form pBox)
        {
            // Reads a non-public instance field named msgbox_text; if the form's type has none,
            // the text is empty and the entry reads "caption: ".
            System.Reflection.FieldInfo pField = pBox.GetType().GetField("msgbox_text",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return pField == null ? "" : (string)pField.GetValue(pBox);
        }
    }

    /// <summary>
    /// A new folder of survey files, deleted afterwards.
    /// </summary>
    internal sealed class SurveyFolder : IDisposable
    {
        /// <summary>
        /// Every record kind; the benchmark and gage are named by other records.
        /// </summary>
        public const string FULL_SURVEY =
            "SURVEY title=\"River Survey\" job=J-1 date=2024-03-14 contractor=\"Delta\" location=\"Teche\" projection=1702 hdatum=NAD83 units=USFT vdatum=NAVD88 vepoch=2004.65 haccuracy=0.1\n" +
            "COMMENT First comment.\n" +
            "EQUIPMENT instrument=\"Total station\" model=TS-16 serial=A123\n" +
            "CREW name=\"J. Doe\"\n" +
            "WEATHER time=2024-03-14T09:30 temperature=68 clouds=Clear\n" +
            "BENCHMARK name=BM1 northing=500000 easting=3300000 documented=10.25 permanent=Y pid=AB1234\n" +
            "GAGE code=G01 name=\"Teche Gage\" northing=500050 easting=3300050 date=2024-03-14T10:00 elevation=2.5 benchmark=BM1\n" +
            "XSECTION station=1000 altname=XS-1 benchmark=BM1 gage=G01 range=R1\n" +
            "POINT id=1 x=3300000 y=500100 z=8.1 station=0\n" +
            "POINT id=2 x=3300100 y=500100 z=-4.2 station=100\n" +
            "POINT id=3 x=3300200 y=500100 z=7.9 station=200\n" +
            "XSECTION station=1100 altname=XS-2\n" +
            "POINT id=4 x=3300000 y=500200 z=8 station=0\n" +
            "POINT id=5 x=3300200 y=500200 z=8 station=200\n" +
            "PROFILE station=2000 altname=PR-1 gage=\"Teche Gage\"\n" +
            "POINT id=10 x=3300000 y=500300 z=-3.5 station=0\n" +
            "POINT id=11 x=3300100 y=500350 z=-3.9 station=112\n" +
            "AREA altname=AR-1 benchmark=BM1\n" +
            "POINT id=20 x=3300300 y=500000 z=-5\n" +
            "POINT id=21 x=3300500 y=500000 z=-5\n" +
            "POINT id=22 x=3300500 y=500200 z=-5\n" +
            "RING level=1\n" +
            "POINT id=30 x=3300350 y=500050 z=-3\n" +
            "POINT id=31 x=3300400 y=500050 z=-3\n" +
            "POINT id=32 x=3300400 y=500100 z=-3\n" +
            "SHOT id=40 tag=PILE x=3300600 y=500400 z=6.5 code=PL benchmark=BM1 description=\"Old piling\"\n";

        /// <summary>
        /// A traverse of three stations.
        /// </summary>
        public const string TRAVERSE =
            "TRAVERSE title=\"Baseline\" job=J-2 date=2024-03-13 projection=1702 hdatum=NAD83 units=USFT haccuracy=0.05\n" +
            "STATION name=T1 station=0 northing=499900 easting=3299900\n" +
            "STATION name=T2 station=141.42 northing=500000 easting=3300000\n" +
            "STATION name=T3 station=341.42 northing=500000 easting=3300200\n";

        public SurveyFolder()
        {
            // The GUID in "N" format (32 hex digits, no hyphens) gives each folder a unique name
            // under the temp directory.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "svy" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        /// <summary>
        /// Writes the file and gives its full path.
        /// </summary>
        public string Write(string name, string text)
        {
            // name is taken relative to the folder; an existing file of that name is overwritten.
            string sFile = System.IO.Path.Combine(Path, name);
            File.WriteAllText(sFile, text);
            return sFile;
        }

        public void Dispose()
        {
            try
            {
                // Recursive delete; an IOException, such as a file still held open, is ignored so
                // cleanup cannot fail the test, but other exceptions still propagate.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// A feature read through a cursor, as the host reads it.
    /// </summary>
    internal sealed class Feature
    {
        /// <summary>
        /// Object ID returned by the cursor's QueryValues.
        /// </summary>
        public int Oid;
        public IGeometry Shape;
        /// <summary>
        /// Keyed by field name, holding each value the row buffer gave.
        /// </summary>
        public Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// Reads the cursor to its end, asking for every field.
        /// </summary>
        public static List<Feature> ReadAll(IPlugInDatasetHelper pDataset, int classIndex, IPlugInCursorHelper pCursor)
        {
            IFields pFields = pDataset.get_Fields(classIndex);
            List<Feature> features = new List<Feature>();
            // A null cursor yields an empty list; each record is read before advancing, so the
            // cursor must already be on its first record.
            while (pCursor != null && !pCursor.IsFinished())
            {
                Feature pFeature = new Feature();
                // QueryShape fills an existing geometry, so one of the class's geometry type is
                // created first.
                pFeature.Shape = NewShape(pFields);
                pCursor.QueryShape(pFeature.Shape);
                IRowBuffer pRow = new RowBufferClass(pFields);
                // QueryValues fills the row buffer and returns the record's object ID.
                pFeature.Oid = pCursor.QueryValues(pRow);
                for (int i = 0; i < pFields.FieldCount; i++)
                    pFeature.Values[pFields.get_Field(i).Name] = pRow.get_Value(i);
                features.Add(pFeature);
                // The end-of-cursor exception from NextRecord is swallowed; the loop then relies
                // on IsFinished to stop.
                try
                {
                    pCursor.NextRecord();
                }
                catch (EndOfPluginCursorException)
                {
                }
            }
            return features;
        }

        /// <summary>
        /// Every field mapped: entry i is field i.
        /// </summary>
        public static object FieldMap(IPlugInDatasetHelper pDataset, int classIndex)
        {
            // An identity map: a class with 4 fields gives {0, 1, 2, 3}, so each field is
            // requested into its own position.
            return Enumerable.Range(0, pDataset.get_Fields(classIndex).FieldCount).ToArray();
        }

        /// <summary>
        /// All features of the named class ("CrossSections" and so on).
        /// </summary>
        public static List<Feature> ReadClass(IPlugInDatasetHelper pDataset, string datasetName, string className)
        {
            // The class is looked up as dataset name, a space, then class name: dataset "A" and
            // class "Points" gives "A Points".
            int classIndex = pDataset.get_ClassIndex(datasetName + " " + className);
            // A negative index means the class does not exist, and the test fails with its name.
            Assert.True(classIndex >= 0, "no class " + className);
            return ReadAll(pDataset, classIndex, pDataset.FetchAll(classIndex, "", FieldMap(pDataset, classIndex)));
        }

        private static IGeometry NewShape(IFields pFields)
        {
            // Takes field 1 as the shape field; polylines and polygons get matching objects, and
            // any other geometry type gets a point.
            IField pShape = pFields.get_Field(1);
            switch (pShape.GeometryDef.GeometryType)
            {
                case esriGeometryType.esriGeometryPolyline: return new PolylineClass();
                case esriGeometryType.esriGeometryPolygon: return new PolygonClass();
                default: return new PointClass();
            }
        }
    }

    /// <summary>
    /// Opens datasets through the plug-in's factory and workspace helpers, as ArcCatalog does.
    /// </summary>
    internal static class Plugin
    {
        public static IPlugInWorkspaceHelper OpenWorkspace(string folder)
        {
            // Opens the folder through the plug-in's workspace factory helper, as ArcCatalog
            // would.
            return new SvyWorkspaceFactoryHelper().OpenWorkspace(folder);
        }

        public static IPlugInDatasetHelper OpenDataset(string folder, string datasetName)
        {
            // datasetName is looked up by the workspace helper in the opened folder.
            return OpenWorkspace(folder).OpenDataset(datasetName);
        }
    }
}
