/*
 * Finds or kills processes by a substring of their name: IsProcessExists stops at the first match,
 * while KillProcess kills every match. Matching is case-sensitive, so "abc" does not match "ABC",
 * and an empty name matches every process. Each Process object that is checked is disposed after
 * use.
 */
using System.Diagnostics;

namespace CdrCloudPlugin
{
    public class WindowsProcessUtil
    {
        public static bool IsProcessExists(string processName)
        {
            Process[] processes = Process.GetProcesses();
            foreach (var process in processes)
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
            foreach (var process in processes)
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
