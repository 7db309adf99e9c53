/*
 * Queries and controls Windows services by exact service name through ServiceController. It also
 * offers two shell paths: opening the services console through a temporary batch file, and
 * deleting a service with sc. Each query takes a fresh snapshot of all services and disposes every
 * controller in a finally block, whether it finds a match, finds none or throws.
 */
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
            // Goes through WindowsCmdUtil, so the caller blocks until the generated batch file
            // finishes.
            WindowsCmdUtil.RunCmd("services.msc");
        }

        /**
         * 判断指定服务是否存在
         */
        public static bool IsServiceInstalled(string serviceName)
        {
            var services = ServiceController.GetServices();
            try
            {
                foreach (var service in services)
                {
                    // Equals is ordinal and case-sensitive, so the argument must match the
                    // service's key name exactly.
                    if (service.ServiceName.Equals(serviceName))
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                DisposeAll(services);
            }
        }

        /**
         * 判断指定服务是否已经在运行
         */
        public static bool IsServiceRunning(string serviceName)
        {
            var services = ServiceController.GetServices();
            try
            {
                foreach (var service in services)
                {
                    if (service.ServiceName.Equals(serviceName))
                    {
                        // A matching service that is stopped or pending does not return true, and
                        // the loop keeps searching.
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            finally
            {
                DisposeAll(services);
            }
        }

        /**
         * 停止指定服务
         */
        public static void StopService(string serviceName)
        {
            ServiceController scToStop = null;
            var services = ServiceController.GetServices();
            try
            {
                foreach (var service in services)
                {
                    if (service.ServiceName.Equals(serviceName))
                    {
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            // The chosen controller belongs to the array, so Stop must be called
                            // before the finally block disposes it.
                            scToStop = service;
                            break;
                        }
                    }
                }
                if (scToStop != null)
                {
                    // Stop only sends the stop request and returns without waiting for the service
                    // to reach Stopped.
                    scToStop.Stop();
                }
            }
            finally
            {
                DisposeAll(services);
            }
        }

        /**
         * 释放服务列表中的每个服务句柄
         */
        private static void DisposeAll(ServiceController[] services)
        {
            foreach (var service in services)
            {
                service.Dispose();
            }
        }

        /**
         * 卸载指定服务
         */
        public static void UninstallService(string serviceName)
        {
            // Quotes are removed and null becomes empty, so the argument stays one quoted token;
            // the sc process is started but not awaited.
            Process.Start("sc", "delete \"" + (serviceName ?? "").Replace("\"", "") + "\"")?.Dispose();
        }
    }
}
