using System.Windows;
using System.Windows.Interop;

namespace CorelPlugin.Util
{
    /// <summary>
    /// An invisible window over the host's main window, made the owner of the SDK's dialogs.
    /// </summary>
    public class FrmCorelTopMost : Window
    {
        /// <summary>
        /// WPF refuses an owner that was never shown, so the window is shown here, owned by the
        /// host's main window.
        /// </summary>
        public void LoadUiSync()
        {
            new WindowInteropHelper(this).Owner = ComUtil.GetHWND();
            ShowActivated = false;
            Show();
        }

        /// <summary>
        /// Borderless, zero-sized, top-most and outside the taskbar.
        /// </summary>
        public void ApplyStyle()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            Width = 0;
            Height = 0;
        }
    }
}
