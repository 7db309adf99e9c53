using System;
using System.Diagnostics;

namespace CorelPlugin.Util
{
    /// <summary>
    /// 宿主程序相关工具类
    /// </summary>
    public static class ComUtil
    {
        /// <summary>
        /// The add-on runs inside CorelDRAW's own process, so the host's main window is this
        /// process's main window. Zero when the process has none.
        /// </summary>
        public static IntPtr GetHWND()
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
