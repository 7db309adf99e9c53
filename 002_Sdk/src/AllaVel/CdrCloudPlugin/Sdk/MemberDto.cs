namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 会员Dto
    /// </summary>
    public class MemberDto
    {
    }
}
