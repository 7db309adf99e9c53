/*
 * Finds and kills processes by name fragment. Both methods scan all processes and match when
 * ProcessName contains the given text, so nginx also matches nginx-service. Each Process object
 * the loop visits is disposed.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace CdrCloudPlugin
{
    public class WindowsProcessUtil
    {
        /// <summary>
        /// 判断进程是否存在
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static bool IsProcessExists(string processName)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                using (process)
                {
                    if (process.ProcessName.Contains(processName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void KillProcess(string processName)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                using (process)
                {
                    if (process.ProcessName.Contains(processName))
                    {
                        // Kills every match, not just the first; a Kill that throws stops the loop
                        // and reaches the caller.
                        process.Kill();
                    }
                }
            }
        }
    }
}
