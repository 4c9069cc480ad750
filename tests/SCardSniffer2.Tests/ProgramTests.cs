/*
 * Starts the built program twice under Mono with a shared temporary home and checks that the
 * second start asks the first to come to front and exits with code 0 without cleaning up drivers,
 * while the first keeps running. Each process's standard error is collected into a log, and
 * WaitFor polls that log for the expected lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace SCardSniffer2.Tests
{
    public class ProgramTests
    {
        /// <summary>The program under Mono, with its own registry and settings in the folder given.</summary>
        static Process Run(string home, StringBuilder log)
        {
            // The assembly's CodeBase is a URI, so LocalPath turns it into a file path mono can
            // load.
            ProcessStartInfo start = new ProcessStartInfo("mono", new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath + " --verbose")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            // Pointing HOME and the Mono registry path into the given folder gives both runs of a
            // test the same fresh settings and registry, kept apart from the user's own.
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "registry");
            Process process = Process.Start(start);
            // Error lines are raised on another thread, so each append here and each read in
            // WaitFor takes the lock on the log.
            process.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            return process;
        }

        static bool WaitFor(StringBuilder log, string text)
        {
            // Polls up to 300 times and sleeps 100 ms after each miss, so it gives up after about
            // 30 seconds.
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
                lock (log)
                    if (log.ToString().Contains(text))
                        return true;
            return false;
        }

        [Fact]
        public void ASecondStartBringsTheFirstToFrontAndQuits()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(home);
            StringBuilder firstLog = new StringBuilder(), secondLog = new StringBuilder();
            using (Process first = Run(home, firstLog))
            {
                try
                {
                    // The first run must reach its driver install before the second starts, and
                    // its log serves as the failure message.
                    Assert.True(WaitFor(firstLog, "Driver installed as instance 0"), firstLog.ToString());

                    using (Process second = Run(home, secondLog))
                    {
                        Assert.True(second.WaitForExit(10000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.True(WaitFor(firstLog, "Another instance asks this one to come to front"));
                    // The second start must quit before any driver cleanup shows up in its log.
                    Assert.DoesNotContain("CleanupDrivers", secondLog.ToString());
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // If the first instance is still running it is killed and awaited, so the
                    // folder it uses can then be deleted.
                    if (!first.HasExited)
                        first.Kill();
                    first.WaitForExit();
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
