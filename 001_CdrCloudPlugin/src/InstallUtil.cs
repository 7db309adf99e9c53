/*
 * Writes the add-on into one CorelDRAW program folder per call, then records every install in the
 * shared system folder. The caller calls InstallAddon once per version and collects the add-on
 * folders it returns. It then passes them to SaveInstallInfo, which merges them with the folders
 * already listed in INSTALLED_PATH_FILE and also writes the uninstaller, the updater and the
 * machine code there. Neither method catches file errors; they reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CdrCloudPlugin.Properties;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 安装云插件的文件操作：写入各CDR版本的插件目录，以及系统目录中卸载程序读取的文件。
    /// </summary>
    public class InstallUtil
    {
        /// <summary>
        /// 已安装的插件目录列表，一行一个，卸载程序读取并删除
        /// </summary>
        public static readonly string INSTALLED_PATH_FILE = CcpPathConstant.CCP_SYSTEM_PATH + "\\ccp_addon_installed_path.txt";

        /// <summary>
        /// 机器码文件，卸载程序读取
        /// </summary>
        public static readonly string MACHINE_CODE_FILE = CcpPathConstant.CCP_SYSTEM_PATH + "\\ccp_m_e8c8d3ffa2e44a12809539bf67d33485.txt";

        /// <summary>
        /// 安装到一个CDR版本，返回插件目录
        /// </summary>
        /// <param name="programPath">CorelDRW.exe 所在的程序目录</param>
        public static string InstallAddon(string programPath)
        {
            // Plain concatenation with no separator added. The installer tests read the files back
            // from program\Addons\CdrCloudPlugin.
            string addonPath = programPath + CcpPathConstant.CCP_FOLDER_NAME;
            LogUtil.LogMessage("开始安装云插件到：" + addonPath);
            // CreateDirectory does nothing if the folder exists, so a reinstall overwrites the two
            // DLLs in place.
            Directory.CreateDirectory(addonPath);
            File.WriteAllBytes(addonPath + "\\AllaVel.CdrCloudPlugin.Sdk.dll", Resources.AllaVel_CdrCloudPlugin_Sdk);
            File.WriteAllBytes(addonPath + "\\Newtonsoft.Json.dll", Resources.Newtonsoft_Json);
            LogUtil.LogMessage("√ 云插件已安装到：" + addonPath);
            return addonPath;
        }

        /// <summary>
        /// 写入系统目录：合并已安装的插件目录列表（不重复），卸载程序、更新程序和机器码
        /// </summary>
        public static void SaveInstallInfo(IEnumerable<string> addonPaths)
        {
            Directory.CreateDirectory(CcpPathConstant.CCP_SYSTEM_PATH);
            // A missing list file counts as an empty list.
            IEnumerable<string> savedPaths = File.Exists(INSTALLED_PATH_FILE) ? File.ReadAllLines(INSTALLED_PATH_FILE) : new string[0];
            // Saved paths come first, then new ones in call order. Each is trimmed, blanks are
            // dropped, and duplicates that differ only in case keep their first spelling. Example:
            // saved "C:\A\Addons\X" plus new " c:\a\addons\x " and "C:\B\Addons\X" gives
            // "C:\A\Addons\X", "C:\B\Addons\X".
            List<string> paths = savedPaths.Concat(addonPaths)
                .Select(path => path.Trim())
                .Where(path => path.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            // Overwrites the whole file with the merged list.
            File.WriteAllLines(INSTALLED_PATH_FILE, paths);
            LogUtil.LogMessage("已保存云插件安装目录列表：" + string.Join(",", paths));

            File.WriteAllBytes(CcpPathConstant.CCP_SYSTEM_PATH + "\\uninstaller.exe", Resources.uninstaller);
            File.WriteAllBytes(CcpPathConstant.CCP_SYSTEM_PATH + "\\update.exe", Resources.update);
            File.WriteAllText(MACHINE_CODE_FILE, AppManager.machineCode);
            LogUtil.LogMessage("已写入卸载程序、更新程序和机器码到：" + CcpPathConstant.CCP_SYSTEM_PATH);
        }
    }
}
