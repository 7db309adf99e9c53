/*
 * Entry point: creates the WPF Application and runs FrmMain as its main window until it ends. Any
 * exception from building or running the window is shown in one error box.
 */
using System;
using System.Security.Cryptography;
using System.Windows;

namespace CdrCloudPlugin
{
    internal static class Program
    {
        /// <summary>
        /// 程序主入口的异常捕获。
        /// </summary>        
        [STAThread]
        private static void Main()
        {
            try
            {
                Application app = new Application();
                app.Run(new FrmMain());
            }
            catch (Exception ex)
            {    
                MessageBox.Show("初始化云插件卸载程序发生异常：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }           
        }
    }
}
