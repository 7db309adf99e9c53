/*
 * Shows message and error dialogs owned by the CorelDRAW window. Each Show method builds a new
 * FrmDialog, fills in the title and text, takes its Owner from GetWindow, collapses the primary
 * button and the button panel, and then shows the dialog. The modal methods block in ShowDialog,
 * while the non-modal ones pass ShowDialog to CommandWindowRun, so whether the caller waits
 * depends on how Run executes that delegate.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Corel.Interop.VGCore;
using CorelPlugin.Util;
using Window = System.Windows.Window;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public class DialogUtil
    {
        #region 用于获取Corel绘图应用程序的窗口句柄_W，并将这个句柄保存在 corelWindowHandle中

        /// <summary>
        /// Stays zero until GetWindow takes its child-window branch, which overwrites it on every
        /// such call.
        /// </summary>
        private static IntPtr corelWindowHandle = IntPtr.Zero;

        #endregion

        /// <summary>
        /// Static readonly caption and brush pairs that only an initializer or the static
        /// constructor can set.
        /// </summary>
        private static readonly string FirstCaption;
        private static readonly SolidColorBrush FirstBrush;
        private static readonly string SecondCaption;
        private static readonly SolidColorBrush SecondBrush;
        private static readonly string ThirdCaption;
        private static readonly SolidColorBrush ThirdBrush;

        /// <summary>
        /// 显示模态文本类型的窗口
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static void ShowModalText(string title, string content)
        {
            var frmDialog = new FrmDialog();
            frmDialog.Title = title;
            frmDialog.DetailText.Text = content;
            // GetWindow may return null, and the dialog then has no owner window.
            frmDialog.Owner = GetWindow();
            frmDialog.PrimaryButton.Visibility = Visibility.Collapsed;
            frmDialog.ButtonPanel.Visibility = Visibility.Collapsed;
            frmDialog.ShowDialog();
        }

        /// <summary>
        /// 显示模态错误类型的窗口
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static void ShowModalError(string title, string content)
        {
            var frmDialog = new FrmDialog();
            frmDialog.Title = title;
            // These two red foreground settings are the only difference from ShowModalText.
            frmDialog.DetailText.Foreground = CcpColorConstant.RED;
            frmDialog.DetailText.Text = content;
            frmDialog.Owner = GetWindow();
            frmDialog.PrimaryButton.Foreground = CcpColorConstant.RED;
            frmDialog.PrimaryButton.Visibility = Visibility.Collapsed;
            frmDialog.ButtonPanel.Visibility = Visibility.Collapsed;
            frmDialog.ShowDialog();
        }

        /// <summary>
        /// 显示非模态文本类型的窗口
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static void ShowNonModalText(string title, string content)
        {
            var frmDialog = new FrmDialog();
            frmDialog.Title = title;
            frmDialog.DetailText.Text = content;
            frmDialog.Owner = GetWindow();
            frmDialog.PrimaryButton.Visibility = Visibility.Collapsed;
            frmDialog.ButtonPanel.Visibility = Visibility.Collapsed;
            // The window is fully configured on the calling thread before the delegate that shows
            // it is passed to Run.
            new CommandWindowRun(() => { frmDialog.ShowDialog(); }).Run();
        }

        /// <summary>
        /// 显示非模态错误类型的窗口
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static void ShowNonModalError(string title, string content)
        {
            var frmDialog = new FrmDialog();
            frmDialog.Title = title;
            frmDialog.DetailText.Foreground = CcpColorConstant.RED;
            frmDialog.DetailText.Text = content;
            frmDialog.Owner = GetWindow();
            frmDialog.PrimaryButton.Foreground = CcpColorConstant.RED;
            frmDialog.PrimaryButton.Visibility = Visibility.Collapsed;
            frmDialog.ButtonPanel.Visibility = Visibility.Collapsed;
            new CommandWindowRun(() => { frmDialog.ShowDialog(); }).Run();
        }

        /// <summary>
        /// 获取Corel绘图应用程序的窗口
        /// </summary>
        /// <returns>窗口</returns>
        public static Window GetWindow()
        {
            // The name is fully qualified because this class is also named DialogUtil, so the
            // simple name would bind to this class.
            if (CorelPlugin.Util.DialogUtil.IsExtendedByChildWindow())
            {
                // A new FrmCorelTopMost is created and styled on every call, so each dialog gets
                // its own owner window.
                var frmCorelTopMost = new FrmCorelTopMost();
                frmCorelTopMost.LoadUiSync();
                frmCorelTopMost.ApplyStyle();
                corelWindowHandle = ComUtil.GetHWND();
                return frmCorelTopMost;
            }
            else
            {
                // Outside the child-window case there is no owner, and corelWindowHandle keeps its
                // previous value.
                return null;
            }
        }
    }
}
