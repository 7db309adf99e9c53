using System;

namespace CorelPlugin.Util
{
    /// <summary>
    /// 宿主窗口相关的对话框工具类
    /// </summary>
    public static class DialogUtil
    {
        /// <summary>
        /// Whether there is a host window to put a dialog over.
        /// </summary>
        public static bool IsExtendedByChildWindow()
        {
            return ComUtil.GetHWND() != IntPtr.Zero;
        }
    }
}
