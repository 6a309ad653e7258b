/*
 * Tests check FileCopier.copyDir and the updater program using fresh folders under the temp
 * directory. newFolder gives each test its own random folder, and write creates missing parent
 * folders before writing text. The updater tests set up a source tree under
 * root/web-starter/updater, then run FileCopier's own assembly as updater.exe under mono.
 * Afterwards they find the web-starter processes started from root, kill them, and check the
 * copied files, the process count and the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace web_starter_updater
{
    public class UpdaterTests
    {
        private static String newFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        private static void write(String path, String text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void copyDirReplacesFilesSkipsUpdaterAndCopiesSubfolders()
        {
            String source = newFolder(), dest = newFolder();
            write(Path.Combine(source, "a.txt"), "new");
            write(Path.Combine(source, "UPDATER.exe"), "self");
            write(Path.Combine(source, "sub", "b.txt"), "sub");
            write(Path.Combine(dest, "a.txt"), "old");

            // The assertions expect an existing a.txt to be overwritten, subfolders to be copied,
            // and the upper-case UPDATER.exe to be left out.
            Assert.True(FileCopier.copyDir(source, dest));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.Equal("sub", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));
            Assert.False(File.Exists(Path.Combine(dest, "UPDATER.exe")));
        }

        [Fact]
        public void copyDirStopsAtFirstFailedCopy()
        {
            String source = newFolder(), dest = newFolder();
            write(Path.Combine(source, "x", "f.txt"), "x");
            write(Path.Combine(source, "y", "f.txt"), "y");
            // The order comes from Directory.GetDirectories, so the blocking file targets the
            // subfolder listed first; the test assumes copyDir visits subfolders in that same
            // order.
            var order = Directory.GetDirectories(source).Select(Path.GetFileName).ToArray();
            // A file where the first subfolder must go makes its copy fail.
            write(Path.Combine(dest, order[0]), "blocks");

            Assert.False(FileCopier.copyDir(source, dest));
            // If the second subfolder is missing, copying stopped at the first failure rather than
            // carrying on.
            Assert.False(Directory.Exists(Path.Combine(dest, order[1])));
        }

        /// <summary>
        /// This web-starter.exe from the test output folder serves both as the installed program
        /// and as the new version to copy in.
        /// </summary>
        private static readonly String stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web-starter.exe");

        /// <summary>
        /// Runs updater.exe from root/web-starter/updater, which holds a.txt, sub/b.txt and a new web-starter.exe,
        /// then kills and returns the web-starters it started in root.
        /// </summary>
        private static Process[] runUpdater(String root, out Process run)
        {
            var updater = Path.Combine(root, "web-starter", "updater");
            write(Path.Combine(updater, "sub", "b.txt"), "sub");
            write(Path.Combine(updater, "a.txt"), "new");
            File.Copy(typeof(FileCopier).Assembly.Location, Path.Combine(updater, "updater.exe"));
            File.Copy(stub, Path.Combine(updater, "web-starter.exe"));

            // Standard input is redirected and then closed at once, so any read of input reaches
            // end of stream instead of waiting; the run gets at most 60000 ms.
            var info = new ProcessStartInfo("mono", Path.Combine(updater, "updater.exe")) { UseShellExecute = false, RedirectStandardInput = true };
            run = Process.Start(info);
            run.StandardInput.Close();
            Assert.True(run.WaitForExit(60000));

            // Only processes whose executable is root/web-starter.exe count, so web-starters
            // running elsewhere are ignored.
            var started = Process.GetProcessesByName("web-starter").Where(p => p.MainModule.FileName == Path.Combine(root, "web-starter.exe")).ToArray();
            foreach (var p in started) p.Kill();
            return started;
        }

        [Fact]
        public void updaterKillsCopiesAndStartsWebStarter()
        {
            var root = newFolder();
            var installed = Path.Combine(root, "web-starter.exe");
            File.Copy(stub, installed);
            var old = Process.Start(installed);

            Process run;
            var started = runUpdater(root, out run);
            // The old instance must exit within five seconds, which shows the updater stopped it.
            Assert.True(old.WaitForExit(5000));
            Assert.Equal("new", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal("sub", File.ReadAllText(Path.Combine(root, "sub", "b.txt")));
            // updater.exe comes from the source folder but must not end up in root.
            Assert.False(File.Exists(Path.Combine(root, "updater.exe")));
            Assert.Single(started);
        }

        [Fact]
        public void updaterStartsNoWebStarterAfterAFailedCopy()
        {
            var root = newFolder();
            // A file where the subfolder must go makes its copy fail.
            write(Path.Combine(root, "sub"), "blocks");

            Process run;
            Assert.Empty(runUpdater(root, out run));
            // A nonzero exit code reports the failed copy.
            Assert.NotEqual(0, run.ExitCode);
        }
    }
}
