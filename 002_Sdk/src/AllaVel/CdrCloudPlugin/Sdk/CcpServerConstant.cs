/*
 * Holds the plugin server's base address as a static that is not readonly and can be reassigned.
 */
using AllaVel.CdrCloudPlugin.Sdk;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件服务器常量
    /// </summary>
    public static class CcpServerConstant
    {
        public static string SERVER_URL = "http://ccp-server.example/api";
    }
}
