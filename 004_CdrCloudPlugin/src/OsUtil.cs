/*
 * Gathers machine facts as strings for the feedback report, plus system-drive and .NET release
 * helpers. The OS name comes from WMI, with two fallbacks. The bitness comes from the environment,
 * with WMI and pointer-size fallbacks. The .NET version is mapped from the Release value under the
 * registry's v4 Full key.
 */
using System;
using Microsoft.Win32;
using System.Management;

namespace CdrCloudPlugin
{
    public class OsUtil
    {
        /// <summary>
        /// 获取操作系统名称
        /// </summary>
        /// <returns></returns>
        public static string GetOSFriendlyName()
        {
            try
            {
                string result = string.Empty;
                // Takes the Caption of the first instance that has one; if none does, the result
                // stays empty and no fallback is used.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject os in searcher.Get())
                    {
                        if (os["Caption"] != null)
                        {
                            result = os["Caption"].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (ManagementException)
            {
                // A WMI failure falls back to the runtime's OS version text; any other exception
                // gives Unknown OS.
                return Environment.OSVersion.ToString();
            }
            catch (Exception)
            {
                return "Unknown OS";
            }
        }

        public static string GetOsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string GetOsBit()
        {
            try
            {
                // 首选方法：使用Environment.Is64BitOperatingSystem
                return Environment.Is64BitOperatingSystem ? "64" : "32";
            }
            catch
            {
                try
                {
                    // 备用方案1：通过WMI查询处理器地址宽度
                    using (var searcher = new ManagementObjectSearcher("SELECT AddressWidth FROM Win32_Processor"))
                    {
                        // Reports the first processor's AddressWidth, such as 64; if none has one,
                        // this process's pointer size decides, giving 32 for a 32-bit process.
                        foreach (ManagementObject obj in searcher.Get())
                        {
                            if (obj["AddressWidth"] != null)
                                return obj["AddressWidth"].ToString();
                        }
                    }
                    // 备用方案2：通过指针大小判断
                    return IntPtr.Size == 8 ? "64" : "32";
                }
                catch
                {
                    return "Unknown";
                }
            }
        }

        public static string GetOsCurrentUsername()
        {
            return Environment.UserName;
        }

        public static string GetSystemDrive()
        {
            // Yields the system drive letter alone in lower case, so C: becomes c, for comparison
            // with a path's first character.
            return Environment.GetEnvironmentVariable("systemdrive").Replace(":", string.Empty).ToLower();
        }

        public static bool IsPathInSystemDisk(string path)
        {
            string systemDriveLetter = GetSystemDrive();
            // Only the first character counts: with system drive C:, D:\Tools gives false and c:\x
            // gives true.
            return path != null && path.Length >= 1 && (path.Substring(0, 1).ToLower().Equals(systemDriveLetter));
        }

        /// <summary>
        /// 获取.Net Framework 的版本
        /// </summary>
        /// <returns></returns>
        public static int GetNetFrameworkVersion()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // Reads the Release value through the 32-bit registry view.
                return Int32.Parse(ndpKey.GetValue("Release").ToString());
            }               
        }

        /// <summary>
        /// 获取.Net Framework 的版本
        /// </summary>
        /// <returns></returns>
        public static string GetNetFrameworkVersionString()
        {
            string version = "unknown";
            int releaseKey = GetNetFrameworkVersion();
            // Each test overwrites the last, so the highest threshold reached wins: 461808 stops
            // at 4.7.2, and anything below 378389 stays unknown.
            if (releaseKey >= 378389) version = "4.5";
            if (releaseKey >= 378675) version = "4.5.1";
            if (releaseKey >= 379893) version = "4.5.2";
            if (releaseKey >= 393295) version = "4.6";
            if (releaseKey >= 394254) version = "4.6.1";
            if (releaseKey >= 394802) version = "4.6.2";
            if (releaseKey >= 460798) version = "4.7";
            if (releaseKey >= 461308) version = "4.7.1";
            if (releaseKey >= 461808) version = "4.7.2";
            if (releaseKey >= 528040) version = "4.8或以上";
            return version;
        }
    }
}
