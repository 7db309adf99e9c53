/*
 * Defines the plugin's folder layout as static readonly strings, built once when the class is
 * first used. Every path hangs off CCP_PROGRAM_PATH, a fixed subfolder of the Windows common
 * documents folder, and joins its parts with a literal backslash. The fields must stay in this
 * order: each initializer reads a field declared above it, and C# runs static initializers from
 * top to bottom.
 */
using System;

namespace CdrCloudPlugin
{
    public static class CcpPathConstant
    {
        /// <summary>
        /// 云插件总目录
        /// </summary>
        public static readonly string CCP_PROGRAM_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + @"\AllaVel\CdrCloudPlugin";

        /// <summary>
        /// 缓存文件目录
        /// </summary>
        public static readonly string CCP_CACHE_PATH = CCP_PROGRAM_PATH + @"\cache";

        /// <summary>
        /// 日志文件目录
        /// </summary>
        public static readonly string CCP_LOG_PATH = CCP_PROGRAM_PATH + @"\logs";

        /// <summary>
        /// 第三方库文件模块路径
        /// </summary>
        public static readonly string CCP_MODULE_PATH = CCP_PROGRAM_PATH + @"\modules";

        /// <summary>
        /// Module paths nest one level deeper, under CCP_MODULE_PATH plus a fixed folder name.
        /// </summary>
        public static readonly string CCP_CSHARP_OPENCV_DLL_PATH = CCP_MODULE_PATH + @"\o61cdfdee9a54eeb945923f25bbf3fdd\CSharp.OpenCv.dll";

        public static readonly string CCP_CSHARP_NPOI_DLL_PATH = CCP_MODULE_PATH + @"\npa8829dab5741bea0cb0b402ad3ba54\NPOI.dll";

        /// <summary>
        /// 系统文件目录
        /// </summary>
        public static readonly string CCP_SYSTEM_PATH = CCP_PROGRAM_PATH + @"\system";

        /// <summary>
        /// 系统图标文件根目录
        /// </summary>
        public static readonly string CCP_SYSTEM_ICON_ROOT_PATH = CCP_PROGRAM_PATH + @"\system\icon";

        /// <summary>
        /// 用户文件目录
        /// </summary>
        public static readonly string CCP_USER_PATH = CCP_PROGRAM_PATH + @"\user";

        /// <summary>
        /// 工程文件目录
        /// </summary>
        public static readonly string CCP_WORK_SPACE_PATH = CCP_PROGRAM_PATH + @"\workspace";
    }
}
