using AllaVel.CdrCloudPlugin.Sdk;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件调用结果常量
    /// </summary>
    public static class CcpCallResultConstant
    {
        /// <summary>
        /// 成功
        /// </summary>
        public static readonly string SUCCESS = "Success";

        /// <summary>
        /// 错误
        /// </summary>
        public static readonly string ERROR = "Error";
    }
}
