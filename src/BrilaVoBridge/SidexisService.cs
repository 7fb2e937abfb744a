/*
 * Connects the program to Sidexis 4. It reads the configuration tool's path from the machine
 * registry and runs that tool to register or unregister this program with an exchange folder. Once
 * registration succeeds, a FileSystemWatcher watches that folder, and each file created there is
 * passed on at once as a single-image SidexisImagesRecieved event. Each tool run is bounded by a
 * timeout and retried up to a set number of attempts until one exits with 0. No images arrive
 * before a successful UpdateSidexisConfiguration, and StopSidexisWatcher ends the events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace BrilaVoBridge
{
    /// <summary>
    /// Registers this program with Sidexis 4 as an export target and watches the exchange folder
    /// into which Sidexis puts the exported images.
    /// </summary>
    public class SidexisService
    {
        private static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrilaVoBridge");
        private static readonly string ExchangeFolder = Path.Combine(DataFolder, "Sidexis");
        private static readonly string ConfigLogFile = Path.Combine(DataFolder, "SidexisConfig.log");

        private readonly int _syncTimeoutMs;
        private readonly int _syncAttempts;
        private FileSystemWatcher _watcher;

        public event EventHandler<SidexisImageArgs> SidexisImagesRecieved;

        public SidexisService()
            : this(30000, 3)
        {
        }

        /// <summary>
        /// The timeout is in milliseconds per attempt; with the default 30000 and 3, a tool that
        /// hangs every time blocks the caller for about 90 seconds.
        /// </summary>
        public SidexisService(int syncTimeoutMs, int syncAttempts)
        {
            _syncTimeoutMs = syncTimeoutMs;
            _syncAttempts = syncAttempts;
        }

        /// <summary>
        /// Registers the exchange folder with Sidexis; returns the configuration tool's output.
        /// </summary>
        public string UpdateSidexisConfiguration(out int exitCode, out string logFile)
        {
            // These are the out values for a missing tool: exitCode 1 and an empty log path, which
            // tells the caller that no log was written.
            logFile = "";
            exitCode = 1;
            var configTool = ConfigTool;
            if (string.IsNullOrWhiteSpace(configTool))
            {
                return "Sidexis 4 was not found.";
            }

            // The folder must exist before the tool registers it, and the watcher's constructor
            // rejects a directory that does not exist.
            Directory.CreateDirectory(ExchangeFolder);
            logFile = ConfigLogFile;
            var message = RunConfigTool(configTool, string.Format("register WelneVia \"{0}\" \"{1}\"", ExchangeFolder, logFile), out exitCode);
            if (exitCode == 0)
            {
                // A repeated registration replaces the old watcher, so one created file never
                // raises two events.
                StopSidexisWatcher();
                _watcher = new FileSystemWatcher(ExchangeFolder);
                // This runs on a thread-pool thread rather than the UI thread, so handlers that
                // touch windows have to switch threads themselves.
                _watcher.Created += (sender, e) =>
                {
                    var handler = SidexisImagesRecieved;
                    if (handler != null)
                    {
                        handler(this, new SidexisImageArgs { Images = new List<SidexisImage> { new SidexisImage { FilePath = e.FullPath } } });
                    }
                };
                _watcher.EnableRaisingEvents = true;
            }

            return message;
        }

        public void ClearSidexisConfiguration()
        {
            var configTool = ConfigTool;
            if (!string.IsNullOrWhiteSpace(configTool))
            {
                RunConfigTool(configTool, string.Format("unregister WelneVia \"{0}\"", ConfigLogFile), out _);
            }
        }

        public void StopSidexisWatcher()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                _watcher = null;
            }
        }

        // The full path of the configuration tool that Sidexis 4 registers; null without Sidexis.
        private static string ConfigTool
        {
            get
            {
                // GetValue returns null when the key or the value is absent, and the as cast also
                // turns a non-string value into null.
                return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Sidexis4", "ConfigTool", null) as string;
            }
        }

        private string RunConfigTool(string configTool, string arguments, out int exitCode)
        {
            var message = "";
            exitCode = -1;
            // With 2 attempts and a tool that exits with 3, the tool runs twice and 3 is reported;
            // a hang followed by success stops after the second run with 0. With 0 attempts the
            // tool never runs, and the result is exitCode -1 with an empty message.
            for (var attempt = 0; attempt < _syncAttempts && exitCode != 0; attempt++)
            {
                var startInfo = new ProcessStartInfo(configTool, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(startInfo))
                {
                    // Read while the tool runs, so a full output pipe cannot hold it past the timeout.
                    var output = process.StandardOutput.ReadToEndAsync();
                    if (process.WaitForExit(_syncTimeoutMs))
                    {
                        exitCode = process.ExitCode;
                        message = output.Result.Trim();
                    }
                    else
                    {
                        // The hung tool is killed so it does not linger, and exitCode -1 keeps the
                        // loop retrying.
                        process.Kill();
                        exitCode = -1;
                        message = "The Sidexis 4 configuration did not answer in time.";
                    }
                }
            }

            return message;
        }
    }
}
