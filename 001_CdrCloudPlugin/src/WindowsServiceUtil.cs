using System.Diagnostics;
using System.ServiceProcess;

namespace CdrCloudPlugin
{
    /**
     * windows服务助手
     */
    public class WindowsServiceUtil
    {
        /**
         * 开启windows服务窗口
         */
        public static void OpenServiceWindows()
        {
            // This goes through the batch runner, which waits for the batch to exit.
            WindowsCmdUtil.RunCmd("services.msc");
        }

        /**
         * 判断指定服务是否存在
         */
        public static bool IsServiceInstalled(string serviceName)
        {
            foreach (var service in ServiceController.GetServices())
            {
                // Equals is ordinal and case-sensitive, so the name must match the service's
                // ServiceName exactly, not its display name.
                if (service.ServiceName.Equals(serviceName))
                {
                    return true;
                }
            }
            return false;
        }

        /**
         * 判断指定服务是否已经在运行
         */
        public static bool IsServiceRunning(string serviceName)
        {
            foreach (var service in ServiceController.GetServices())
            {
                if (service.ServiceName.Equals(serviceName))
                {
                    // A service that is starting, paused or stopping counts as not running.
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /**
         * 停止指定服务
         */
        public static void StopService(string serviceName)
        {
            ServiceController scToStop = null;
            foreach (var service in ServiceController.GetServices())
            {
                if (service.ServiceName.Equals(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        scToStop = service;
                        break;
                    }
                }
            }
            if (scToStop != null)
            {
                // Stop only sends the request and does not wait for the stopped state. Only a
                // running service is stopped; a missing or already stopped one is a silent no-op.
                scToStop.Stop();
            }
        }

        /**
         * 卸载指定服务
         */
        public static void UninstallService(string serviceName)
        {
            // Quotes are stripped from the name and null becomes an empty name, so the argument
            // stays one quoted token. The process is started and not awaited, so the service may
            // still exist when this returns.
            Process.Start("sc", "delete \"" + (serviceName ?? "").Replace("\"", "") + "\"")?.Dispose();
        }
    }
}
