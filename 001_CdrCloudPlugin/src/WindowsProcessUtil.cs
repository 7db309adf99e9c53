/*
 * Finds running processes whose names contain a given substring, and either reports whether any
 * exists or kills every match; each Process object in the snapshot is disposed when the loop
 * reaches it.
 */
using System.Diagnostics;

namespace CdrCloudPlugin
{
    /**
     * windows进程助手
     */
    public class WindowsProcessUtil
    {
        /**
         * 判断指定进程是否存在
         */
        public static bool IsProcessExists(string processName)
        {
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    // The match is an ordinal, case-sensitive substring test, so "ab" matches
                    // "xaby" but not "AB".
                    if (process.ProcessName.Contains(processName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /**
         * 杀死指定程序
         */
        public static void KillProcess(string processName)
        {
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    if (process.ProcessName.Contains(processName))
                    {
                        process.Kill();
                    }
                }
            }
        }
    }
}
