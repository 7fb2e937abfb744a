using System;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Configuration.Install;
using System.Reflection;
using System.ComponentModel;

namespace WelneVia
{
    /// <summary>
    /// RunInstaller(true) lets the setup's custom actions find this class; without it the commit
    /// and uninstall hooks below never run.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerClass : Installer
    {
        public InstallerClass()
        {
            InitializeComponent();

            // Launching in Committed rather than Installed means the app only starts once every
            // install step has succeeded.
            this.Committed += new InstallEventHandler(this.InstallerClass_Committed);
            this.BeforeUninstall += new InstallEventHandler(InstallerClass_BeforeUninstall);
        }

        private void InstallerClass_BeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                // The imaging-suite registration is cleared before the running instance is killed,
                // so a failure here still leaves the process running.
                var sidexisService = new BrilaVoBridge.SidexisService();
                sidexisService.ClearSidexisConfiguration();

                // kill already running WelneVia instance
                var runningInstance = BrilaVoBridge.ProcessHelper.GetRunningInstance("WelneVia");
                if (runningInstance != null)
                {
                    runningInstance.Kill();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, so a failing cleanup never aborts the uninstall.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void InstallerClass_Committed(object sender, InstallEventArgs e)
        {
            try
            {
                // launch WelneVia after install
                var executablePath = Assembly.GetExecutingAssembly().Location;
                // The working directory is set to the install folder first so the launched process
                // resolves relative files from there, not from the installer's directory.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(executablePath));
                Process.Start(executablePath);
            }
            catch (Exception ex)
            {
                // Swallowed so a failed launch does not roll back an install that has already been
                // committed.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
