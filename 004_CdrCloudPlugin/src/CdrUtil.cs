/*
 * Finds installs of the host drawing application in two ways. One scans running processes for a
 * product version of 17 or above. The other reads each version's shell open command from the
 * registry's classes root. GetCdrAppListSinceX7 rebuilds the shared static version-to-key map on
 * every call. It returns a new dictionary from version name to the folder holding that version's
 * executable, keeping only versions whose key, default value and executable file all exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace CdrCloudPlugin
{
    public class CdrUtil
    {
        // CDR 版本与注册表项的映射
        private static Dictionary<string, string> cdrRegKeyMapping = new Dictionary<string, string>();

        /// <summary>
        /// 检查 CorelDRAW X7 及以后版本是否在运行
        /// </summary>
        public static bool IsCdrX7OrLaterRunning()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                // Matches by substring, so any process whose name contains CorelDRW counts; its
                // main module's file version then decides.
                if (process.ProcessName.Contains("CorelDRW"))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(process.MainModule.FileName);
                    if (versionInfo != null)
                    {
                        string productVersion = versionInfo.ProductVersion;
                        if (productVersion.Contains("."))
                        {
                            if (Int32.Parse(productVersion.Substring(0, productVersion.IndexOf("."))) >= 17) return true;
                        }
                    }
                }
            }
            return false;
        }

        public static Dictionary<string, string> GetCdrAppListSinceX7()
        {
            return GetCdrAppList(true);
        }

        private static Dictionary<string, string> GetCdrAppList(bool afterOrEqualX7)
        {
            cdrRegKeyMapping.Clear();
            // Passing false adds the three older versions first; GetCdrAppListSinceX7 passes true,
            // so only versions 17 to 25 are probed.
            if (!afterOrEqualX7)
            {
                cdrRegKeyMapping.Add("CorelDRAW X4", "CorelDRAW.Graphic.14\\shell\\Open\\command");
                cdrRegKeyMapping.Add("CorelDRAW X5", "CorelDRAW.Graphic.15\\shell\\Open\\command");
                cdrRegKeyMapping.Add("CorelDRAW X6", "CorelDRAW.Graphic.16\\shell\\Open\\command");
            }
            cdrRegKeyMapping.Add("CorelDRAW X7", "CorelDRAW.Graphic.17\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW X8", "CorelDRAW.Graphic.18\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2017", "CorelDRAW.Graphic.19\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2018", "CorelDRAW.Graphic.20\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2019", "CorelDRAW.Graphic.21\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2020", "CorelDRAW.Graphic.22\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2021", "CorelDRAW.Graphic.23\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2022", "CorelDRAW.Graphic.24\\shell\\Open\\command");
            cdrRegKeyMapping.Add("CorelDRAW 2023", "CorelDRAW.Graphic.25\\shell\\Open\\command");

            Dictionary<string, string> cdrAppList = new Dictionary<string, string>();
            //注册表子项
            Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
            foreach (string cdrNo in cdrRegKeyMapping.Keys)
            {
                string childKeyPathName = cdrRegKeyMapping[cdrNo];
                // Opened read-only. The result is null when the key does not exist.
                Microsoft.Win32.RegistryKey childKey = rootKey.OpenSubKey(childKeyPathName);
                if (childKey != null)
                {
                    //获取对应子项下默认名的值
                    object unParsedCdrExe = childKey.GetValue(null);
                    if (unParsedCdrExe != null)
                    {
                        // The default value is a command line such as "D:\Apps\Draw\CorelDRW.exe"
                        // "%1"; the regex keeps the text inside the first pair of quotes, here
                        // D:\Apps\Draw\CorelDRW.exe.
                        var cdrExePath = Regex.Match(unParsedCdrExe.ToString(), "\"([^\"]+)\"").Groups[1].Value;
                        FileInfo cdrFile = new FileInfo(cdrExePath);
                        if (cdrFile.Exists)
                        {
                            // Stores the executable's folder, not the file, because the
                            // uninstaller appends Addons\CdrCloudPlugin to it.
                            cdrAppList.Add(cdrNo, cdrFile.Directory.FullName);
                        }
                    }
                    childKey.Close();
                }
            }
            return cdrAppList;
        }
    }
}
