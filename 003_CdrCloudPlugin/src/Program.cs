/*
 * Starts on an STA thread, as WPF requires, runs FrmMain as the main window, and shows any
 * exception that escapes Run in an error box.
 */
using System;
using System.Windows;

namespace CdrCloudPlugin
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                var application = new Application();
                application.Run(new FrmMain());
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化云插件更新程序发生异常：" + e.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
