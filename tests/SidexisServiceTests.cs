/*
 * Exercises SidexisService with the configuration tool's path set in the registry. The tool in the
 * stubs folder registers the program, puts exported files into the exchange folder and removes the
 * registration. A generated shell script instead fails, hangs and counts its runs. The tests check
 * that images arrive as events only while the watcher runs, and that missing, failing and hanging
 * tools are reported within the retry limits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BrilaVoBridge;
using Microsoft.Win32;
using Xunit;

namespace WelneVia.Tests
{
    public class SidexisServiceTests
    {
        private const string SidexisKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Sidexis4";
        private static readonly string ConfigTool = HelperTests.Stubs + "sidexis/SidexisConfig";

        [Fact]
        public void RegisteredProgramGetsEachExportedImageUntilStoppedAndCleared()
        {
            Registry.SetValue(SidexisKey, "ConfigTool", ConfigTool);
            var service = new SidexisService(5000, 2);
            var received = new ConcurrentQueue<string>();
            service.SidexisImagesRecieved += (sender, e) => received.Enqueue(Path.GetFileName(e.Images[0].FilePath));
            service.UpdateSidexisConfiguration(out var exitCode, out var logFile);
            Assert.Equal(0, exitCode);
            Assert.True(File.Exists(logFile));

            // Both files exported while watching must arrive, and the one exported after
            // StopSidexisWatcher must not, so received ends up with exactly the first two names.
            var exported = Export(2);
            // The pause gives the watcher's threads time to raise their events.
            Thread.Sleep(2000);
            service.StopSidexisWatcher();
            Export(1);
            Thread.Sleep(2000);
            Assert.Equal(exported, received.OrderBy(name => name));

            new SidexisService().ClearSidexisConfiguration();
            Assert.DoesNotContain("WelneVia ", File.ReadAllText(HelperTests.Stubs + "sidexis/registrations"));
        }

        [Fact]
        public void MissingFailingOrHangingToolIsReported()
        {
            // An empty path counts as no tool, so nothing runs: exitCode stays 1 and the log path
            // stays empty.
            Registry.SetValue(SidexisKey, "ConfigTool", "");
            new SidexisService().UpdateSidexisConfiguration(out var exitCode, out var logFile);
            Assert.NotEqual(0, exitCode);
            Assert.Equal("", logFile);

            // This tool counts its runs, fails to register and hangs on unregister.
            var tool = Path.GetTempFileName();
            File.WriteAllText(tool, "#!/bin/sh\necho run >> \"$0.runs\"\n[ \"$1\" = register ] && exit 3\nexec sleep 30\n");
            Process.Start("chmod", "+x " + tool).WaitForExit();
            Registry.SetValue(SidexisKey, "ConfigTool", tool);
            // With 300 ms and 2 attempts, register exits with 3 twice and 3 is reported.
            // Unregister hangs, is killed after 300 ms and is retried once, so the script runs 4
            // times and clearing takes well under 5 seconds.
            var service = new SidexisService(300, 2);
            service.UpdateSidexisConfiguration(out exitCode, out logFile);
            Assert.Equal(3, exitCode);
            var watch = Stopwatch.StartNew();
            service.ClearSidexisConfiguration();
            Assert.InRange(watch.ElapsedMilliseconds, 0, 5000);
            Assert.Equal(4, File.ReadAllLines(tool + ".runs").Length);
        }

        // Exports new files, so that each lands as a new file in the exchange folder.
        private static IEnumerable<string> Export(int count)
        {
            // The files are sorted by name so the returned names compare in order with the
            // received names, which are sorted the same way.
            var files = Enumerable.Range(0, count).Select(i => Path.GetTempFileName()).OrderBy(file => Path.GetFileName(file)).ToArray();
            Process.Start(new ProcessStartInfo(ConfigTool, "export " + string.Join(" ", files)) { UseShellExecute = false }).WaitForExit();
            return files.Select(Path.GetFileName);
        }
    }
}
