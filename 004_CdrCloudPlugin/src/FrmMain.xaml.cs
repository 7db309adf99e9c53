/*
 * Runs the uninstall window, where the user can enter a reason, phone and email. The uninstall
 * button first refuses to continue while a host application process of version 17 or later runs.
 * Otherwise it disables itself and removes the plugin in a fixed order. Each step swallows its own
 * exceptions and records every deleted plugin folder in uninstalledAddonPathList. That set feeds
 * the desktop help page, which is written and opened whether the run ends normally or by
 * exception. Both the close button and the end of an uninstall kill the current process instead of
 * closing the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;

namespace CdrCloudPlugin
{
    public partial class FrmMain : Window
    {
        private string appVersion;

        public static string API_URL = "https://www.vendor-api.example/public/api/v1/cdr/cloud/plugin/uninstall";

        private static string localDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        /// <summary>
        /// Built the same way as CcpPathConstant.CCP_PROGRAM_PATH, so both name the same folder;
        /// RemoveCcpDir deletes it and the help page shows it.
        /// </summary>
        private static string localRootDir = localDataPath + @"\AllaVel\CdrCloudPlugin";

        /// <summary>
        /// Full paths of plugin folders actually deleted by the current click; the set lists each
        /// path string once.
        /// </summary>
        private HashSet<string> uninstalledAddonPathList = new HashSet<string>();

        public FrmMain()
        {
            InitializeComponent();
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            appVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            lblVersion.Content = "版本：" + appVersion;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // Focus and the TextChanged hook wait until 200 ms after the first render; text
                // set before this point does not update the counter.
                DispatcherUtil.Delay(200);
                txtReason.Focus();
                txtReason.TextChanged += TxtReason_TextChanged;
            }
            catch (Exception)
            {
            }
        }

        private void TxtReason_TextChanged(object sender, TextChangedEventArgs e)
        {
            
            // Pasting up to 203 characters first shows 203/200. The Substring assignment then
            // fires TextChanged again, which shows 200/200.
            int totalChar = txtReason.Text.Length;
            lblTotalChar.Content = totalChar + "/200";
            if (totalChar >= 200)
            {
                txtReason.Text = txtReason.Text.Substring(0, 200);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Kill ends the process at once, so no window closing or application exit handlers
            // run.
            try
            {
                //直接杀死进程，粗犷
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MessageBox.Show("关闭发生异常：" + ex.Message);
            }            
        }

        /// <summary>
        /// Steps run in a fixed order: gateway processes first, then the service, then the plugin
        /// folder in each host install, then feedback, then the shared data folders. Each step
        /// swallows its own errors, so the catch below sees only what escapes them.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {          
            try
            {
                // Checked before anything is disabled or deleted, so a running host leaves the
                // window usable for another try.
                if (CdrUtil.IsCdrX7OrLaterRunning())
                {
                    MessageBox.Show("检测到 CorelDRAW 软件正在运行，请先关闭。可手动关闭，也可打开任务管理，结束所有的 CorelDRW.exe 进程。");
                    return;
                }
                btnUninstall.Content = "卸载中...";
                btnUninstall.Foreground = new SolidColorBrush(Color.FromRgb(123, 123, 123));
                btnUninstall.IsEnabled = false;
                DispatcherUtil.Delay(100);
                // Cleared so the help page lists only folders removed by this click.
                uninstalledAddonPathList.Clear();
                //杀死Nginx进程
                KillNginx();
                //删除网关服务
                RemoveGateway();
                //删除CdrCloudPlugin插件目录
                RemoveCcpPluginDirInCdr();
                //提交反馈，在删除数据目录前读取机器码和账号
                SubmitFeedback();
                //删除残留dll
                RemoveCcpDir();
                // After success the help page is still written and opened. The uninstaller then
                // schedules a delayed delete of its own executable and kills itself, so that
                // delete can find the file no longer in use.
                MessageBox.Show("卸载完成，感谢您的支持！欢迎再次使用新版本。\n\n如果 CorelDRAW 软件中有残留工具栏，请按住F8重启该 CorelDRAW 软件，在弹出的对话中选择重置工作区，即可解决！");
                CreateAndOpenHtmlFileInDesktop();
                AutoDeleteUnInstallExe();
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                // The help page is written here too; its result section lists whatever was removed
                // before the exception, or the failure notice if nothing was.
                CreateAndOpenHtmlFileInDesktop();
                MessageBox.Show("卸载发生异常：" + ex.Message + "\n\n已为您提供手动卸载方式，您可以尝试手动卸载。");
                Process.GetCurrentProcess().Kill();
            }
        }

        private void KillNginx()
        {
            try
            {
                // Acts only if at least one name is running. Each name then gets up to five
                // check-and-kill rounds, each kill followed by a one-second pause, so a process
                // that reappears is killed again. Matching is by substring, so the nginx pass also
                // catches nginx-service.
                var nginxProcessList = new string[] { "nginx-service", "nginx" };
                var isNginxProcessExists = false;
                foreach (var processName in nginxProcessList)
                {
                    if (WindowsProcessUtil.IsProcessExists(processName))
                    {
                        isNginxProcessExists = true;
                        break;
                    }
                }
                if (isNginxProcessExists)
                {
                    foreach (var processName in nginxProcessList)
                    {
                        for (int i = 1; i <= 5; i++)
                        {
                            if (WindowsProcessUtil.IsProcessExists(processName))
                            {
                                WindowsProcessUtil.KillProcess(processName);
                                DispatcherUtil.Delay(1000);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveGateway()
        {   
            try
            {
                // The service is stopped before it is removed. Up to five stop attempts, each
                // followed by a one-second wait, run while it still reports Running. Then up to
                // three delete attempts run while it is still listed. If it was never installed,
                // the step ends at once.
                string serviceName = "allavel-ccp-nginx";
                var isInstalled = WindowsServiceUtil.IsServiceInstalled(serviceName);
                if (!isInstalled) return;

                if (WindowsServiceUtil.IsServiceRunning(serviceName))
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        if (WindowsServiceUtil.IsServiceRunning(serviceName))
                        {
                            WindowsServiceUtil.StopService(serviceName);
                            // 等待服务停止
                            DispatcherUtil.Delay(1000);
                        }
                    }
                }

                for (int i = 1; i <= 3; i++)
                {
                    if (WindowsServiceUtil.IsServiceInstalled(serviceName))
                    {
                        WindowsServiceUtil.UninstallService(serviceName);
                        // 等待服务卸载
                        DispatcherUtil.Delay(1000);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveCcpPluginDirInCdr()
        {
            try
            {
                // 云插件安装目录存储文件
                var path = localRootDir + "\\system\\ccp_addon_installed_path.txt";

                // 需要删除的目录
                Dictionary<string, string> needDeletedCdrAddonDir;
                // The saved file lists plugin folders one per line; blank lines and folders that
                // no longer exist are dropped, and the set merges repeated lines. Trimming is used
                // only for the blank test, so other lines are checked and deleted under their
                // untrimmed text.
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    HashSet<string> set = new HashSet<string>();
                    if (lines != null && lines.Length > 0)
                    {
                        foreach (string oneLine in lines)
                        {
                            var text = oneLine.Trim();
                            if (text.Length == 0) continue;
                            if (Directory.Exists(oneLine))
                            {
                                set.Add(oneLine);
                            }
                        }
                    }
                    if (set.Count > 0)
                    {
                        foreach (string item in set)
                        {
                            //删除插件文件
                            DirectoryInfo directoryInfo = new DirectoryInfo(item);
                            // Only a folder named CdrCloudPlugin directly under a folder named
                            // Addons is deleted, so a saved line pointing at, say, D:\Work is
                            // skipped.
                            if (!IsCcpAddonDir(directoryInfo)) continue;
                            string completeDirPath = directoryInfo.FullName;
                            // The full path is recorded only after the recursive delete succeeds;
                            // a failure jumps to the catch, skipping the rest of the list and the
                            // registry scan.
                            directoryInfo.Delete(true);
                            uninstalledAddonPathList.Add(completeDirPath);
                        }
                    }
                }
                // Second source: each registered host version from 17 on gives its executable
                // folder. Addons\CdrCloudPlugin under that folder is removed if present, and a
                // folder already deleted from the saved list fails the Exists test.
                needDeletedCdrAddonDir = CdrUtil.GetCdrAppListSinceX7();
                if(needDeletedCdrAddonDir != null && needDeletedCdrAddonDir.Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in needDeletedCdrAddonDir)
                    {
                        //删除插件文件
                        DirectoryInfo directoryInfo = new DirectoryInfo(item.Value + "\\Addons\\CdrCloudPlugin");
                        if (!directoryInfo.Exists) continue;
                        string completeDirPath = directoryInfo.FullName;
                        directoryInfo.Delete(true);
                        uninstalledAddonPathList.Add(completeDirPath);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares names case-insensitively: C:\App\addons\cdrcloudplugin passes,
        /// C:\App\CdrCloudPlugin fails because its parent is App.
        /// </summary>
        private static bool IsCcpAddonDir(DirectoryInfo directoryInfo)
        {
            DirectoryInfo parent = directoryInfo.Parent;
            return string.Equals(directoryInfo.Name, "CdrCloudPlugin", StringComparison.OrdinalIgnoreCase)
                && parent != null
                && string.Equals(parent.Name, "Addons", StringComparison.OrdinalIgnoreCase);
        }

        private void RemoveCcpDir()
        {
            try
            {
                // Deletes a fixed folder under C:\ProgramData, then the plugin root, each
                // recursively and only if present; if the first delete throws, the second is
                // skipped.
                DirectoryInfo programDataDir = new DirectoryInfo("C:\\ProgramData\\AllaVel");              
                DirectoryInfo rootDir = new DirectoryInfo(localRootDir);
                if (programDataDir.Exists)
                {
                    programDataDir.Delete(true);
                }
                if (rootDir.Exists)
                {
                    rootDir.Delete(true);
                }
            }
            catch (Exception)
            {
            }            
        }

        private void AutoDeleteUnInstallExe()
        {
            try
            {
                // Removes the uninstaller's own executable after the process is gone: a hidden cmd
                // waits two seconds with timeout, then runs del on the quoted path.
                var filePath = localRootDir + "\\system\\uninstaller.exe";
                var command = "timeout /t 2 & del \"" + filePath + "\"";
                ProcessStartInfo start = new ProcessStartInfo("cmd.exe", "/c " + command);
                start.UseShellExecute = false;
                start.CreateNoWindow = true;
                Process.Start(start);
            }
            catch (Exception)
            {
            }            
        }

        private void SubmitFeedback()
        {
            try
            {
                string reason = txtReason.Text.Trim();
                string phone = txtPhone.Text.Trim();
                string email = txtEmail.Text.Trim();

                string machineCode = GetMachineCode();

                string osName = OsUtil.GetOSFriendlyName();
                string osVersion = OsUtil.GetOsVersion();
                string osBit = OsUtil.GetOsBit();
                string osUser = OsUtil.GetOsCurrentUsername();

                // An account name is sent only if the public account file exists; otherwise
                // username stays empty.
                var publicAccountPath = CcpPathConstant.CCP_USER_PATH + "\\ccp_account_public.txt";
                string username = "";
                if (File.Exists(publicAccountPath))
                {
                    username = File.ReadAllText(publicAccountPath);
                }
             

                // The JSON is built by hand. User-typed fields and the files' contents go through
                // EscapeJson, so a reason of say "hi" is sent as say \"hi\".
                string jsonText = "{";
                jsonText += "\"username\":\"" + EscapeJson(username) + "\",";
                jsonText += "\"appVersion\":\"" + appVersion + "\",";
                jsonText += "\"machineCode\":\"" + EscapeJson(machineCode) + "\",";
                jsonText += "\"osName\":\"" + osName + "\",";
                jsonText += "\"osVersion\":\"" + osVersion + "\",";
                jsonText += "\"osBit\":\"" + osBit + "\",";
                jsonText += "\"osUser\":\"" + osUser + "\",";

                jsonText += "\"reason\":\"" + EscapeJson(reason) + "\",";
                jsonText += "\"phone\":\"" + EscapeJson(phone) + "\",";
                jsonText += "\"email\":\"" + EscapeJson(email) + "\",";

                // Local time in yyyy-MM-dd HH:mm:ss with a 24-hour clock and no time zone.
                jsonText += "\"uninstallTime\":\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"";
                jsonText += "}";
                // The response is ignored; a network error or timeout throws into the catch below,
                // so feedback never stops the uninstall.
                HttpRequestUtil.PostJson(API_URL, jsonText);
            }
            catch (Exception)
            {
            }
        }

        private static string EscapeJson(string value)
        {
            if (value == null) return "";
            // Backslashes are escaped first; otherwise the backslashes added for quotes, CR, LF
            // and tab would be doubled. Other control characters pass through unchanged.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }

        /// <summary>
        /// Returns the file's whole text, including any trailing newline, or an empty string if it
        /// is missing or unreadable.
        /// </summary>
        private string GetMachineCode()
        {
            string machineCode = "";
            string fileName = "ccp_m_e8c8d3ffa2e44a12809539bf67d33485.txt";
            string filePath = CcpPathConstant.CCP_SYSTEM_PATH + "\\" + fileName;
            try
            {
                if (File.Exists(filePath))
                {
                    machineCode = File.ReadAllText(filePath);
                }
                return machineCode;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the help page as one string, saves it to the desktop over any earlier copy, and
        /// opens it through HttpUrlUtil.
        /// </summary>
        private void CreateAndOpenHtmlFileInDesktop()
        {
            try
            {
                string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                string filePath = System.IO.Path.Combine(desktopPath, "示例云插件_卸载帮助.html");
                string htmlText = "";
                htmlText += "<html lang=\"zh-Hans\">";
                htmlText += "<head>";
                htmlText += "<title>示例云插件 - 卸载帮助</title>";
                htmlText += "<meta charset=\"utf-8\">";
                htmlText += "</head>";
                htmlText += "<body style=\"margin:30px\">";
                htmlText += "<p>此页面仅用于展示云插件卸载结果说明，帮助您解决卸载过程中遇到的问题。</p>";
                htmlText += "<p>您可以从电脑桌面上找到并删除此文件：<strong>" + filePath + "</strong></p>";
                htmlText += "<hr>";
                htmlText += "<h2>卸载结果</h1>";
                if (uninstalledAddonPathList.Count > 0)
                {
                    htmlText += "<p>已为您从以下位置删除了【示例云插件】程序：</p>";
                    foreach (string item in uninstalledAddonPathList)
                    {
                        htmlText += "<p style=\"color:gray\">" + item + "</p>";
                    }
                }
                else
                {
                    htmlText += "<p style=\"color:red; font-weight:bold\">抱歉：未能顺利卸载示例云插件程序，可能原因：已完成卸载、权限受限制或其他系统原因导致无法卸载。请尝试手动卸载的方式。</p>";
                }
                htmlText += "<br>";
                htmlText += "<h2>手动卸载方式</h1>";
                htmlText += "<p>如果未能顺利卸载云插件，请您按照以下步骤手动删除相关文件即可：</p>";
                htmlText += "<p>1、首先，关闭所有 CorelDRAW 软件，可以打开任务管理器（快捷键：Ctrl + Alt + Delete），结束所有的 <strong>CorelDRW.exe</strong> 进程。<br><img style=\"margin-top:10px\" src=\"https://static.plugin-home.example/ccp/img/ccp_uninstall_kill_cdr.png\"></p>";
                htmlText += "<p>2、其次，在任务管理器中继续结束所有的 <strong>nginx-service.exe</strong> 进程、<strong>nginx.exe</strong> 进程，如果找不到则忽略此步骤。<br><img style=\"margin-top:10px\" src=\"https://static.plugin-home.example/ccp/img/ccp_uninstall_kill_nginx.png\"></p>";
                htmlText += "<p>3、然后，删除 <strong>" + localRootDir + "</strong> 整个文件夹。<br><img style=\"margin-top:10px\" src=\"https://static.plugin-home.example/ccp/img/ccp_uninstall_delete_ccp_dir.png\"></p>";
                htmlText += "<p>4、然后，找到所有安装了云插件的 CorelDRAW 软件安装文件夹，找到安装目录中的 <strong>Programs64\\Addons</strong> 或 <strong>Programs\\Addons</strong> 文件夹，再找到 <strong>Addons</strong> 目录下的 <strong>CdrCloudPlugin</strong> 文件夹，将其直接删除。<br><img style=\"margin-top:10px\" src=\"https://static.plugin-home.example/ccp/img/ccp_uninstall_delete_addons.png\"></p>";
                htmlText += "<p>5、最后，<strong>按住键盘上的 F8</strong>，重启 CorelDRAW 软件，弹出对话框，询问是否重置工作区，选择【是】。此操作可解决 <strong>插件残留工具栏</strong> 的问题。<br><img style=\"margin-top:10px\" src=\"https://static.plugin-home.example/ccp/img/ccp_uninstall_f8_start_cdr.png\"></p>";
                htmlText += "<br>";
                htmlText += "<h2>联系方式</h2>";
                htmlText += "<p>微信：example_support</p>";
                htmlText += "<p>邮箱：support@plugin-home.example</p>";
                htmlText += "<p>官网：<a href=\"https://www.plugin-home.example\">www.plugin-home.example</a></p>";
                htmlText += "</body>";
                htmlText += "</html>";
                // WriteAllText saves as UTF-8, matching the charset the page declares.
                File.WriteAllText(filePath, htmlText);
                HttpUrlUtil.OpenUrl(filePath);
            }
            catch (Exception)
            {
            }
        }

        private void btnUninstallHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OpenUrl shows its own message boxes for the failures it handles; this catch sees
                // only exceptions that escape it.
                HttpUrlUtil.OpenUrl("https://www.plugin-home.example/guide/guide-uninstall.html");
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开卸载帮助页发生异常，请访问 www.plugin-home.example 使用指南 → 卸载云插件：" + ex.Message);
            }
        }
    }
}
