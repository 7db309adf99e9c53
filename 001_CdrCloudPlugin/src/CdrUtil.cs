/*
 * Answers two questions about CorelDRAW on this machine: whether a running CorelDRW process has a
 * major product version of 17 or higher, and which executables are registered as open commands
 * under HKEY_CLASSES_ROOT. The running check gets each process's executable path, falling back to
 * a WMI query when the module can't be read, then reads the file version and parses its leading
 * number. The installed check rebuilds the shared key list on every call and collects the quoted
 * paths that exist on disk. Both checks swallow per-item errors and keep going.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace CdrCloudPlugin
{
    public class CdrUtil
    {
        /// <summary>
        /// Shared static list of the registry key paths probed by GetCdrExeList; it is cleared and
        /// refilled on each call, so it only reflects the most recent call.
        /// </summary>
        private static List<string> cdrRegKeyMapping = new List<string>();

        /// <summary>
        /// 是否有X7及以上版本的CorelDRAW正在运行
        /// </summary>
        public static bool IsCorelDrawX7OrLaterRunning()
        {
            // Any failure, including one while enumerating processes, yields false rather than an
            // exception.
            try
            {
                Process[] processes = Process.GetProcessesByName("CorelDRW");
                if (processes.Length == 0)
                {
                    return false;
                }

                foreach (Process process in processes)
                {
                    try
                    {
                        // A null or empty path means the module was unreadable and WMI gave
                        // nothing, so this process is skipped.
                        string exePath = GetProcessPath(process);
                        if (string.IsNullOrEmpty(exePath))
                        {
                            continue;
                        }

                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(exePath);
                        if (versionInfo == null || string.IsNullOrEmpty(versionInfo.ProductVersion))
                        {
                            continue;
                        }

                        // X7 对应主版本号 17
                        int majorVersion;
                        // For a ProductVersion such as 17.6.0.1021 the parsed major version is 17,
                        // which passes; any 16.x version fails.
                        if (TryParseCorelVersion(versionInfo.ProductVersion, out majorVersion) && majorVersion >= 17)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // An error for one process only skips that process, so later processes are
                        // still checked.
                        continue;
                    }
                    finally
                    {
                        // Each process that is inspected is disposed here, whichever way its
                        // iteration ends.
                        process.Dispose();
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取进程的可执行文件路径，无权限时通过WMI查询
        /// </summary>
        private static string GetProcessPath(Process process)
        {
            try
            {
                // MainModule throws Win32Exception when the process's modules can't be read, for
                // example without enough rights, and that case goes to WMI.
                return process.MainModule?.FileName;
            }
            catch (Win32Exception)
            {
                try
                {
                    string query = string.Format("SELECT ExecutablePath FROM Win32_Process WHERE ProcessId = {0}", process.Id);
                    using (var searcher = new ManagementObjectSearcher(query))
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        // Returns the first matching row's ExecutablePath, or null when there is
                        // no row or the value is null.
                        return results.Cast<ManagementObject>()
                            .Select(mo => mo["ExecutablePath"]?.ToString())
                            .FirstOrDefault();
                    }
                }
                catch
                {
                    // Any WMI failure maps to null, which the caller treats as a skip.
                    return null;
                }
            }
        }

        /// <summary>
        /// 解析版本字符串中的主版本号
        /// </summary>
        private static bool TryParseCorelVersion(string versionString, out int majorVersion)
        {
            majorVersion = 0;
            if (string.IsNullOrEmpty(versionString))
            {
                return false;
            }

            try
            {
                // Only the first dot-separated part counts: '17.6.0' gives 17, while a non-numeric
                // first part makes TryParse fail and return false.
                string[] parts = versionString.Split('.');
                if (parts.Length == 0)
                {
                    return false;
                }
                return int.TryParse(parts[0], out majorVersion);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 从注册表中获取已安装的CorelDRAW可执行文件列表
        /// </summary>
        public static HashSet<string> GetCdrExeList()
        {
            // Uses the default case-sensitive comparer, so the same path spelled in different case
            // is kept twice.
            HashSet<string> exeSet = new HashSet<string>();

            cdrRegKeyMapping.Clear();
            // Versions 14 through 35 inclusive give 22 key paths, for example
            // CorelDRAW.Graphic.17\shell\Open\command.
            for (int version = 14; version <= 35; version++)
            {
                cdrRegKeyMapping.Add("CorelDRAW.Graphic." + version + "\\shell\\Open\\command");
            }

            RegistryKey classesRoot = Registry.ClassesRoot;
            foreach (string keyPath in cdrRegKeyMapping)
            {
                try
                {
                    RegistryKey commandKey = classesRoot.OpenSubKey(keyPath);
                    if (commandKey != null)
                    {
                        // GetValue(null) reads the key's default value, which holds the open
                        // command line.
                        object command = commandKey.GetValue(null);
                        if (command != null)
                        {
                            // Takes the first double-quoted segment, so a command like
                            // "<path>\CorelDRW.exe" "%1" yields the exe path; with no quotes the
                            // group value is empty, File.Exists is false and nothing is added.
                            string exePath = Regex.Match(command.ToString(), "\"([^\"]+)\"").Groups[1].Value;
                            if (File.Exists(exePath))
                            {
                                exeSet.Add(exePath);
                            }
                        }
                        commandKey.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            return exeSet;
        }
    }
}
