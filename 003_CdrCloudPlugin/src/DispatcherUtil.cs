/*
 * Wraps DispatcherHelper.DoEvents and adds Delay, a busy wait that calls it repeatedly until the
 * tick count has advanced by the given number of milliseconds.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    public class DispatcherUtil
    {
        public static void DoEvents()
        {
            DispatcherHelper.DoEvents();
        }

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
