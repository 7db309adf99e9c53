/*
 * Starts FindCdr on a thread-pool task, using a finder shared through AppManager, then runs the
 * WPF application with FrmCheck as its main window, passing whether the first argument is /auto.
 */
using System;
using System.Windows;
using System.Threading.Tasks;

namespace CdrCloudPlugin
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Exceptions thrown inside the background FindCdr task bypass this handler.
            try
            {
                // 如果是自动启动参数
                bool isAutoMode = args.Length > 0 && args[0] == "/auto";
                AppManager.cdrFinder = new CdrFinder();
                // 开始查找cdr目录
                Task.Run(() => { AppManager.cdrFinder.FindCdr(); });
                // 启动WPF应用
                var app = new Application();
                app.Run(new FrmCheck(isAutoMode));
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化云插件安装程序发生异常：" + e.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
