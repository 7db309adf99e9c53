/*
 * Starts the given URL or path through Process.Start and shows any exception in a message box
 * instead of throwing.
 */
using System.Windows;

namespace CdrCloudPlugin
{
    public class UrlOpener
    {
        public static void OpenUrl(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (System.Exception e)
            {
                MessageBox.Show("跳转地址：" + url + " 时发生异常：" + e.Message);
            }
        }
    }
}
