/*
 * Supplies shared WPF SolidColorBrush instances built from fixed RGB values; the dialogs, for
 * example, use RED for error text.
 */
using System.Windows.Media;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 颜色常量
    /// </summary>
    public static class CcpColorConstant
    {
        /// <summary>
        /// Each RGB triple matches the WPF named color of the same name; for example, DODGER_BLUE
        /// is 30, 144, 255, as in Colors.DodgerBlue.
        /// </summary>
        public static readonly SolidColorBrush WHITE = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        public static readonly SolidColorBrush GRAY = new SolidColorBrush(Color.FromRgb(128, 128, 128));
        public static readonly SolidColorBrush LIGHT_GRAY = new SolidColorBrush(Color.FromRgb(211, 211, 211));
        /// <summary>
        /// Named after its channel value of 240 on each of R, G and B, which makes it lighter than
        /// LIGHT_GRAY at 211.
        /// </summary>
        public static readonly SolidColorBrush LIGHT_GRAY_240 = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        public static readonly SolidColorBrush BLACK = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        /// <summary>
        /// These brushes are not frozen here, so setting Color on one recolors every control that
        /// uses it.
        /// </summary>
        public static readonly SolidColorBrush RED = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        public static readonly SolidColorBrush ORANGE = new SolidColorBrush(Color.FromRgb(255, 165, 0));
        public static readonly SolidColorBrush DODGER_BLUE = new SolidColorBrush(Color.FromRgb(30, 144, 255));
        public static readonly SolidColorBrush SEA_GREEN = new SolidColorBrush(Color.FromRgb(46, 139, 87));
        public static readonly SolidColorBrush SILVER = new SolidColorBrush(Color.FromRgb(192, 192, 192));

        public static readonly SolidColorBrush MEDIUM_PURPLE = new SolidColorBrush(Color.FromRgb(147, 112, 219));

        public static readonly SolidColorBrush DARK_GOLDENROD =
            new SolidColorBrush(Color.FromRgb(184, 134, 11));
    }
}
