/*
 * Thin wrappers over the WPF MessageBox that show a modal message with an OK button, an error or
 * information icon and a fixed caption.
 */
using System.Windows;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 消息提示框
    /// </summary>
    public class MsgUtil
    {
        public static void Error(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void Info(string message)
        {
            MessageBox.Show(message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
