/*
 * Thin helpers over DispatcherHelper.DoEvents that pump pending UI work, either once or repeatedly
 * until a delay has passed.
 */
using System;

namespace CdrCloudPlugin
{
    public class DispatcherUtil
    {
        public static void DoEvents()
        {
            DispatcherHelper.DoEvents();
        }

        /// <summary>
        /// 延迟多少毫秒退出
        /// </summary>
        /// <param name="milliSecond">延迟的毫秒数</param>
        public static void Delay(int milliSecond)
        {
            int startTick = Environment.TickCount;
            // Loops on elapsed TickCount and calls DoEvents on each pass, so the UI keeps
            // responding while this thread stays busy.
            while (Math.Abs(Environment.TickCount - startTick) < milliSecond)
            {
                DispatcherHelper.DoEvents();
            }
        }
    }
}
