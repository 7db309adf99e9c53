/*
 * Runs the installer's environment check window. Four checks each set a pass flag and swap a
 * result icon: the .NET Framework release value, administrator role plus a write test in the local
 * data folder, whether a CorelDRW process is running, and collection of OS and screen details. A
 * DispatcherTimer started after the window renders runs the checks once per start. The re-check
 * link and the CorelDRAW help button restart that timer through DoCheck, after the rows are reset.
 * When all four flags are true, Next is enabled, and in auto-run mode the window moves straight on
 * to the agreement dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    /// <summary>
    /// FrmCheck.xaml 环境检查页面
    /// </summary>
    public partial class FrmCheck : Window
    {
        /// <summary>
        /// Created in Window_ContentRendered and reused by DoCheck. Each Tick stops it first, so
        /// one Start gives exactly one pass of the checks.
        /// </summary>
        private DispatcherTimer checkTimer;

        /// <summary>
        /// 是否自动运行，跳过人工操作步骤
        /// </summary>
        private bool autoRun;
        /// <summary>
        /// Each flag is set by its own check method, and CheckTimer_Tick combines all four with
        /// AND. All four start false, so on the first pass a check that never assigns its flag
        /// counts as failed.
        /// </summary>
        private bool isValidDotNetVersion;
        private bool isValidUserRole;
        private bool isValidCdrEnv;
        private bool isOsValid;

        /// <summary>
        /// autoRun is kept for CheckTimer_Tick and handed on to FrmAgreement. The help buttons stay
        /// hidden until the matching check fails.
        /// </summary>
        public FrmCheck(bool autoRun)
        {
            InitializeComponent();
            this.autoRun = autoRun;
            btnDotNetHelp.Visibility = Visibility.Hidden;
            btnUserRoleHelp.Visibility = Visibility.Hidden;
            btnCdrHelp.Visibility = Visibility.Hidden;
            btnOsHelp.Visibility = Visibility.Hidden;

            //获取当前要安装插件的版本号
            System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            AppManager.currentVersion = v.Major + "." + v.Minor + "." + v.Build;
            lblVersion.Content = "版本：" + AppManager.currentVersion;

            // InitLog is called before the first LogMessage of this window.
            LogUtil.InitLog();
            LogUtil.LogMessage("云插件安装程序启动，正在安装的版本：" + AppManager.currentVersion + "\n\n");
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Starting the checks only after ContentRendered plus a 200 ms interval puts the
            // window and its initial icons on screen before the synchronous checks occupy the UI
            // thread.
            checkTimer = new DispatcherTimer();
            checkTimer.Tick += CheckTimer_Tick;
            checkTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            checkTimer.Start();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so other
            // buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kill ends the process at once, so no window Closing events run. The catch only
                // reports a failure of Kill itself.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("关闭发生异常：" + ex.Message);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancel ends the installer in the same way as the close button.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("取消发生异常：" + ex.Message);
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            GotoNextStep();
        }

        private void LinkCheck_Click(object sender, RoutedEventArgs e)
        {
            DoCheck();
        }

        private void CheckTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the checks from repeating every 200 ms. A later DoCheck
            // restarts the timer for another single pass.
            checkTimer.Stop();
            LogUtil.LogMessage("开始检查安装环境");
            // All four checks always run and each updates only its own row, so every failing row
            // is shown at once. Running CorelDRAW and missing admin rights, for example, both turn
            // red in the same pass.
            CheckDotNetVersion();
            CheckCdr();
            CheckOs();
            CheckUserRole();


            // Example: an admin user with CorelDRW running leaves isValidCdrEnv false. The else
            // branch then disables Next and shows the re-check link.
            if (isValidDotNetVersion && isValidUserRole && isValidCdrEnv && isOsValid)
            {
                //检查完成
                LogUtil.LogMessage("安装环境检查完毕，满足安装条件。\n\n");
                lblStatus.Content = "安装环境检查完毕，请点击下一步。";
                btnNext.IsEnabled = true;
                btnNext.Foreground = CcpColorConstant.WHITE;
                linkCheck.Visibility = Visibility.Hidden;
                if (autoRun)
                {
                    LogUtil.LogMessage("自动运行模式，直接进入下一步。");
                    // In auto-run mode the agreement dialog opens from inside this tick handler.
                    // The timer is already stopped, so it does not fire again meanwhile.
                    GotoNextStep();
                }
                else
                {
                    LogUtil.LogMessage("非自动运行模式，请用户手动点击下一步。");
                }
            }
            else
            {
                //检查未通过
                LogUtil.LogMessage("安装环境检查完毕，不满足安装条件，等待用户处理。\n\n");
                lblStatus.Content = "安装环境条件不满足，请处理。";
                btnNext.IsEnabled = false;
                btnNext.Foreground = CcpColorConstant.BLACK;
                // The re-check link is the way back into the checks, through LinkCheck_Click and
                // DoCheck.
                linkCheck.Visibility = Visibility.Visible;
            }
        }

        private void CheckDotNetVersion()
        {
            try
            {
                LogUtil.LogMessage("开始检查.NETFramework 框架版本...");
                //获取.Net Framework版本
                AppManager.netFrameworkVersion = OsUtil.GetNetFrameworkVersion();
                //4.7.2一下版本无法安装
                if (AppManager.netFrameworkVersion >= 461808)
                {
                    // version 4.7.2
                    isValidDotNetVersion = true;
                    // Reached only when the integer from OsUtil.GetNetFrameworkVersion is at least
                    // 461808. For example, 461808 passes and 461807 fails.
                    SetOkIcon(lblDotNetResult);
                    LogUtil.LogMessage("√ .NETFramework 框架版本号 " + AppManager.netFrameworkVersion + " 是4.7.2版本或以上，检查通过。");
                }
                else
                {
                    // version < 4.7.2 提示最低版本要求    
                    SetErrorIcon(lblDotNetResult);
                    // The failure path replaces the row text and colour. DoCheck restores both
                    // before the next pass.
                    lblDotNet.Content = ".NetFramework版本必须4.7.2或以上";
                    lblDotNet.Foreground = CcpColorConstant.RED;
                    isValidDotNetVersion = false;
                    btnDotNetHelp.Visibility = Visibility.Visible;
                    LogUtil.LogMessage("✘ .NETFramework 框架版本号 " + AppManager.netFrameworkVersion + " 是4.7.2版本或以下，检查不通过，无法继续安装。");

                }
            }
            catch (Exception ex)
            {
                // Errors are logged with their stack trace and reported in an info box, and the
                // window stays open.
                LogUtil.LogMessage("检查.NETFramework 框架版本异常：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
                MsgUtil.Info("检查.NETFramework 框架版本异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 检查文件复制权限
        /// </summary>
        private void CheckUserRole()
        {
            try
            {
                LogUtil.LogMessage("开始检查用户角色及文件读写权限......");
                LogUtil.LogMessage("用户本地公共数据文件夹路径：" + CcpPathConstant.LOCAL_DATA_PATH);
                //获取当前用户是否为管理员角色，因为安装需要修改 CDR程序文件目录 权限，必须以管理员身份运行
                bool isAdmin = OsUtil.IsOsCurrentAdminUser();
                LogUtil.LogMessage("用户角色是否管理员身份：" + isAdmin);
                // The admin result sets the flag first. The write test below can only turn it
                // false, so a non-admin user fails even when the write succeeds.
                if (isAdmin == true)
                {
                    isValidUserRole = true;
                    SetOkIcon(lblUserRoleResult);
                }
                else
                {
                    // 非管理员身份运行提示需要管理员权限运行安装器
                    SetErrorIcon(lblUserRoleResult);
                    lblUserRole.Content = "请鼠标右键选择“以管理员身份运行”";
                    lblUserRole.Foreground = CcpColorConstant.RED;
                    isValidUserRole = false;
                    btnUserRoleHelp.Visibility = Visibility.Visible;
                }
                //检查用户对 公共数据文件夹 的读写权限
                try
                {
                    LogUtil.LogMessage("开始检查用户对公共数据文件夹的写入权限...");
                    // Writing and then deleting a probe file in LOCAL_DATA_PATH is the actual
                    // permission test.
                    string testFile = System.IO.Path.Combine(CcpPathConstant.LOCAL_DATA_PATH, "cdrccp_test.txt");
                    System.IO.File.WriteAllText(testFile, "测试文件");
                    System.IO.File.Delete(testFile);
                    LogUtil.LogMessage("√ 用户对公共数据文件夹有写入权限，检查通过。");
                }
                catch (UnauthorizedAccessException)
                {
                    // This overrides a pass from the admin check. An admin user whose write is
                    // denied still ends with isValidUserRole false.
                    SetErrorIcon(lblUserRoleResult);
                    lblUserRole.Content = "用户对公共数据文件夹没有写入权限";
                    lblUserRole.Foreground = CcpColorConstant.RED;
                    isValidUserRole = false;
                    LogUtil.LogMessage("用户对公共数据文件夹没有写入权限，检查不通过。");
                }
            }
            catch (Exception ex)
            {
                // Only UnauthorizedAccessException counts as no access. Other I/O errors land
                // here, where the message is shown and the check fails as well.
                SetErrorIcon(lblUserRoleResult);
                isValidUserRole = false;
                LogUtil.LogMessage("检查文件复制权限发生异常：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
                MsgUtil.Error("检查文件复制权限发生异常：" + ex.Message);
            }


        }

        /// <summary>
        /// 检查CDR是否正在运行中
        /// </summary>
        private void CheckCdr()
        {
            try
            {
                LogUtil.LogMessage("开始检查CDR是否正在运行...");
                //检查所有CDR进程是否退出，否则无法继续
                if (WindowsProcessUtil.IsProcessExists("CorelDRW"))
                {
                    // The process name is queried without ".exe". Any match fails the check and
                    // reveals the help button, whose handler tries to end the process.
                    SetErrorIcon(lblCdrResult);
                    lblCdr.Content = "请先退出所有 CorelDRAW 相关软件";
                    lblCdr.Foreground = CcpColorConstant.RED;
                    isValidCdrEnv = false;
                    btnCdrHelp.Visibility = Visibility.Visible;
                    LogUtil.LogMessage("检查到存在 CorelDRW.exe 进程，无法继续安装，请先退出所有CorelDRAW软件，或通过任务管理器结束该进程。");

                }
                else
                {
                    // Passing only means no CorelDRW process was found at this moment. Nothing
                    // here stops one from starting later.
                    isValidCdrEnv = true;
                    SetOkIcon(lblCdrResult);
                    LogUtil.LogMessage("√ 未检测到正在运行的CorelDRAW软件，检查通过。");
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogMessage("检查CorelDRAW是否正在运行发生异常：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
                MsgUtil.Info("检查CorelDRAW是否正在运行发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 检查操作系统兼容性
        /// </summary>
        public void CheckOs()
        {
            try
            {
                LogUtil.LogMessage("开始检查操作系统兼容性...");
                // A pass means only that every query below returned without throwing. Any
                // exception from them fails the OS check instead.
                AppManager.machineCode = DeviceIdUtil.ComputeDeviceId();
                AppManager.osName = OsUtil.GetOSFriendlyName();
                AppManager.osVersion = OsUtil.GetOsVersion();
                AppManager.osBit = OsUtil.GetOsBit();
                AppManager.osUser = OsUtil.GetOsCurrentUsername();
                AppManager.osUserIsAdmin = OsUtil.IsOsCurrentAdminUser();
                AppManager.machineName = OsUtil.GetMachineName();
                AppManager.dotNetVersion = OsUtil.GetNetFrameworkVersion();
                AppManager.dotNetVersionStr = OsUtil.GetNetFrameworkVersionString();
                DpiScale dpi = VisualTreeHelper.GetDpi(Application.Current.MainWindow);
                // SystemParameters gives the primary screen size in device-independent units.
                // Scaling by the main window's DPI and truncating to int gives pixels: for
                // example, 1536 × 1.25 = 1920.
                AppManager.screenWidth = ((int)(SystemParameters.PrimaryScreenWidth * dpi.DpiScaleX)).ToString();
                AppManager.screenHeight = ((int)(SystemParameters.PrimaryScreenHeight * dpi.DpiScaleY)).ToString();
                isOsValid = true;
                SetOkIcon(lblOsResult);
                LogUtil.LogMessage("√ 检查操作系统兼容性通过");
            }
            catch (Exception ex)
            {
                SetErrorIcon(lblOsResult);
                // The exception message itself is shown in the row label, so the user sees the
                // reason without the log.
                lblOs.Content = "检查操作系统发生异常：" + ex.Message;
                lblOs.Foreground = CcpColorConstant.RED;
                isOsValid = false;
                btnOsHelp.Visibility = Visibility.Visible;
                LogUtil.LogMessage("检查操作系统发生异常：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
                MsgUtil.Info("检查操作系统发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 执行安装环境检查
        /// </summary>
        private void DoCheck()
        {
            try
            {
                LogUtil.LogMessage("用户点击了重新检查按钮");
                // Puts all four rows back to their initial text, black colour and the arrow icon,
                // and hides the help buttons and the link. CheckTimer_Tick then fills the rows in
                // again.
                linkCheck.Visibility = Visibility.Hidden;
                btnDotNetHelp.Visibility = Visibility.Hidden;
                btnUserRoleHelp.Visibility = Visibility.Hidden;
                btnCdrHelp.Visibility = Visibility.Hidden;
                btnOsHelp.Visibility = Visibility.Hidden;

                lblDotNet.Foreground = CcpColorConstant.BLACK;
                lblUserRole.Foreground = CcpColorConstant.BLACK;
                lblCdr.Foreground = CcpColorConstant.BLACK;
                lblOs.Foreground = CcpColorConstant.BLACK;


                lblDotNet.Content = "检查 .NETFramework 版本";
                lblUserRole.Content = "检查文件复制权限";
                lblCdr.Content = "检查 CorelDRAW 是否正在运行";
                lblOs.Content = "检查操作系统兼容性";

                SetLoadingIcon(lblDotNetResult);
                SetLoadingIcon(lblUserRoleResult);
                SetLoadingIcon(lblCdrResult);
                SetLoadingIcon(lblOsResult);

                // The same 200 ms delay as the first run lets the reset rows render before the
                // checks occupy the UI thread.
                checkTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                checkTimer.Start();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("检查安装环境发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 设置加载中的圆角图片
        /// </summary>
        /// <param name="img"></param>
        private void SetLoadingIcon(Image img)
        {
            // Each call builds a new BitmapImage from a relative URI. The three icon helpers
            // differ only in the resource path.
            img.Source = new BitmapImage(new Uri("Resources/icon_arrow_right_16x16.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// 设置检查正常的图片
        /// </summary>
        /// <param name="img"></param>
        private void SetOkIcon(Image img)
        {
            img.Source = new BitmapImage(new Uri("Resources/icon_ok_16x16.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// 设置检查异常的图片
        /// </summary>
        /// <param name="img"></param>
        private void SetErrorIcon(Image img)
        {
            img.Source = new BitmapImage(new Uri("Resources/icon_error_16x16.png", UriKind.RelativeOrAbsolute));
        }

        private void btnDotNetHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogUtil.LogMessage("用户点击了.NetFramework框架帮助按钮");
                // Each help handler logs the click and then opens its help page. A failure to open
                // is shown in an error box.
                HttpUrlUtil.OpenUrl("https://www.plugin-help.example/help/dotnet-framework");
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开帮助页异常：" + ex.Message);
            }
        }

        private void btnUserRoleHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogUtil.LogMessage("用户点击了文件权限帮助按钮");
                HttpUrlUtil.OpenUrl("https://www.plugin-help.example/help/file-access"); ;
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开帮助页异常：" + ex.Message);
            }
        }

        private void btnCdrHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //5次尝试结束CorelDRAW进程
                for (int i = 1; i <= 5; i++)
                {
                    // Up to five rounds, each a kill followed by an existence check. After each
                    // round that fails, it waits 500 ms via DispatcherUtil.Delay. In the worst
                    // case that is five kills and about 2.5 s of waiting, after which the loop
                    // ends with the rows unchanged.
                    WindowsProcessUtil.KillProcess("CorelDRW");
                    //如果进程不存在，即已经结束
                    if (!WindowsProcessUtil.IsProcessExists("CorelDRW"))
                    {
                        LogUtil.LogMessage("自动结束CorelDRAW软件成功");
                        // DoCheck re-runs every check so the CorelDRAW row refreshes, and break
                        // stops further kill attempts.
                        DoCheck();
                        break;
                    }
                    //500ms内再次尝试
                    DispatcherUtil.Delay(500);
                }
            }
            catch (Exception ex)
            {
                // The error path also opens the help page on ending the process by hand.
                MsgUtil.Error("自动结束CorelDRAW软件异常，请手动通过任务管理器结束所有 CorelDRW.exe 进程：" + ex.Message);
                HttpUrlUtil.OpenUrl("https://www.plugin-help.example/help/kill-cdr"); ;
            }
        }

        private void btnOsHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogUtil.LogMessage("用户点击了操作系统兼容性不通过帮助按钮");
                HttpUrlUtil.OpenUrl("https://www.plugin-help.example/help/os-invalid/");
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开帮助页异常：" + ex.Message);
            }
        }

        private void GotoNextStep()
        {

            try
            {
                // ShowDialog blocks until FrmAgreement closes. This window stays hidden
                // afterwards, because nothing here shows it again.
                this.Hide();
                FrmAgreement f = new FrmAgreement(this.autoRun);
                f.ShowDialog();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("进入下一步发生异常：" + ex.Message);
            }
        }
    }

}
