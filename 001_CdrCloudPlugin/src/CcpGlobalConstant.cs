using CdrCloudPlugin;
using System;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 用于存储路径常量
    /// </summary>
    public static class CcpPathConstant
    {
        /// <summary>
        /// 共享本地数据存储路径，使用CSIDL_COMMON_DOCUMENTS路径字段。
        /// </summary>
        public static readonly string LOCAL_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

        /// <summary>
        /// CDR程序插件在本地程序存储的目录
        /// </summary>
        public static readonly string CCP_PROGRAM_PATH = LOCAL_DATA_PATH + "\\AllaVel\\CdrCloudPlugin";

        /// <summary>
        /// CDR程序插件-CCP本地操作有关的缓存保存目录
        /// </summary>
        public static readonly string CCP_CACHE_PATH = CCP_PROGRAM_PATH + "\\cache";

        /// <summary>
        /// CCP-日志文件保存路径
        /// </summary>
        public static readonly string CCP_LOG_PATH = CCP_PROGRAM_PATH + "\\logs";

        /// <summary>
        /// CCP-依赖模块目录
        /// </summary>
        public static readonly string CCP_MODULE_PATH = CCP_PROGRAM_PATH + "\\modules";

        /// <summary>
        /// CCP-依赖模块目录 c#的 opencv C端的库
        /// </summary>
        public static readonly string CCP_CSHARP_OPENCV_DLL_PATH = CCP_MODULE_PATH + "\\o61cdfdee9a54eeb945923f25bbf3fdd\\CSharp.OpenCv.dll";

        /// <summary>
        /// NPOI
        /// </summary>
        public static readonly string CCP_CSHARP_NPOI_DLL_PATH = CCP_MODULE_PATH + "\\npa8829dab5741bea0cb0b402ad3ba54\\NPOI.dll";

        /// <summary>
        /// 本地网关nginx路径
        /// </summary>
        public static readonly string CCP_NGINX_EXE_PATH = CCP_MODULE_PATH + @"\nginx\nginx.exe";

        /// <summary>
        /// CCP内置系统数据表
        /// </summary>
        public static readonly string CCP_SYSTEM_PATH = CCP_PROGRAM_PATH + "\\system";

        /// <summary>
        /// CCP系统的icon目录
        /// </summary>
        public static readonly string CCP_SYSTEM_ICON_ROOT_PATH = CCP_PROGRAM_PATH + "\\system\\icon";

        /// <summary>
        /// CCP系统的扩展插件icon目录
        /// </summary>
        public static readonly string CCP_SYSTEM_PLUGIN_ICON_PATH = CCP_PROGRAM_PATH + "\\system\\ccp_plugin_icon";

        /// <summary>
        /// CCP系统的固定的插件集目录
        /// </summary>
        public static readonly string CCP_SYSTEM_FIXED_PLUGIN_PATH = CCP_PROGRAM_PATH + "\\system\\ccp_fixed_plugin";

        /// <summary>
        /// CCP用户目录
        /// </summary>
        public static readonly string CCP_USER_PATH = CCP_PROGRAM_PATH + "\\user";

        /// <summary>
        /// CCP用户扩展的插件目录
        /// </summary>
        public static readonly string CCP_USER_PLUGIN_PATH = CCP_PROGRAM_PATH + "\\user\\plugin";

        /// <summary>
        /// CCP用户扩展的插件目录 - icon
        /// </summary>
        public static readonly string CCP_USER_PLUGIN_ICON_PATH = CCP_PROGRAM_PATH + "\\user\\plugin\\icon";

        /// <summary>
        /// CCP用户扩展的插件目录 - 模块
        /// </summary>
        public static readonly string CCP_USER_PLUGIN_MODULE_PATH = CCP_PROGRAM_PATH + "\\user\\plugin\\module";

        /// <summary>
        /// 本地CCP工作空间目录
        /// </summary>
        public static readonly string CCP_WORK_SPACE_PATH = CCP_PROGRAM_PATH + "\\workspace";

        /// <summary>
        /// CCP程序插件的名称（CDR AddOns目录下）
        /// </summary>
        public static readonly string CCP_FOLDER_NAME = @"\Addons\CdrCloudPlugin";
    }

    /// <summary>
    /// 一些数据文件的路径
    /// </summary>
    public class PathConstant
    {
    }

    /// <summary>
    /// 锁文件前缀数据
    /// </summary>
    public class LockFilePrefixes
    {

        /// <summary>
        /// CCP锁文件前缀
        /// </summary>
        public static readonly string[] CCP_LOCK_FILE_PREFIX =
        {
            "e8bcab-79cc2e4ac2b3cd579760340b6e",
            "262b4a5f4266408da44a280e5e4bce6e",
            "d2fcb650104446e1a19d6bcbc80412ed",
            "4846b522925641cd9037a30-8a60fc1ea",

            "adf197e58b434c_09837ab4a191645b31",
            "62f38394a59b47f9b504=749f18059c04",
            "c125046d716f47d2a5e4dde1f0167011",
            "2e7acdc9924b41bab21f5cec87f17e6c",

            "F96b431Fce1949b788df724c35d1a39a",
            "b88363a60daa4==3d88bb9698bb1b2e950",
            "aa34f8a202d64d7f919e9cf1ce062-711",
            "39272859bde54a37ac8e0f7ad1caea69",

            "_87c36da8f23a40a293f46a=15eda739bb",
            "2c578149d45e4926bf5df2d71057193a",
            "76bca6899d074bd88bAf-d6bae105c5355",
            "d3262a20161e44c9ab8b7f41937f466c_",

            "7491ee4adfa64ad2a5bd493ff9d21860",
            "f46c101b29c642a7b6ee16936c0a1e77",
            "e9e4703174be4920a843-329c65e9e989",
            "zz49adab6a338c428e893fdcd9bced5e60",

            "732c0ab84d084751a3_e98749d98fa531",
            "1b7ee419c12d4af39cabe1e28e997f52",
            "41fc29d13474e88c067446bc45579",
            "a023ed5173914021b2c9-c29c7178681b",

            "92fa950675d84b6684da8b2c9e8021ec",
            "3ca6ff1f11444cfe8b5adae0edde7d55",
            "2153daee52247f6b_b5e648e5cbd56dc",
            "0bac9c3A59c24c21a7117a4183f709bf",

            "56ba7430a7304ac5af8752301c478854",
            "ecf-25f3f7a4b4661a1083e17526d1145",
            "#a47c1f9f0d69418a904ddddf70381db280e0",
            "a6ce65c=0097c614428a4a921e283df68da"
        };
    }

    /// <summary>
    /// 常量-用于校验nginx是否启动成功
    /// </summary>
    public class GateWayConstant
    {
        /// <summary>
        /// 在windows中，本程序生成的-gateway-service的id
        /// </summary>
        public static readonly string GATEWAY_SERVICE_ID = "allavel-ccp-nginx";

        /// <summary>
        /// 网关是否已经启动
        /// </summary>
        public static bool IS_RUNNING = false;

        /// <summary>
        /// 用于判断网关是否已经检测
        /// </summary>
        public static bool IS_GATEWAY_CHECKED = false;
    }
}
