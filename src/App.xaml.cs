/*
 * Runs a single-instance tray app that works with Sidexis: it gets the user signed in if needed,
 * updates the Sidexis configuration in the background, and offers each batch of received images
 * for upload. Main creates the two static services before the token check, so the account dialog
 * and the later image handler use the same cloud service. If no auth token is stored, the app
 * starts only when the account dialog is confirmed. Otherwise it starts directly. Image events are
 * moved onto the UI thread and opened in a modal upload window. Every failure is logged with a
 * date and shown in a message box.
 */
using System;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using BrilaVoBridge;
using System.Windows.Threading;
using System.IO;
using System.Collections.Generic;
using BrilaVoBridgeControls;

namespace WelneVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Assigned once in Main and read by ProcessSidexisImages, so each upload window shares
        /// this one instance.
        /// </summary>
        private static CloudService _cloudService;
        /// <summary>
        /// Assigned in Main; OnExit stops its watcher only when it is non-null, because a second
        /// instance returns before creating it.
        /// </summary>
        private static SidexisService _sidexisService;

        [STAThread]
        static void Main()
        {
            try
            {
                var app = new App();
                // With explicit shutdown, closing the account dialog or any upload window does not
                // end the process; only a call to Shutdown ends app.Run.
                app.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                // The language is loaded before the single-instance check so that the "already
                // running" message is already localized.
                SettingsHelper.Language = WelneVia.Properties.Settings.Default.defaultLanguage;

                // check running only one instance
                if (ProcessHelper.GetRunningInstance() != null)
                {
                    MessageBox.Show(
                        SettingsHelper.Localized("alreadyRunning"),
                        SettingsHelper.Localized("bridge"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk
                    );

                    // A second instance quits here before it subscribes any handlers or creates
                    // any services.
                    return;
                }

                app.DispatcherUnhandledException += App_DispatcherUnhandledException;
                // This handler is attached after the initial assignment above, so loading the
                // language at startup does not write the settings back.
                SettingsHelper.LanguageChanged += SettingsHelper_LanguageChanged;

                var token = SettingsHelper.GetAuthToken();

                // Both services exist before the token check, because the account window needs the
                // cloud service.
                _sidexisService = InitSidexisService();
                _cloudService = InitCloudService();

                bool letsStart = false;

                // A blank or whitespace token means no account. A dialog result other than true
                // leaves letsStart false, so Main returns without running the app.
                if (string.IsNullOrWhiteSpace(token))
                {
                    var mainWindow = new ManageAccountWindow(_cloudService);
                    if (mainWindow.ShowDialog() == true)
                    {
                        BrowserHelper.OpenUrlWithDefaultBrowser("https://vendor.example/sidexis");
                        letsStart = true;
                    }
                }
                else
                {
                    letsStart = true;
                }

                if (letsStart)
                {
                    TrayHelper.Instance.ShowTrayIcon();

                    // The configuration update runs off the UI thread; any failure message is sent
                    // back to the dispatcher with BeginInvoke.
                    var backgroundRegister = new Thread(() =>
                    {
                        try
                        {
                            var exitCode = -1;
                            string logFile = "";
                            var message = _sidexisService.UpdateSidexisConfiguration(out exitCode, out logFile);
                            // Any nonzero exit code counts as a failure. The log file is offered
                            // only when a path was returned and the file exists on disk.
                            if (exitCode != 0)
                            {
                                app.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (!string.IsNullOrWhiteSpace(logFile) && File.Exists(logFile))
                                    {
                                        message = "Error: " + message + "\nDo you want open log file?";
                                        if (System.Windows.MessageBox.Show(message, "Info", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                        {
                                            // FileInfo turns a relative log path into a full one
                                            // before the file is opened with its associated
                                            // program.
                                            Process.Start(new FileInfo(logFile).FullName);
                                        }
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show(message + "\nPlease check your Sidexis 4 installation.", "Info", MessageBoxButton.OK);
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                            MessageBox.Show(ex.ToString());
                        }
                    });

                    // A background thread does not keep the process alive once the application
                    // shuts down.
                    backgroundRegister.IsBackground = true;
                    backgroundRegister.Name = "Register Thread";
                    backgroundRegister.Start();

                    // Run blocks until shutdown. Message boxes queued by the register thread are
                    // shown once this loop is pumping.
                    app.Run();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Saves the newly selected language to user settings, so the next launch starts with it.
        /// </summary>
        static void SettingsHelper_LanguageChanged(object sender, EventArgs e)
        {
            try
            {
                WelneVia.Properties.Settings.Default.defaultLanguage = SettingsHelper.Language;
                WelneVia.Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Setting Handled keeps the app alive after an unhandled UI-thread exception; a null
        /// exception is simply marked handled.
        /// </summary>
        static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", e.Exception));
                MessageBox.Show(e.Exception.ToString());
            }

            e.Handled = true;
        }

        /// <summary>
        /// The watcher is stopped before the base exit logic. A failure here is reported, but
        /// base.OnExit still runs.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                if (_sidexisService != null)
                {
                    _sidexisService.StopSidexisWatcher();
                }
            }
            catch(Exception ex)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK);
            }
            base.OnExit(e);
        }

        /// <summary>
        /// The instance is also given to the tray helper, so the tray and the windows share one
        /// cloud service.
        /// </summary>
        private static CloudService InitCloudService()
        {
            var accountsUrl = WelneVia.Properties.Settings.Default.accountsUrl;
            var apiUrl = WelneVia.Properties.Settings.Default.apiUrl;
            var api_key = WelneVia.Properties.Settings.Default.api_key;
            var partner_id = WelneVia.Properties.Settings.Default.partner_id;
            var source = WelneVia.Properties.Settings.Default.source;

            var cloudService = new CloudService(accountsUrl, apiUrl, api_key, partner_id, source);
            TrayHelper.Instance.CloudService = cloudService;
            return cloudService;
        }

        private static void ShowSecurity(RegistrySecurity security)
        {
            foreach (RegistryAccessRule rule in security.GetAccessRules(
                true, true, typeof(NTAccount)))
            {
            }
        }

        /// <summary>
        /// The timeout setting is in seconds and is converted to milliseconds; for example, 30
        /// becomes 30000. The attempt count is passed unchanged.
        /// </summary>
        private static SidexisService InitSidexisService()
        {
            var sidexisService = new SidexisService(
                WelneVia.Properties.Settings.Default.syncTimeoutSec*1000,
                WelneVia.Properties.Settings.Default.syncAttempts);

            sidexisService.SidexisImagesRecieved += sidexisService_SidexisImagesRecieved;

            return sidexisService;
        }

        /// <summary>
        /// The event may arrive on a worker thread. In that case the work is queued to the UI
        /// dispatcher and this method returns without waiting for the window.
        /// </summary>
        static void sidexisService_SidexisImagesRecieved(object sender, SidexisImageArgs e)
        {
            var images = e.Images;

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<List<SidexisImage>>(ProcessSidexisImages), images);
                return;
            }

            ProcessSidexisImages(images);
        }

        private static void ProcessSidexisImages(List<SidexisImage> images)
        {
            try
            {
                // A null or empty image list is ignored.
                if (images == null || images.Count <= 0)
                {
                    return;
                }

                // Only the first image in the list is passed to the window; any others are not
                // used. The window is centred and topmost, so it appears above Sidexis.
                var window = new UploadImageWindow(_cloudService, images[0])
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true
                };
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(Application.Current.MainWindow, ex.ToString(), "Error", MessageBoxButton.OK);
            }
        }
    }
}
