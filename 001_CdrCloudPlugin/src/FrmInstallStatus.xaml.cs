/*
 * Installs the add-on into each checked row of a version list that the caller hands in, shows one
 * result label per row, then saves the combined install list and enables the finish button. All of
 * this runs inside Window_ContentRendered, after WPF has first drawn the window's content. Each
 * row's check box Tag holds the program folder passed to InstallUtil.InstallAddon. Only folders
 * whose install returned without an exception are passed on to InstallUtil.SaveInstallInfo.
 * Closing or finishing kills the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CdrCloudPlugin
{
    /// <summary>
    /// FrmInstallStatus.xaml 安装进度页面：逐个安装勾选的CDR版本并显示结果
    /// </summary>
    public partial class FrmInstallStatus : Window
    {
        /// <summary>
        /// 版本列表，每行的 CheckBox.Tag 为程序目录，已由 CheckInstall 检查
        /// </summary>
        private ListBox cdrVersionList;

        public FrmInstallStatus(ListBox cdrVersionList)
        {
            InitializeComponent();
            this.cdrVersionList = cdrVersionList;
            lblVersion.Content = "版本：" + AppManager.currentVersion;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            DispatcherUtil.Delay(100);
            List<string> installedPaths = new List<string>();
            // Stays true only if every checked row installs. With no checked rows it also stays
            // true, so the success message shows and SaveInstallInfo gets an empty list.
            bool allInstalled = true;
            foreach (ListBoxItem item in cdrVersionList.Items)
            {
                CheckBox chk = (CheckBox)item.Content;
                // IsChecked is a nullable bool, so this skips both unchecked and indeterminate
                // (null) boxes.
                if (chk.IsChecked != true)
                {
                    continue;
                }
                // Detected rows carry their name on the row's CdrPathDto, manual rows on the check box.
                string name = item.Tag is CdrPathDto dto ? dto.name : chk.Content.ToString();
                Label row = new Label();
                row.Content = name + "：正在安装...";
                ListInstallResult.Items.Add(row);
                DispatcherUtil.Delay(50);
                try
                {
                    // The path is added only after InstallAddon returns, so a failed row never
                    // reaches the saved list. A null Tag throws inside this try, and the row is
                    // marked failed.
                    installedPaths.Add(InstallUtil.InstallAddon(chk.Tag.ToString()));
                    row.Content = name + "：安装成功";
                }
                catch (Exception ex)
                {
                    allInstalled = false;
                    row.Content = name + "：安装失败，" + ex.Message;
                    row.Foreground = CcpColorConstant.RED;
                    LogUtil.LogMessage("✘ 安装云插件到 " + name + " 失败：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
                }
            }

            // Runs even when some or all rows failed, so the folders already listed are read and
            // written back. A failure here replaces the status text chosen above.
            try
            {
                InstallUtil.SaveInstallInfo(installedPaths);
                lblStatus.Content = allInstalled ? "安装完成，请重新启动 CorelDRAW 软件。" : "部分版本安装失败，请查看上方的错误信息。";
            }
            catch (Exception ex)
            {
                lblStatus.Content = "保存安装信息失败：" + ex.Message;
                lblStatus.Foreground = CcpColorConstant.RED;
                LogUtil.LogMessage("✘ 保存安装信息失败：" + ex.Message + "，堆栈信息：" + ex.StackTrace);
            }
            LogUtil.LogMessage("安装结束：" + lblStatus.Content);
            // The finish button becomes usable only after every row and the save have run.
            WpfButtonUtil.EnablePrimaryButton(btnFinish);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            EndProcess();
        }

        private void BtnFinish_Click(object sender, RoutedEventArgs e)
        {
            EndProcess();
        }

        private void EndProcess()
        {
            try
            {
                // Kill ends the process at once, without closing its windows in the normal way.
                // Any exception from it is shown in an error box instead.
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                MsgUtil.Error("关闭发生异常：" + ex.Message);
            }
        }
    }
}
