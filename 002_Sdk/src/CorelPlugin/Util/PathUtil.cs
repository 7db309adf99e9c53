using System;

namespace CorelPlugin.Util
{
    /// <summary>
    /// 插件路径工具类
    /// </summary>
    public static class PathUtil
    {
        /// <summary>
        /// The plug-in's data root, the same folder the installer and the uninstaller use, ending
        /// with a separator so that CcpPathConstant can append folder names to it.
        /// </summary>
        public static string GetPluginRootPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\AllaVel\CdrCloudPlugin\";
        }
    }
}
