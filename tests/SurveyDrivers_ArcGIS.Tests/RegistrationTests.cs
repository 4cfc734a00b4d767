/*
 * Runs the installer's Uninstall, Install and Uninstall in turn and checks after each step that
 * the registry holds, or lacks, every listed class's category key. The working directory is moved
 * to the registration tool's bin folder for the run and put back afterwards.
 */
using System;
using System.Collections;
using System.IO;
using ESRI.ArcGIS.ADF.CATIDs;
using Microsoft.Win32;
using Xunit;

namespace SurveyDrivers_ArcGIS.Tests
{
    /// <summary>
    /// The installer runs the registration tool, which writes and removes each class's category.
    /// </summary>
    public class RegistrationTests
    {
        /// <summary>
        /// Each registered class with the category it belongs in.
        /// </summary>
        private static readonly Tuple<Type, string>[] CATEGORIES =
        {
            Tuple.Create(typeof(ArcMapExtensionSurveyDrivers), MxExtension.CATID),
            Tuple.Create(typeof(CommandShowSurveyDriversEditor), MxCommands.CATID),
            Tuple.Create(typeof(SurveyEditorDockableWindow), MxDockableWindows.CATID),
            Tuple.Create(typeof(SvyWorkspaceFactoryHelper), PlugInWorkspaceFactoryHelpers.CATID),
            Tuple.Create(typeof(SvyViewSourceTab), GxTabViews.CATID),
        };

        /// <summary>
        /// Returns true when the presence of every class's category key matches the registered
        /// flag. Any single class out of step makes it false.
        /// </summary>
        private static bool AllRegistered(bool registered)
        {
            foreach (Tuple<Type, string> pCategory in CATEGORIES)
            {
                // The doubled braces produce literal braces around the GUID, giving a path of the
                // form CLSID\{guid}\Implemented Categories\{category id}.
                string sKey = string.Format("CLSID\\{{{0}}}\\Implemented Categories\\{1}", pCategory.Item1.GUID, pCategory.Item2);
                using (RegistryKey pKey = Registry.ClassesRoot.OpenSubKey(sKey))
                {
                    // A missing key gives null, so key presence is compared with the expected
                    // flag.
                    if ((pKey != null) != registered)
                        return false;
                }
            }
            return true;
        }

        [Fact]
        public void InstallerRegistersEveryCategoryThroughTheToolAndUninstallRemovesThem()
        {
            // Five levels up from the test assembly's folder gives the root that holds the stubs
            // folder.
            string sRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(RegistrationTests).Assembly.Location), "..", "..", "..", "..", ".."));
            string sCurrent = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.Combine(sRoot, "stubs", "ESRIRegAsm", "bin");
            try
            {
                // Uninstalling first makes the starting state unregistered, whatever an earlier
                // run left behind.
                Assert.Empty(Ui.Run(() => new SurveyDrivers_ArcGIS_Installer().Uninstall(new Hashtable())));
                Assert.True(AllRegistered(false));

                // Install waits for the tool.
                Assert.Empty(Ui.Run(() => new SurveyDrivers_ArcGIS_Installer().Install(new Hashtable())));
                Assert.True(AllRegistered(true));

                Assert.Empty(Ui.Run(() => new SurveyDrivers_ArcGIS_Installer().Uninstall(new Hashtable())));
                Assert.True(AllRegistered(false));
            }
            finally
            {
                // The working directory is restored even if an assertion fails, because it is
                // shared by the whole process.
                Environment.CurrentDirectory = sCurrent;
            }
        }
    }
}
