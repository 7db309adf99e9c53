/*
 * Shows the license agreement window and lets the user go on to the install window only once the
 * agree box is ticked. The constructor stores autoRun and shows the version from
 * AppManager.currentVersion; after the content first renders, the check-box handlers are attached
 * and, with autoRun, the box is ticked and GotoNextStep runs at once. GotoNextStep hides this
 * window and opens FrmInstall modally, passing autoRun on. Close and Exit both end the whole
 * process rather than closing the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using CdrCloudPlugin;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 协议界面
    /// </summary>
    public partial class FrmAgreement : Window
    {

        private bool autoRun;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="autoRun"></param>
        public FrmAgreement(bool autoRun)
        {
            InitializeComponent();
            this.autoRun = autoRun;
            lblVersion.Content = "版本：" + AppManager.currentVersion;

            LogUtil.LogMessage("进入协议窗口界面");
        }

        /// <summary>
        /// 整个菜单栏都可以拖动窗口
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 如果是鼠标左键被按下
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Attached here, before the autoRun branch, so setting IsChecked below fires
            // ChkAgree_Checked, which enables and colors the button.
            chkAgree.Checked += ChkAgree_Checked;
            chkAgree.Unchecked += ChkAgree_Unchecked;

            // The return skips the disabled styling below, which would otherwise undo what
            // ChkAgree_Checked set.
            if (autoRun)
            {
                chkAgree.IsChecked = true;
                btnNext.IsEnabled = true;
                this.GotoNextStep();
                return;
            }

            // Same disabled look and tooltip as ChkAgree_Unchecked, so the button starts as if the
            // box had just been cleared.
            btnNext.IsEnabled = false;
            btnNext.Foreground = CcpColorConstant.BLACK;
            btnNext.Background = CcpColorConstant.WHITE;
            btnNext.ToolTip = "请先勾选同意许可协议和使用条款";
        }

        /// <summary>
        /// 关闭应用
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 关闭当前应用进程
                Process currentProcess = Process.GetCurrentProcess();//获取当前进程
                // Kill ends the process immediately, so no window Closing handlers run.
                currentProcess.Kill();//关闭进程
            }
            catch (Exception ex)
            {
                MsgUtil.Error("关闭发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 链接地址
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the sender is not a Hyperlink or has no NavigateUri, the resulting
                // NullReferenceException is caught below and shown as an error.
                UrlOpener.OpenUrl((sender as Hyperlink).NavigateUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                MsgUtil.Error("打开链接地址异常：" + ex.Message);
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            GotoNextStep();
        }

        /// <summary>
        /// 点击退出页面，不安装
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 关闭当前应用进程
                Process currentProcess = Process.GetCurrentProcess();//获取当前进程
                currentProcess.Kill();//关闭进程
            }
            catch (Exception ex)
            {
                MsgUtil.Error("退出程序异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 取消勾选
        /// </summary>
        private void ChkAgree_Unchecked(object sender, RoutedEventArgs e)
        {
            btnNext.IsEnabled = false;
            btnNext.Foreground = CcpColorConstant.BLACK;
            btnNext.Background = CcpColorConstant.WHITE;
            btnNext.ToolTip = "请先勾选同意许可协议和使用条款";
        }

        private void ChkAgree_Checked(object sender, RoutedEventArgs e)
        {
            btnNext.Foreground = CcpColorConstant.WHITE;
            btnNext.Background = CcpColorConstant.DODGER_BLUE;
            btnNext.IsEnabled = true;
            btnNext.ToolTip = "点击开始安装";
        }

        /// <summary>
        /// 进入下一步界面
        /// </summary>
        private void GotoNextStep()
        {
            try
            {
                // IsChecked is a nullable bool; null counts as not agreed, the same as false.
                if (chkAgree.IsChecked != null && (bool)chkAgree.IsChecked)
                {//勾选了，才可以进入下一步
                    // ShowDialog blocks until FrmInstall closes; this window stays hidden
                    // afterwards and is neither shown again nor closed here.
                    this.Hide();//隐藏当前界面
                    //进入安装界面
                    new FrmInstall(autoRun).ShowDialog();
                }
                else
                {
                    // 弹出错误提示框
                    MsgUtil.Error("请勾选：我同意最终用户许可协议和服务条款");
                }
            }
            catch (Exception ex)
            {
                MsgUtil.Error("进入下一步发生异常：" + ex.Message);
            }
        }
    }
}
