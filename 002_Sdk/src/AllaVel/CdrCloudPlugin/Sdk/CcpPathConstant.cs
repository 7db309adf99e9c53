/*
 * Builds the plugin's folder and DLL paths once per process from PathUtil.GetPluginRootPath,
 * joining the parts by plain string concatenation.
 */
using CorelPlugin.Util;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件路径常量
    /// </summary>
    public static class CcpPathConstant
    {
        /// <summary>
        /// No separator is inserted after the root, so the root must already end in one. "CCP/"
        /// ends in a slash, but Module, System, User and WorkSpace do not, so paths built under
        /// them start their suffix with '/'.
        /// </summary>
        public static readonly string CCP_PROGRAM_PATH = PathUtil.GetPluginRootPath() + @"CCP/";

        public static readonly string CCP_CACHE_PATH = PathUtil.GetPluginRootPath() + @"Cache/";

        /// <summary>
        /// Static initializers run in textual order, so CCP_PROGRAM_PATH must stay above this line;
        /// if it were moved below, it would read null here and the value would be just
        /// "LocalDBUseLog".
        /// </summary>
        public static readonly string CCP_LOG_PATH = CCP_PROGRAM_PATH + @"LocalDBUseLog";

        public static readonly string CCP_MODULE_PATH = PathUtil.GetPluginRootPath() + @"Module";

        /// <summary>
        /// C#OpenCV组件Dll路径
        /// </summary>
        public static readonly string CCP_CSHARP_OPENCV_DLL_PATH = CCP_MODULE_PATH +
                                                                   @"/Csharp-opencv/Csharp-opencv_v1.1.0/opencv_csharp_extensions.dll";

        /// <summary>
        /// C#NPOI组件Dll路径
        /// </summary>
        public static readonly string CCP_CSHARP_NPOI_DLL_PATH = CCP_MODULE_PATH +
                                                                 @"/Csharp-Npoi/Csharp-Npoi_v1.0.0/Csharp-Npoi.dll";

        /// <summary>
        /// 系统路径
        /// </summary>
        public static readonly string CCP_SYSTEM_PATH = PathUtil.GetPluginRootPath() + @"System";

        /// <summary>
        /// 系统图标根路径                        
        /// </summary>
        public static readonly string CCP_SYSTEM_ICON_ROOT_PATH = CCP_SYSTEM_PATH + @"/IconByCCP";

        /// <summary>
        /// 用户路径
        /// </summary>
        public static readonly string CCP_USER_PATH = PathUtil.GetPluginRootPath() + @"User";

        /// <summary>
        /// 工作空间路径
        /// </summary>
        public static readonly string CCP_WORK_SPACE_PATH = PathUtil.GetPluginRootPath() + @"WorkSpace";
    }
}
