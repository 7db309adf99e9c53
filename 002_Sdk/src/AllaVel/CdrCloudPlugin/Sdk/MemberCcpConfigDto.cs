namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 会员插件配置Dto
    /// </summary>
    public class MemberCcpConfigDto
    {
    }
}
