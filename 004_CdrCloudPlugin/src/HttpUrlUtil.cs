/*
 * Opens a web address or local file through a chain of fallbacks. First comes the shell's default
 * handler for the target, then the first browser found in a fixed list of install paths, then
 * explorer.exe with the target as argument. Each step reports success as a bool, and the chain
 * stops at the first true. An empty target, a missing local file or a failing last step shows a
 * message box instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 跳转网页工具类
    /// 依次尝试最直接的打开方式
    /// 如果所有方法均失败则弹出错误提示
    /// </summary>
    public class HttpUrlUtil
    {
        /// <summary>
        /// Expanded once, when the class loads; a variable that is not defined stays as %...% text
        /// and that path simply fails File.Exists.
        /// </summary>
        private static readonly string[] BrowserPaths = new[]
        {
            Environment.ExpandEnvironmentVariables("%ProgramFiles%\\Google\\Chrome\\Application\\chrome.exe"),
            Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%\\Google\\Chrome\\Application\\chrome.exe"),
            Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%\\Microsoft\\Edge\\Application\\msedge.exe"),
            Environment.ExpandEnvironmentVariables("%ProgramFiles%\\Mozilla Firefox\\firefox.exe"),
            Environment.ExpandEnvironmentVariables("%ProgramFiles%\\Internet Explorer\\iexplore.exe")
        };

        public static void OpenUrl(string target)
        {
            if (string.IsNullOrWhiteSpace(target))
            {
                ShowError("打开目标不能为空");
                return;
            }

            // 检查是否为本地文件路径
            if (IsLocalPath(target) && !File.Exists(target))
            {
                ShowError($"文件不存在: {target}");
                return;
            }

            // Reached by any non-local target or an existing rooted path; for the desktop .html
            // page, the default program is the one the shell associates with that extension.
            if (TryOpenWithDefaultProgram(target))
                return;

            if (TryOpenWithKnownBrowsers(target))
                return;

            TryUltimateFallback(target);
        }

        // 判断是否为本地文件路径
        private static bool IsLocalPath(string path) =>
            !path.StartsWith("http", StringComparison.OrdinalIgnoreCase) &&
            Path.IsPathRooted(path);

        private static bool TryOpenWithDefaultProgram(string target)
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = target,
                    UseShellExecute = true,
                    Verb = "open"
                };
                // The shell may hand the target to an already running program, in which case
                // Process.Start returns null; the null-conditional Dispose covers that, and it
                // still counts as success.
                Process.Start(startInfo)?.Dispose();
                return true;
            }
            catch (Exception ex) when (IsNoAssociationError(ex))
            {
                // Both catch branches return false, so a missing association and any other failure
                // alike fall through to the browser list.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool TryOpenWithKnownBrowsers(string target)
        {
            foreach (var browserPath in BrowserPaths)
            {
                if (File.Exists(browserPath))
                {
                    try
                    {
                        // Quoting keeps a path with spaces as one argument; a browser that fails
                        // to start sends the loop on to the next path.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = browserPath,
                            Arguments = "\"" + target + "\"",
                            UseShellExecute = false
                        })?.Dispose();
                        return true;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            return false;
        }

        private static void TryUltimateFallback(string target)
        {
            try
            {
                // 使用资源管理器打开（最后手段）
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + target + "\"",
                    UseShellExecute = false
                })?.Dispose();
            }
            catch (Exception fallbackEx)
            {
                ShowError($"无法打开目标\n{fallbackEx.Message}\n请确认已安装浏览器");
            }
        }

        private static bool IsNoAssociationError(Exception ex) =>
            ex is Win32Exception win32 &&
            win32.NativeErrorCode == 1155; // ERROR_NO_ASSOCIATION

        private static void ShowError(string message) =>
            MessageBox.Show($"打开页面出错: {message}");
    }
}
