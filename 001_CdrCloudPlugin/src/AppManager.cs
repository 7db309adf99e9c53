namespace CdrCloudPlugin
{
    /// <summary>
    /// Process-wide state kept in static fields. Every field starts as null, 0 or false, so code
    /// that reads one must handle the unset value.
    /// </summary>
    class AppManager
    {

        /// <summary>
        /// Stays null until assigned. A CdrFinder's path list is empty until FindCdr has run.
        /// </summary>
        public static CdrFinder cdrFinder = null;
        /// <summary>
        /// 当前客户端版本
        /// </summary>
        public static string currentVersion = null;

        /// <summary>
        /// .NET环境的版本
        /// </summary>
        public static int netFrameworkVersion = 0;

        /// <summary>
        /// 机器码
        /// </summary>
        public static string machineCode = null;

        /// <summary>
        /// 操作系统的位数："x64"、"x86"
        /// </summary>
        public static string osBit = null;

        /// <summary>
        /// 操作系统名称
        /// </summary>
        public static string osName = null;

        /// <summary>
        /// 操作系统版本号
        /// </summary>
        public static string osVersion = null;

        /// <summary>
        /// 用户名
        /// </summary>
        public static string osUser = null;

        /// <summary>
        /// 当前用户是否为管理员
        /// </summary>
        public static bool osUserIsAdmin = false;

        /// <summary>
        /// 主机名
        /// </summary>
        public static string machineName = null;

        /// <summary>
        /// 屏幕宽度
        /// </summary>
        public static string screenWidth;

        /// <summary>
        /// 屏幕高度
        /// </summary>
        public static string screenHeight;

        /// <summary>
        /// .Net Framework版本
        /// </summary>
        public static int dotNetVersion = 0;

        /// <summary>
        /// .Net Framework版本字符
        /// </summary>
        public static string dotNetVersionStr = null;
    }
}
