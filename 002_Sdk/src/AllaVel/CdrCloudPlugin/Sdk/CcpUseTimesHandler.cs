/*
 * Holds the use-count log location and a client private key as shared statics.
 */
using AllaVel.CdrCloudPlugin.Sdk;
using CorelPlugin.Util;


namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件使用次数处理器
    /// </summary>
    public class CcpUseTimesHandler
    {
        private static readonly string TimesLogPath = CcpPathConstant.CCP_LOG_PATH + @"/UseTimes";

        public static string CLIENT_PRIVATE_KEY;
    }
}
