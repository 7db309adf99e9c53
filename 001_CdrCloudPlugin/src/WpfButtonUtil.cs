/*
 * Turns a button into the enabled primary action using the shared CcpColorConstant brushes, and
 * ignores a null button.
 */
using System.Windows.Controls;

namespace CdrCloudPlugin
{
    /**
     * WPF按钮助手
     */
    public class WpfButtonUtil
    {
        /**
         * 把按钮设置为主要按钮
         */
        public static void EnablePrimaryButton(Button btn)
        {
            if (btn == null) return;
            btn.IsEnabled = true;
            btn.Background = CcpColorConstant.DODGER_BLUE;
            btn.Foreground = CcpColorConstant.WHITE;
        }
    }
}
