/*
 * Carries one plugin error report: account and member identity, plugin name and version, the
 * failing function, its log text and system info.
 */
using System.Security;


namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件错误日志请求Dto
    /// </summary>
    public class CcpErrorLogRequest
    {
        /// <summary>
        /// Nullable ids let a report leave the account or member unset as null instead of sending a
        /// zero id.
        /// </summary>
        public long? AccountId;
        public string AccountNumber;
        public long? MemberId;
        public string MemberNumber;
        public string CcpId;
        public string CcpName;
        public string CcpVersion;
        public string FunctionName;
        public string ErrorLog;
        public string FullVersion;
        public string AccountNickName;
        public string MemberIntro;
        public string MemberCondition;
        public string CanUseRemainingTimes;
        public string CompanyName;
        public string BusinessNature;
        public string AppUserNumber;
        public string OnlineUserNumber;
        public string CcpCallStatus;
        public string SysInfo;
    }
}
