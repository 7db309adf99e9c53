using AllaVel.CdrCloudPlugin.Sdk;
using CorelPlugin.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Sdk.Tests
{
    public class SdkTests
    {
        [Fact]
        public void CcpParamDto_GoesToJsonAndBackWithoutTheLocalCcpFields()
        {
            var param = new CcpParamDto
            {
                CommandName = "AddingBTextChar",
                Ccp = new CcpDto { Name = "文字", Discount = 0.8, CommandFilePath = @"C:\cmd.dll", NeedUpdateLib = true }
            };

            string json = JsonConvert.SerializeObject(param);
            CcpParamDto back = JsonConvert.DeserializeObject<CcpParamDto>(json);

            JObject ccp = (JObject)JObject.Parse(json)["Ccp"];
            Assert.Null(ccp.Property("CommandFilePath"));
            Assert.Null(ccp.Property("NeedUpdateLib"));
            Assert.Equal("AddingBTextChar", back.CommandName);
            Assert.Equal("文字", back.Ccp.Name);
            Assert.Equal(0.8, back.Ccp.Discount);
            Assert.Null(back.Ccp.CommandFilePath);
            Assert.False(back.Ccp.NeedUpdateLib);
        }

        [Fact]
        public void CcpPathConstant_FoldersLieUnderThePluginRoot()
        {
            string root = PathUtil.GetPluginRootPath();

            Assert.EndsWith(@"\AllaVel\CdrCloudPlugin\", root);
            Assert.Equal(root + "System", CcpPathConstant.CCP_SYSTEM_PATH);
            Assert.Equal(root + "User", CcpPathConstant.CCP_USER_PATH);
        }
    }
}
