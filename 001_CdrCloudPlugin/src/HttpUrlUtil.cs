/*
 * Opens a URL or local file through three tiers: the shell's associated program, then the first
 * installed browser from a fixed list, then explorer.exe. Input is rejected first when it is
 * blank, or when it is a rooted non-http path to a missing file. Every error is shown to the user
 * in a message box rather than thrown. The browser and explorer tiers pass the target as one
 * quoted argument built by QuoteArgument.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace CdrCloudPlugin
{
    public class HttpUrlUtil
    {
        /// <summary>
        /// Expanded once when the type initializes; entries missing on disk are skipped at call
        /// time, and the array order sets browser preference.
        /// </summary>
        private static readonly string[] BrowserPaths = new[]
            {
                Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Google\Chrome\Application\chrome.exe"),
                Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\Google\Chrome\Application\chrome.exe"),
                Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\Microsoft\Edge\Application\msedge.exe"),
                Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Mozilla Firefox\firefox.exe"),
                Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Internet Explorer\iexplore.exe")
            };

        public static void OpenUrl(string target)
        {
            if (string.IsNullOrWhiteSpace(target))
            {
                ShowError("打开目标不能为空");
                return;
            }

            // Only rooted paths are checked, so a relative path or an http(s) address skips the
            // existence test.
            if (IsLocalPath(target) && !File.Exists(target))
            {
                ShowError($"文件不存在: {target}");
                return;
            }

            // 第一层：尝试系统自动关联程序
            if (TryOpenWithDefaultProgram(target)) return;

            // 第二层：尝试已知浏览器
            if (TryOpenWithKnownBrowsers(target)) return;

            // 第三层：最终兜底方案
            TryUltimateFallback(target);
        }

        private static bool TryOpenWithDefaultProgram(string target)
        {
            try
            {
                var procInfo = new ProcessStartInfo
                {
                    FileName = target,
                    UseShellExecute = true,
                    Verb = "open"
                };

                // Process.Start can return null when no new process is started, hence the
                // null-conditional Dispose; reaching this point counts as success.
                Process.Start(procInfo)?.Dispose();
                return true;
            }
            catch (Exception ex) when (IsNoAssociationError(ex))
            {
                return false; // 继续下一层尝试
            }
            catch (Exception)
            {
                // 非关联错误也继续尝试
                return false;
            }
        }

        private static bool TryOpenWithKnownBrowsers(string target)
        {
            foreach (var browserPath in BrowserPaths)
            {
                if (!File.Exists(browserPath)) continue;

                try
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = browserPath,
                        Arguments = QuoteArgument(target),
                        UseShellExecute = false
                    };

                    // With UseShellExecute false the browser executable is launched directly with
                    // the target as its argument; a start failure moves on to the next browser.
                    Process.Start(startInfo)?.Dispose();
                    return true;
                }
                catch (Exception)
                {
                    continue; // 尝试下一个浏览器
                }
            }
            return false;
        }

        private static void TryUltimateFallback(string target)
        {
            try
            {
                var explorerStartInfo = new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = QuoteArgument(target),
                    UseShellExecute = false
                };

                Process.Start(explorerStartInfo)?.Dispose();
            }
            catch (Exception ex)
            {
                ShowError($"无法打开目标\n{ex.Message}\n请确认已安装浏览器");
            }
        }

        private static string QuoteArgument(string value)
        {
            // Embedded quotes become %22 so they can't end the quoted argument early, and a
            // trailing backslash is doubled so it can't escape the closing quote, e.g. C:\dir\
            // becomes "C:\dir\\".
            string escaped = value.Replace("\"", "%22");
            if (escaped.EndsWith("\\"))
            {
                escaped += "\\";
            }
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Anything starting with http in any case is treated as an address, so C:\a.pdf is local
        /// and an https address is not.
        /// </summary>
        private static bool IsLocalPath(string path) =>
            !path.StartsWith("http", StringComparison.OrdinalIgnoreCase)
            && Path.IsPathRooted(path);

        /// <summary>
        /// True only for a Win32Exception with code 1155; TryOpenWithDefaultProgram returns false
        /// in either case, so this only separates its two catch blocks.
        /// </summary>
        private static bool IsNoAssociationError(Exception ex) =>
            ex is Win32Exception win32Ex
            && win32Ex.NativeErrorCode == 1155; // ERROR_NO_ASSOCIATION

        private static void ShowError(string message)
        {
            MessageBox.Show($"打开页面出错: {message}");
        }
    }
}
