/*
 * xUnit tests for the installer's helpers, run against the real file system and registry of the
 * test machine. They cover CorelDRAW discovery by disk scan and by registry, version comparison,
 * .NET release lookup, the device id, logging and the install itself. Tests that change shared
 * state, such as registry keys or the installed-path list, put it back or delete it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CdrCloudPlugin;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) gives each test its own folder, so runs
        /// never collide.
        /// </summary>
        private static string NewTempDir(string prefix)
        {
            string dir = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string CreateExe(string dir)
        {
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "CorelDRW.exe");
            // An empty file is enough here: the tests only need a file named CorelDRW.exe at that
            // path.
            File.WriteAllText(exe, "");
            return exe;
        }

        [Fact]
        public void FindCdr_FindsAnInstallUnderAScannedRootAndPrefersPrograms64()
        {
            // "/" is a fixed drive here; /tmp passes the first level and "Corel" the keyword filter.
            string install = NewTempDir("ccpCorel");
            try
            {
                Directory.CreateDirectory(Path.Combine(install, "Draw"));
                string exe64 = CreateExe(Path.Combine(install, "Programs64"));
                CreateExe(Path.Combine(install, "Programs"));
                var finder = new CdrFinder();

                finder.FindCdr();

                // Both Programs64 and Programs hold an exe, but only the Programs64 one may be
                // listed.
                Assert.Contains(exe64, finder.GetCdrPathList());
                Assert.DoesNotContain(Path.Combine(install, "Programs", "CorelDRW.exe"), finder.GetCdrPathList());
            }
            finally
            {
                Directory.Delete(install, true);
            }
        }

        [Fact]
        public void GetCdrExeList_ListsRegisteredExesThatExist()
        {
            string dir = NewTempDir("ccp-reg-");
            string exe = CreateExe(Path.Combine(dir, "Programs64"));
            try
            {
                // The value takes the form of an Open command, quoted exe then "%1". Version 30
                // points at a real exe; version 31 points at a file that is never created.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CorelDRAW.Graphic.30\shell\Open\command"))
                    key.SetValue(null, "\"" + exe + "\" \"%1\"");
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CorelDRAW.Graphic.31\shell\Open\command"))
                    key.SetValue(null, "\"" + Path.Combine(dir, "gone.exe") + "\" \"%1\"");

                var exes = CdrUtil.GetCdrExeList();

                Assert.Contains(exe, exes);
                Assert.DoesNotContain(Path.Combine(dir, "gone.exe"), exes);
            }
            finally
            {
                // With false, a missing key does not throw, and deleting the top key removes its
                // whole subtree.
                Registry.ClassesRoot.DeleteSubKeyTree("CorelDRAW.Graphic.30", false);
                Registry.ClassesRoot.DeleteSubKeyTree("CorelDRAW.Graphic.31", false);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CompareVersions_AgainstTheListsMinimum()
        {
            const string min = "17.4.0.887";
            Assert.Equal(-1, VersionCompareUtil.CompareVersions("17.4.0.886", min));
            Assert.Equal(-1, VersionCompareUtil.CompareVersions("17.4", min));
            Assert.Equal(0, VersionCompareUtil.CompareVersions("17.4.0.887.0", min));
            Assert.Equal(1, VersionCompareUtil.CompareVersions("17.10", min));
        }

        [Fact]
        public void NetFrameworkVersion_IsReadFromTheReleaseValue()
        {
            // Uses the 32-bit view of HKLM. The test keeps the old Release value and restores it
            // afterwards, or deletes it if there was none.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                object saved = key.GetValue("Release");
                try
                {
                    // 461808 maps to "4.7.2" and 461807 to "4.7.1", so the step between the two
                    // sits exactly at 461808.
                    key.SetValue("Release", 461808);
                    Assert.Equal(461808, OsUtil.GetNetFrameworkVersion());
                    Assert.Equal("4.7.2", OsUtil.GetNetFrameworkVersionString());

                    key.SetValue("Release", 461807);
                    Assert.Equal("4.7.1", OsUtil.GetNetFrameworkVersionString());
                }
                finally
                {
                    if (saved == null) key.DeleteValue("Release", false);
                    else key.SetValue("Release", saved);
                }
            }
        }

        [Fact]
        public void ComputeDeviceId_WithoutHardwareDataFallsBackToThisMachinesData()
        {
            // No WMI here, so every hardware lookup comes back empty.
            Assert.NotEqual(Md5Util.GetMd5OfString("Uo5L"), DeviceIdUtil.ComputeDeviceId());
        }

        [Fact]
        public async Task LogMessage_WritesUnderTheLogPathFromAnotherThreadBeforeInitLog()
        {
            string line = "scan " + Guid.NewGuid().ToString("N");

            // Task.Run writes from a thread-pool thread, and nothing here calls InitLog first, so
            // the write itself must create the log folder.
            await Task.Run(() => LogUtil.LogMessage(line));

            // The log file name is set per run, so every file in the folder is searched for this
            // test's unique line.
            Assert.Contains(Directory.GetFiles(CcpPathConstant.CCP_LOG_PATH),
                file => File.ReadAllText(file).Contains(line));
        }

        [Fact]
        public void Install_WritesTheAddonIntoEachVersionAndListsEachFolderOnce()
        {
            string root = NewTempDir("ccp-install-");
            string first = Path.Combine(root, "2021", "Programs64");
            string second = Path.Combine(root, "2022", "Programs64");
            string listFile = InstallUtil.INSTALLED_PATH_FILE;
            // Keeps the real list file's content to write back afterwards. If the file did not
            // exist, it is deleted again.
            string saved = File.Exists(listFile) ? File.ReadAllText(listFile) : null;
            try
            {
                Directory.CreateDirectory(CcpPathConstant.CCP_SYSTEM_PATH);
                // Seeds the list with the first add-on folder, so SaveInstallInfo sees it twice;
                // the assertion below expects it only once, in its original place.
                File.WriteAllText(listFile, first + CcpPathConstant.CCP_FOLDER_NAME + Environment.NewLine);

                string firstAddon = InstallUtil.InstallAddon(first);
                string secondAddon = InstallUtil.InstallAddon(second);
                InstallUtil.SaveInstallInfo(new[] { firstAddon, secondAddon });

                foreach (string program in new[] { first, second })
                {
                    string addonDir = Path.Combine(program, "Addons", "CdrCloudPlugin");
                    // GetAssemblyName reads the written DLL's metadata, which shows the resource
                    // bytes form a real assembly with that name.
                    Assert.Equal("AllaVel.CdrCloudPlugin.Sdk", AssemblyName.GetAssemblyName(Path.Combine(addonDir, "AllaVel.CdrCloudPlugin.Sdk.dll")).Name);
                    Assert.Equal("Newtonsoft.Json", AssemblyName.GetAssemblyName(Path.Combine(addonDir, "Newtonsoft.Json.dll")).Name);
                }
                string[] lines = File.ReadAllLines(listFile);
                Assert.Equal(new[] { firstAddon, secondAddon }, lines);
                Assert.All(lines, line => Assert.True(Directory.Exists(line)));
                Assert.True(File.Exists(CcpPathConstant.CCP_SYSTEM_PATH + "\\uninstaller.exe"));
            }
            finally
            {
                if (saved == null) File.Delete(listFile);
                else File.WriteAllText(listFile, saved);
                Directory.Delete(root, true);
            }
        }
    }
}
