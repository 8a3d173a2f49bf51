/*
 * Runs the InstallUtil.exe that sits in ServiceHarness.Folder under mono against a private copy of
 * the service program, and checks what install and uninstall leave on disk. The copy sits in a
 * fresh temp tree as services/1, so the sibling folders 2 and 3 can be added beside it. Install
 * must exit 0, write a connection string into obrodex.config and leave obrodex-ws.InstallState.
 * Uninstall returns 1 and changes nothing while folders 1, 2 and 3 all exist, and exits 0 and
 * removes the state file once 3 is gone.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Obrodex.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// Starts mono on InstallUtil.exe with the given arguments and blocks until it exits,
        /// returning its exit code. Only the tool path is quoted; the arguments are joined with
        /// single spaces, so an argument containing a space would split.
        /// </summary>
        private static int InstallUtil(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ServiceHarness.Folder, "InstallUtil.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false
            };
            // Set only in the child's environment, so the tool's backslash paths resolve on this
            // file system; the expected connection string below uses a backslash.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void InstallWritesTheConnectionAndUninstallRefusesBesideOtherInstances()
        {
            // A GUID-named root keeps parallel or repeated runs apart, and the services level is
            // where the instance folders live.
            string services = Path.Combine(Path.GetTempPath(), "obrodex-install-" + Guid.NewGuid().ToString("N"), "services");
            string folder = Path.Combine(services, "1");
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "obrodex-ws.exe", "obrodex-ws.exe.config", "obrodex.config" })
            {
                File.Copy(Path.Combine(ServiceHarness.Folder, file), Path.Combine(folder, file));
            }
            string exe = Path.Combine(folder, "obrodex-ws.exe");
            string state = Path.Combine(folder, "obrodex-ws.InstallState");
            string config = Path.Combine(folder, "obrodex.config");

            Assert.Equal(0, InstallUtil(exe));
            // The Access driver cannot be registered here, so the fallback connection string is kept.
            Assert.Contains("<connString>Driver={Microsoft Access Driver (*.mdb)};Dbq=" + folder + "\\DWIDB.mdb;Uid=;Pwd=;</connString>", File.ReadAllText(config));
            Assert.True(File.Exists(state));

            Directory.CreateDirectory(Path.Combine(services, "2"));
            Directory.CreateDirectory(Path.Combine(services, "3"));
            // Snapshot taken before the refused uninstall, so the assertion below proves the
            // config was not rewritten.
            string installed = File.ReadAllText(config);
            Assert.Equal(1, InstallUtil("/u", exe));
            Assert.True(File.Exists(state));
            Assert.Equal(installed, File.ReadAllText(config));

            Directory.Delete(Path.Combine(services, "3"));
            Assert.Equal(0, InstallUtil("/u", exe));
            Assert.False(File.Exists(state));
            // Deleting the GUID parent of services removes the whole tree, including folder 2.
            Directory.Delete(Path.GetDirectoryName(services), true);
        }
    }
}
