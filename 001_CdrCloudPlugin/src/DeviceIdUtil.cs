/*
 * Builds a machine identifier by reading hardware properties through WMI, joining them with a
 * fixed suffix and hashing the text with Md5Util into 32 hex characters. The baseboard serial,
 * product and manufacturer are the first choice, and CPU ID plus disk serial is the second.
 * Machine name, user name, system drive size and the current date form the last resort. Every WMI
 * lookup goes through GetWmiProperty, which turns errors and missing data into empty strings.
 */
using System;
using System.Security.Cryptography;
using System.Management;
using System.IO;

namespace CdrCloudPlugin
{
    public class DeviceIdUtil
    {
        /// <summary>
        /// 获取设备唯一性标识符
        /// </summary>
        public static string ComputeDeviceId()
        {
            string deviceInfo = "";

            try
            {
                // 方法1：使用主板序列号（推荐）
                string boardSerial = GetWmiProperty("Win32_BaseBoard", "SerialNumber");
                // Each lookup returns an empty string on failure instead of throwing, so an empty
                // board serial switches the combination to CPU ID plus disk serial, and when those
                // are empty too, to the fallback below.
                string boardProduct = GetWmiProperty("Win32_BaseBoard", "Product");
                string boardManufacturer = GetWmiProperty("Win32_BaseBoard", "Manufacturer");

                // 方法2：使用CPU ID
                string cpuId = GetWmiProperty("Win32_Processor", "ProcessorId");

                // 方法3：使用硬盘序列号
                string diskSerial = GetWmiProperty("Win32_DiskDrive", "SerialNumber");

                // 组合多个特征值
                deviceInfo = !string.IsNullOrEmpty(boardSerial) ? 
                    (boardSerial + boardProduct + boardManufacturer + "Uo5L") :
                    !string.IsNullOrEmpty(cpuId + diskSerial) ? (cpuId + diskSerial + "Uo5L") : GetFallbackDeviceInfo();
            }
            catch
            {
                // 备用组合：系统特征 + 时间戳
                deviceInfo = GetFallbackDeviceInfo();
            }

            // 生成MD5哈希 生成固定长度
            return Md5Util.GetMd5OfString(deviceInfo);
        }

        private static string GetWmiProperty(string className, string propertyName)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    $"SELECT {propertyName} FROM {className}"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // Only the first instance returned counts, so on a machine with several
                        // disks only one disk's serial is used; a null property becomes an empty
                        // string.
                        return obj[propertyName]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            // Reached when the query returns no instances.
            return string.Empty;
        }

        private static string GetFallbackDeviceInfo()
        {
            string machineName = Environment.MachineName;
            string userName = Environment.UserName;
            string systemDrive = GetVolumeSerial();

            // The date part changes every day, so an ID derived from this text also changes daily.
            return $"{machineName}_{userName}_{systemDrive}_Uo8L_{DateTime.Now:yyyyMMdd}";
        }

        private static string GetVolumeSerial()
        {
            try
            {
                DriveInfo systemDrive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
                long totalSize = systemDrive.TotalSize;
                // Returns the system drive's total size in hex, for example 1073741824 bytes gives
                // 40000000, or "0" on any failure.
                return totalSize.ToString("X");
            }
            catch
            {
                return "0";
            }
        }
    }


}
