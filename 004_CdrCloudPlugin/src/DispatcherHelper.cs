/*
 * Processes the current thread's pending dispatcher work before returning. DoEvents pushes a
 * nested frame and queues ExitFrames at Background priority, so the frame ends once all work of
 * higher priority has run.
 */
using System;
using System.Security.Permissions;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    internal class DispatcherHelper
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            // PushFrame throws InvalidOperationException when dispatcher processing is disabled or
            // the dispatcher is shutting down; the call then just returns.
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
