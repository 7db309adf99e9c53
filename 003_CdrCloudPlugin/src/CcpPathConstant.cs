/*
 * Defines the plugin's folder under the shared public documents and its cache subfolder, where the
 * updater looks first for update info.
 */
using System;

namespace CdrCloudPlugin
{
    public static class CcpPathConstant
    {
        public static readonly string CCP_PROGRAM_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\AllaVel\CdrCloudPlugin";
        /// <summary>
        /// 缓存路径
        /// </summary>
        public static readonly string CCP_CACHE_PATH = CCP_PROGRAM_PATH + @"\cache";
    }
}
