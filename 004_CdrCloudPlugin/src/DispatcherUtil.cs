using System;
using System.Runtime;
using System.Security.Permissions;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    /// <summary>
    /// Waits without blocking the UI by spinning and pumping queued messages until the time is up.
    /// The CPU stays busy for the whole wait.
    /// </summary>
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

    internal class DispatcherHelper
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            // The Background-priority callback ends the nested frame, so PushFrame first runs
            // every pending item of higher priority, such as input and rendering, and then
            // returns.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            try { Dispatcher.PushFrame(frame); }
            catch (InvalidOperationException) { }
        }

        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
