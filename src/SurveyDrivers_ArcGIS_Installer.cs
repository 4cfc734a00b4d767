using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;

using System.Diagnostics;
using System.Windows.Forms;


namespace SurveyDrivers_ArcGIS
{
    /// <summary>
    /// Registers the survey drivers with ArcGIS Desktop during installation.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class SurveyDrivers_ArcGIS_Installer : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;

        #region Bypassing RegasmOnInstall for Background Installation
        public SurveyDrivers_ArcGIS_Installer()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Overridden methods taken from the default VS template.
        // Equivalent to Installer1_AfterInstall
        /// <summary>
        /// Overrides Installer.Install method
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            try
            {
                //Let the inherited calls do their job first.
                base.Install(stateSaver);

                //Call the ArcGIS engine version of REGASM
                string arcobjectsFilePath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    @"ArcGIS\bin\ESRIRegAsm.exe");
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = arcobjectsFilePath;
                // This quotes (\") the input parameter (the assembly location)
                // so even if it contains spaces it's handled properly.
                p.StartInfo.Arguments = string.Format
                                       ("\"{0}\" /p:Desktop /s", this.GetType().Assembly.Location);
                // Install waits for the tool and fails on a failing exit code, so setup never
                // reports success for drivers that were not registered.
                p.Start();
                p.WaitForExit();
                int iExitCode = p.ExitCode;
                p.Dispose();
                if (iExitCode != 0)
                    throw new InstallException("ESRI registration failed");
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("An unexpected error occurred while registering USACE Survey Drivers for ArcMap.", 
                    "That wasn't supposed to happen.");
                throw;
            }
        }

        // Equivalent to Setup1_BeforeUninstall
        /// <summary>
        /// Overrides Installer.Uninstall method
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            try
            {
                //Let the inherited calls do their job first.
                base.Uninstall(savedState);

                //Call the ArcGIS engine version of REGASM
                string arcobjectsFilePath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    @"ArcGIS\bin\ESRIRegAsm.exe");
                Process p = new Process();
                p.StartInfo.FileName = arcobjectsFilePath;
                // The parameter names for this call are a little different
                // (ESRIRegAsm uses a /U switch to mean unregister instead of /REGASM).
                string assemblyLocation = this.GetType().Assembly.Location;
                p.StartInfo.Arguments = string.Format
                                      ("\"{0}\" /p:Desktop /u /s", assemblyLocation);
                p.Start();
                // Waits up to 30000 ms, which is 30 s. A timeout is only reported, and uninstall
                // continues either way.
                if (!p.WaitForExit(30000))
                {    //Don't wait too long
                    MessageBox.Show("ESRI unregistration failed");
                }
                p.Dispose();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("An unexpected error occurred while un-registering USACE Survey Drivers for ArcMap.", 
                    "That wasn't supposed to happen.");
            }
        }
        #endregion
        #endregion
    }
}
