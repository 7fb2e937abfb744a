/*
 * Checks the small helpers. A language change raises LanguageChanged once and switches resource
 * lookups; a running process is found by name, and no longer once it has been killed; the log
 * gains a line with date and time. Stubs gives the other test classes the path of the stubs folder
 * relative to the test output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BrilaVoBridge;
using Xunit;

// The tests share the registry, the log and the stand-ins, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneVia.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The path climbs four levels from the test output folder.
        /// </summary>
        internal static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/"));

        [Fact]
        public void LanguageChangeIsAnnouncedAndLocalizes()
        {
            var changes = 0;
            SettingsHelper.LanguageChanged += (sender, e) => changes++;
            SettingsHelper.Language = "de";
            Assert.Equal(1, changes);
            Assert.Equal("Beenden", SettingsHelper.Localized("exit"));
            // The language is set back to English so later tests see it again; the handler stays
            // subscribed.
            SettingsHelper.Language = "en";
        }

        [Fact]
        public void RunningInstanceIsFoundByName()
        {
            // A copy of sleep named like the program stands for a running instance.
            var program = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, "WelneVia");
            File.Copy("/bin/sleep", program);
            var instance = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false });
            // The copy of sleep is found by its name alone and killed through the returned
            // Process.
            ProcessHelper.GetRunningInstance("WelneVia").Kill();
            Assert.True(instance.WaitForExit(5000));
            Assert.Null(ProcessHelper.GetRunningInstance("WelneVia"));
        }

        [Fact]
        public void LogAppendsADatedLine()
        {
            var text = Guid.NewGuid().ToString();
            LogHelper.LogMessageWithDate(text);
            // The unique text makes sure the last line is the one just written.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d " + text + "$", File.ReadAllLines(LogHelper.LogFile).Last());
        }
    }
}
