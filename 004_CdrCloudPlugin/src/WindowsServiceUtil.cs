/*
 * Checks, stops and removes a Windows service by exact name. The three query methods each take a
 * fresh snapshot from ServiceController.GetServices and scan it. Each disposes every controller in
 * a finally block, whatever the result. Removal goes through the sc command instead.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace CdrCloudPlugin
{
    public class WindowsServiceUtil
    {
        /// <summary>
        /// 判断服务是否存在
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool IsServiceInstalled(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            try
            {
                foreach (ServiceController service in services)
                {
                    // String.Equals compares ordinally, so a name differing only in case is not
                    // found.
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

        /// <summary>
        /// 判断服务是否正在运行
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool IsServiceRunning(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            try
            {
                foreach (ServiceController service in services)
                {
                    // Any other state, including StopPending, counts as not running.
                    if (service.ServiceName.Equals(serviceName) && service.Status == ServiceControllerStatus.Running)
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

        /// <summary>
        /// 停止一个服务
        /// </summary>
        /// <param name="serviceName"></param>
        public static void StopService(string serviceName)
        {
            ServiceController targetService = null;
            ServiceController[] services = ServiceController.GetServices();
            try
            {
                foreach (ServiceController service in services)
                {
                    if (service.ServiceName.Equals(serviceName) && service.Status == ServiceControllerStatus.Running)
                    {
                        targetService = service;
                        break;
                    }
                }
                if (targetService != null)
                {
                    // Stop sends the request and returns without waiting for the Stopped state, so
                    // callers pause and poll afterwards.
                    targetService.Stop();
                }
            }
            finally
            {
                DisposeAll(services);
            }
        }

        /// <summary>
        /// 释放服务列表中的每个服务句柄
        /// </summary>
        private static void DisposeAll(ServiceController[] services)
        {
            foreach (ServiceController service in services)
            {
                service.Dispose();
            }
        }

        /// <summary>
        /// 卸载服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        public static void UninstallService(string serviceName)
        {
            // Starts sc delete and returns at once, without waiting or reading its result; callers
            // check IsServiceInstalled again to see whether it worked.
            Process.Start("sc", "delete " + serviceName)?.Dispose();
        }
    }
}
