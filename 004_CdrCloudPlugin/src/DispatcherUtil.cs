/*
 * Waits without returning to the caller: a busy loop calls DispatcherHelper.DoEvents on each pass
 * until Environment.TickCount has moved by at least milliSecond.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    public class DispatcherUtil
    {
        /// <summary>
        /// 延迟毫秒
        /// </summary>
        public static void Delay(int milliSecond)
        {
            int start = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - start) < milliSecond)
            {
                DispatcherHelper.DoEvents();
            }
        }       
    }
}
