/*
 * Collects operating-system facts: machine and user names, OS caption and version, 32- or 64-bit,
 * administrator membership, the system drive and the installed .NET Framework 4.x release. Most
 * lookups use Environment; the caption and one bitness path use WMI, and administrator status uses
 * WindowsPrincipal. Failures are mostly turned into fallback values, but GetSystemDrive and the
 * .NET Framework readers let exceptions reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Management;
using System.Security.Principal;

namespace CdrCloudPlugin
{
    public class OsUtil
    {
        /// <summary>
        /// 电脑机器名称
        /// </summary>
        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 操作系统名称（跨.NET版本兼容）
        /// </summary>
        public static string GetOSFriendlyName()
        {
            try
            {
                // Stays empty if WMI returns no instance with a non-null Caption.
                string result = string.Empty;
                // 使用兼容性更好的查询方式
                using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject os in searcher.Get())
                    {
                        if (os["Caption"] != null)
                        {
                            result = os["Caption"].ToString();
                            break; // 只取第一个结果
                        }
                    }
                }
                return result;
            }
            catch (ManagementException)
            {
                // WMI相关错误处理
                return Environment.OSVersion.ToString();
            }
            catch (Exception)
            {
                // 其他异常处理
                return "Unknown OS";
            }
        }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public static string GetOsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 操作系统位数（32位/64位）
        /// </summary>
        public static string GetOsBit()
        {
            try
            {
                // 方法1：使用Environment.Is64BitOperatingSystem（.NET 4.0+）
                if (Environment.Is64BitOperatingSystem)
                {
                    // This property answers directly; the WMI and pointer-size paths below only
                    // run if it throws.
                    return "64";
                }
                return "32";
            }
            catch
            {
                try
                {
                    // 方法2：通过WMI查询（兼容所有.NET版本）
                    using (var searcher = new ManagementObjectSearcher("SELECT AddressWidth FROM Win32_Processor"))
                    {
                        // AddressWidth is returned as WMI reports it; the pointer-size fallback
                        // after this loop reflects the current process, so a 32-bit process gives
                        // "32" even on a 64-bit OS.
                        foreach (ManagementObject cpu in searcher.Get())
                        {
                            if (cpu["AddressWidth"] != null)
                            {
                                return cpu["AddressWidth"].ToString();
                            }
                        }
                    }

                    // 方法3：通过指针大小判断
                    return IntPtr.Size == 8 ? "64" : "32";
                }
                catch
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// 操作系统当前用户名
        /// </summary>
        public static string GetOsCurrentUsername()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// 当前用户是否为管理员(改进版)
        /// </summary>
        public static bool IsOsCurrentAdminUser()
        {
            try
            {
                // Any failure, such as being unable to get the identity, reports the user as not
                // an administrator.
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);

                    // 方法1：直接检查内置管理员角色
                    if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        return true;
                    }

                    // 方法2：通过SID检查（更可靠）
                    SecurityIdentifier adminSid = new SecurityIdentifier(
                        WellKnownSidType.BuiltinAdministratorsSid, null);
                    return principal.IsInRole(adminSid);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 当前系统盘盘符
        /// </summary>
        public static string GetSystemDrive()
        {
            // Turns "C:" into "c" so that callers can compare single letters.
            return Environment.GetEnvironmentVariable("systemdrive").Replace(":", "").ToLower();
        }

        /// <summary>
        /// 指定的路径是否在系统盘
        /// </summary>
        /// <param name="path">要检查的路径</param>
        public static bool IsPathInSystemDisk(string path)
        {
            string systemDrive = OsUtil.GetSystemDrive();
            // Compares only the first character, case-insensitively: "D:\data" against system
            // drive "c" gives false, and null or empty input gives false.
            return path != null && path.Length >= 1 && path.Substring(0, 1).ToLower().Equals(systemDrive);
        }

        /// <summary>
        /// 是否是Win7操作系统
        /// </summary>
        public static bool IsWindows7()
        {
            try
            {
                // Windows 7 is NT version 6.1.
                return Environment.OSVersion.Platform == PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major == 6
                    && Environment.OSVersion.Version.Minor == 1;
            }
            catch
            { }

            return false;
        }

        #region .net framework版本号

        /// <summary>
        /// 获取系统当前安装Framework的最新版本号（注册表值）
        /// </summary>
        public static int GetNetFrameworkVersion()
        {
            // Reads the Release value from the 32-bit registry view; a missing key or value makes
            // this method throw.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                                                .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            { return int.Parse(key.GetValue("Release").ToString()); }
        }

        /// <summary>
        /// 获取当前系统当前.NET Framework版本号
        /// </summary>
        public static string GetNetFrameworkVersionString()
        {
            string NetVerStr = "unknown";
            // Exceptions from the registry read propagate to the caller.
            int verVal = GetNetFrameworkVersion();

            // Each ascending check overwrites the result, so the highest threshold reached wins:
            // 461808 passes every check up to the 4.7.2 one and gives "4.7.2", while any value
            // below 378389 stays "unknown".
            if (verVal >= 378389)//v4.5
            { NetVerStr = "4.5"; }

            if (verVal >= 378675)//v4.5.1
            { NetVerStr = "4.5.1"; }

            if (verVal >= 379893)//v4.5.2
            { NetVerStr = "4.5.2"; }

            if (verVal >= 393295)//v4.6
            { NetVerStr = "4.6"; }

            if (verVal >= 394254)//v4.6.1
            { NetVerStr = "4.6.1"; }

            if (verVal >= 394802)//v4.6.2
            { NetVerStr = "4.6.2"; }

            if (verVal >= 460798)//v4.7
            { NetVerStr = "4.7"; }

            if (verVal >= 461308)//v4.7.1
            { NetVerStr = "4.7.1"; }

            if (verVal >= 461808)//v4.7.2
            { NetVerStr = "4.7.2"; }

            if (verVal >= 528040)//v4.8及其以上
            { NetVerStr = "4.8或以上"; }

            return NetVerStr;
        }

        #endregion .net framework版本号
    }
}
