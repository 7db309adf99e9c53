/*
 * Runs an updater window that closes a running target process, then downloads and installs a new
 * plugin build. On first render it kills the named process, reads the target version from an info
 * file, and puts that version into the download URL and the desktop file name. A file already on
 * the desktop is checked against the server's size with a HEAD request; a missing file or a size
 * mismatch leads to a WebClient download. Each stage hands off to the next through callbacks and
 * one-second DispatcherTimers: extract the package to the desktop, locate the installer, launch it
 * elevated, then shut the application down.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace CdrCloudPlugin
{
    /// <summary>
    /// FrmMain.xaml 的交互逻辑
    /// </summary>
    public partial class FrmMain : Window
    {
        /// <summary>
        /// Holds a version placeholder until StartUpdate replaces it, so no request can be made
        /// with this URL before StartUpdate has run.
        /// </summary>
        private string updateUrl = "https://www.plugin-downloads.example/download/ccp?v={版本号}";

        /// <summary>
        /// Static so that the instance field initializers below can read it, since instance
        /// initializers cannot refer to other instance fields.
        /// </summary>
        private static string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// The doubled braces produce a literal placeholder in the interpolated string, which
        /// StartUpdate replaces; version 2.1.0 yields a desktop file whose name contains _2.1.0_.
        /// </summary>
        private string tempFilePath = $"{desktopPath}\\超平面云插件_{{版本号}}_安装包.exe";

        /// <summary>
        /// Output folder for extraction; Install expects the versioned installer folder to appear
        /// directly inside it.
        /// </summary>
        private string extractPath = $"{desktopPath}";
        /// <summary>
        /// Set from the HEAD response. ContentLength is -1 when the server sends no length, which
        /// never equals a file length and so forces a fresh download.
        /// </summary>
        private long serverFileSize;
        /// <summary>
        /// Base time for the speed shown during download; DownloadFile resets it so that the rate
        /// covers only the transfer.
        /// </summary>
        private DateTime startTime;

        // 要更新到的版本，读自升级信息文件
        private string newVersion;

        public FrmMain()
        {
            InitializeComponent();
            startTime = DateTime.Now;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string versionStr = $"{version.Major}.{version.Minor}.{version.Build}";
            lblVersion.Content = $"版本：{versionStr}";
        }

        /// <summary>
        /// Fires after the window's first render. KillCdr completes before StartUpdate begins, and
        /// StartUpdate runs even when the kill fails.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            KillCdr();
            StartUpdate();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 当鼠标左键按下时，允许拖动窗口
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends the process at once instead of shutting the application down, so any
                // download or extraction in progress stops with it.
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"关闭发生异常：{ex.Message}");
            }
        }

        private void KillCdr()
        {
            // Returns immediately when no process name contains the target text, leaving the
            // status text unchanged.
            if (!WindowsProcessUtil.IsProcessExists("CorelDRW"))
                return;

            try
            {
                // Makes up to five kill attempts, each followed by a 500 ms DispatcherUtil.Delay,
                // so this blocks for about 2.5 s at most. If the process survives all five
                // attempts, the loop ends without a message and the update still proceeds.
                for (int i = 1; i <= 5; i++)
                {
                    WindowsProcessUtil.KillProcess("CorelDRW");
                    DispatcherUtil.Delay(500);
                    if (!WindowsProcessUtil.IsProcessExists("CorelDRW"))
                    {
                        StatusText.Content = "CorelDRAW软件已关闭，开始更新...";
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as one thrown by Process.Kill, stops further attempts; only
                // a message is shown, and the caller still starts the update.
                MessageBox.Show($"无法关闭CorelDRAW软件，请到官网手动下载最新安装包：{e.Message}");
            }
        }

        private void StartUpdate()
        {
            // An empty path from GetUpdateInfoFilePath makes File.Exists return false, so the
            // missing-file branch below also covers the case where both lookups fail.
            string updateInfoFilePath = GetUpdateInfoFilePath();
            try
            {
                if (!File.Exists(updateInfoFilePath))
                {
                    MessageBox.Show("未找到升级信息文件，无法自动升级。");
                    StatusText.Content = "未找到升级信息文件，无法自动升级。";
                    return;
                }

                // The file's whole text is used untrimmed as the version, so any surrounding
                // whitespace goes into the URL and the file names.
                newVersion = File.ReadAllText(updateInfoFilePath);
                lblNewVersion.Content = $"版本号：{newVersion}";
                lblNewVersionPath.Content = $"下载到：桌面 → 超平面云插件_{newVersion}_安装包.exe";

                var versionPlaceholder = "{版本号}";
                // All three values are filled in here, before either branch below uses them.
                updateUrl = updateUrl.Replace(versionPlaceholder, newVersion);
                tempFilePath = tempFilePath.Replace(versionPlaceholder, newVersion);
                extractPath = extractPath.Replace(versionPlaceholder, newVersion);

                // 首先检查文件是否已存在
                if (File.Exists(tempFilePath))
                {
                    // A file left from an earlier run is reused only if its size matches the
                    // server's, which is checked asynchronously.
                    CheckFileSizeAndProceed();
                }
                else
                {
                    DownloadFile();
                }
            }
            catch (Exception ex)
            {
                // Catches only synchronous failures; errors in the HEAD and download callbacks are
                // reported inside those callbacks.
                StatusText.Content = $"自动更新异常: {ex.Message}";
            }
        }

        private string GetUpdateInfoFilePath()
        {
            string filename = "超平面云插件_升级信息.txt";
            string cachedInfoFile = CcpPathConstant.CCP_CACHE_PATH + @"\update\" + filename;
            string tempInfoFile = Path.GetTempPath() + filename;
            if (File.Exists(cachedInfoFile))
                return cachedInfoFile;
            if (File.Exists(tempInfoFile))
                return tempInfoFile;
            return string.Empty;
        }

        /// <summary>
        /// 检查文件大小
        /// </summary>
        private void CheckFileSizeAndProceed()
        {
            StatusText.Content = "正在检查文件...";

            try
            {
                // 创建HEAD请求来获取文件大小
                var request = WebRequest.Create(updateUrl);
                // A HEAD request returns headers only, so the length can be read without fetching
                // the body.
                request.Method = "HEAD";
                // Returns at once; HeadRequestCompleted gets the request back through AsyncState.
                request.BeginGetResponse(new AsyncCallback(HeadRequestCompleted), request);
            }
            catch (Exception ex)
            {
                StatusText.Content = $"检查文件失败: {ex.Message}";
            }
        }

        private void HeadRequestCompleted(IAsyncResult ar)
        {
#pragma warning disable VSTHRD001 // 避免使用已过时的同步阻塞方法
            // EndGetResponse is also called inside this delegate, so any exception it throws, such
            // as an HTTP error, is caught by the catch below.
            Dispatcher.Invoke(() => // 使用Invoke确保在UI线程执行
#pragma warning restore VSTHRD001 // 避免使用已过时的同步阻塞方法
            {
                try
                {
                    using (var response = ((WebRequest)ar.AsyncState).EndGetResponse(ar))
                    {
                        serverFileSize = response.ContentLength;
                        // Equal lengths mean the earlier download is complete. A 52,428,800-byte
                        // local file against a ContentLength of 52,428,800 goes straight to
                        // extraction, while a 30,000,000-byte file is downloaded again.
                        var localFile = new FileInfo(tempFilePath);

                        // 比较文件大小
                        if (localFile.Length == serverFileSize)
                        {
                            // 文件完整，直接安装
                            StatusText.Content = "文件已存在，跳过下载直接开始安装...";
                            // Delays extraction by one second after the status message is set;
                            // stopping the timer inside Tick makes the handler run only once.
                            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                            timer.Tick += (s, args) =>
                            {
                                timer.Stop();
                                ExtractPackage();
                            };
                            timer.Start();
                        }
                        else
                        {
                            // 文件不完整或大小不匹配
                            StatusText.Content = "文件不完整，重新下载...";
                            // WebClient overwrites the partial file at tempFilePath.
                            DownloadFile();
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusText.Content = $"检查文件失败: {ex.Message}";
                }
            });
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        private void DownloadFile()
        {
            StatusText.Content = "正在下载更新程序...";
            startTime = DateTime.Now;

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadFileCompleted += DownloadFileCompleted;
                // Returns immediately; progress and completion arrive only through the two
                // handlers attached above, so they must be attached before this call.
                client.DownloadFileAsync(new Uri(updateUrl), tempFilePath);
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
#pragma warning disable VSTHRD001 // 避免使用已过时的同步阻塞方法
            Dispatcher.Invoke(() =>
#pragma warning restore VSTHRD001 // 避免使用已过时的同步阻塞方法
            {
                DownloadProgress.Value = e.ProgressPercentage;
                ProgressText.Content = $"{e.ProgressPercentage}%";
                // Speed is the average number of bytes per second since startTime: 5,242,880 bytes
                // after 2 s gives 2,621,440, shown as 2.5 MB/s.
                StatusText.Content =
                    $"下载中: {FormatBytes(e.BytesReceived)} / {FormatBytes(e.TotalBytesToReceive)} - " +
                    $"{FormatBytes(e.BytesReceived / (DateTime.Now - startTime).TotalSeconds)}/s";
            });
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
#pragma warning disable VSTHRD001 // 避免使用已过时的同步阻塞方法
            Dispatcher.Invoke(() =>
#pragma warning restore VSTHRD001 // 避免使用已过时的同步阻塞方法
            {
                // Only a download that succeeded and was not cancelled leads on to extraction; an
                // error or a cancellation ends the chain with a status message.
                if (e.Error != null)
                {
                    StatusText.Content = $"下载失败: {e.Error.Message}";
                }
                else if (e.Cancelled)
                {
                    StatusText.Content = "下载已取消";
                }
                else
                {
                    StatusText.Content = "下载完成，准备解压...";
                    DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    timer.Tick += (s, args) =>
                    {
                        timer.Stop();
                        ExtractPackage();
                    };
                    timer.Start();
                }
            });
        }

        /// <summary>
        /// Runs the downloaded executable itself as the extractor, with -o naming the desktop as
        /// the output folder.
        /// </summary>
        private void ExtractPackage()
        {
            try
            {
                StatusText.Content = "正在解压文件到桌面...";
                // UseShellExecute must be false for CreateNoWindow to take effect.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = tempFilePath,
                    Arguments = $"-o\"{extractPath}\" -y", // 自动覆盖已有文件
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                Process proc = new Process { StartInfo = psi };
                proc.Start();
                // 等待解压时继续处理界面消息，状态文字才能显示
                while (!proc.WaitForExit(100)) DispatcherUtil.DoEvents();
                // A non-zero exit code stops the chain before Install.
                if (proc.ExitCode == 0)
                {
                    StatusText.Content = "解压完成，准备开始自动安装";
                    Install();
                }
                else
                {
                    StatusText.Content = $"解压失败，错误代码: {proc.ExitCode}";
                }
            }
            catch (Exception ex)
            {
                StatusText.Content = $"解压失败: {ex.Message}";
            }
        }

        private void Install()
        {
            // Both names depend on newVersion: a 2.1.0 package must unpack a desktop folder whose
            // name contains _2.1.0_ and which holds the installer named for the same version.
            string installFolder = Path.Combine(desktopPath, $"超平面云插件_{newVersion}_安装包");
            string installerPath = Path.Combine(installFolder,
                $"超平面云插件_{newVersion}_安装程序_请鼠标右键以管理员身份运行.exe");

            if (File.Exists(installerPath))
            {
                // 运行安装程序
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                timer.Tick += (s, args) =>
                {
                    timer.Stop();
                    RunInstallerAsAdmin(installerPath);
                };
                timer.Start();
            }
            else
            {
                StatusText.Content = $"安装程序未找到: {installerPath}";
            }
        }

        /// <summary>
        /// UseShellExecute must be true for the runas verb to apply and raise the elevation prompt.
        /// The updater exits right after the launch and does not wait for the installer.
        /// </summary>
        private void RunInstallerAsAdmin(string installerPath)
        {
            try
            {
                StatusText.Content = "正在启动安装程序...";

                // 创建进程启动信息
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = "/auto", // 静默安装参数
                    UseShellExecute = true,
                    Verb = "runas", // 关键：以管理员身份运行
                    WindowStyle = ProcessWindowStyle.Normal
                };

                // 启动进程
                Process.Start(psi);

                // 关闭当前应用程序
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                StatusText.Content = $"启动安装程序失败: {ex.Message}";

                // 特殊处理用户取消UAC提示的情况
                if (ex is Win32Exception win32Ex && win32Ex.NativeErrorCode == 1223)
                {
                    // Overwrites the generic message set just above when the native error code is
                    // 1223.
                    StatusText.Content = "安装已取消: 用户拒绝了管理员权限请求";
                }
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is under 1024 or the unit reaches GB: 1536 gives 1.5 KB,
        /// 5,368,709,120 gives 5 GB, and larger values stay in GB. The 0.## format shows at most
        /// two decimals and drops trailing zeros.
        /// </summary>
        private string FormatBytes(double bytes)
        {
            string[] suffixes = { "B", "KB", "MB", "GB" };
            int i = 0;
            while (bytes >= 1024 && i < suffixes.Length - 1)
            {
                bytes /= 1024;
                i++;
            }

            return $"{bytes:0.##} {suffixes[i]}";
        }
    }
}
