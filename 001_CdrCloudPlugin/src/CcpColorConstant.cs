using System.Windows.Media;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 颜色常量
    /// </summary>
    class CcpColorConstant
    {
        /// <summary>
        /// 白色
        /// </summary>
        public static readonly SolidColorBrush WHITE = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        /// <summary>
        /// 黑色
        /// </summary>
        public static readonly SolidColorBrush BLACK = new SolidColorBrush(Color.FromRgb(0, 0, 0));

        /// <summary>
        /// 道奇蓝
        /// </summary>
        public static readonly SolidColorBrush DODGER_BLUE = new SolidColorBrush(Color.FromRgb(30, 144, 255));

        /// <summary>
        /// 纯红
        /// </summary>
        public static readonly SolidColorBrush RED = new SolidColorBrush(Color.FromRgb(255, 0, 0));
    }
}
