/*
 * xUnit tests for the SDK. They cover the JSON round trip of CcpParamDto and the layout of the
 * plug-in's folders. They also test three non-public nested types of BoxedValues, which are
 * reached by name through reflection using the helpers at the end.
 */
using System;
using System.Reflection;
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
            // CommandFilePath and NeedUpdateLib are filled in so the test can show the JSON leaves
            // them out; after the round trip they are back at null and false.
            var param = new CcpParamDto
            {
                CommandName = "AddingBTextChar",
                Ccp = new CcpDto { Name = "文字", Discount = 0.8, CommandFilePath = @"C:\cmd.dll", NeedUpdateLib = true }
            };

            string json = JsonConvert.SerializeObject(param);
            CcpParamDto back = JsonConvert.DeserializeObject<CcpParamDto>(json);

            // Checks the raw JSON rather than the parsed object, because a default value after
            // parsing would not prove the property was absent.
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

            // The root ends with a separator, so each folder constant is the root plus a name,
            // with nothing added in between.
            Assert.EndsWith(@"\AllaVel\CdrCloudPlugin\", root);
            Assert.Equal(root + "System", CcpPathConstant.CCP_SYSTEM_PATH);
            Assert.Equal(root + "User", CcpPathConstant.CCP_USER_PATH);
        }

        [Fact]
        public void BoxedPointerValues_AddAndNegateAsWords()
        {
            object five = NewBoxed("PointerValue", (IntPtr)5), three = NewBoxed("PointerValue", (IntPtr)3);

            // Add of 5 and 3 gives 8 and Negate of 5 gives -5, both read back through ToInt64.
            Assert.Equal(8L, Call(CallStatic("PointerValue", "Add", five, three), "ToInt64"));
            Assert.Equal(-5L, Call(CallStatic("PointerValue", "Negate", five), "ToInt64"));
        }

        [Fact]
        public void BoxedDoubleTruncate_KeepsUnsignedValuesAbove2Pow63()
        {
            object big = NewBoxed("DoubleValue", 1.5e19);
            Call(big, "SetRawInteger", 4);

            // 1.5e19 is above 2^63 (about 9.22e18), beyond any signed 64-bit value, yet the full
            // unsigned value 15000000000000000000 is expected.
            Assert.Equal(15000000000000000000UL, Call(CallStatic("DoubleValue", "Truncate", big), "ToUInt64"));
        }

        [Fact]
        public void BoxedValueStack_SetIndexThenTruncateKeepsTheBottomEntries()
        {
            object stack = NewBoxed("ValueStack"), first = NewBoxed("PointerValue", (IntPtr)1);
            Call(stack, "Push", first);
            Call(stack, "Push", NewBoxed("PointerValue", (IntPtr)2));

            // After two pushes, setting the index to 1 and truncating leaves one entry: the very
            // object pushed first.
            Call(stack, "SetIndex", 1);
            Call(stack, "TruncateToCount");

            Assert.Equal(1, Call(stack, "GetIndex"));
            Assert.Same(first, Call(stack, "GetAt", 0));
        }

        /// <summary>
        /// The nested types are non-public, hence BindingFlags.NonPublic. Activator picks the
        /// constructor that matches the arguments, and GetMethod finds only public methods of those
        /// types.
        /// </summary>
        private static object NewBoxed(string type, params object[] args) =>
            Activator.CreateInstance(typeof(BoxedValues).GetNestedType(type, BindingFlags.NonPublic), args);

        private static object CallStatic(string type, string method, params object[] args) =>
            typeof(BoxedValues).GetNestedType(type, BindingFlags.NonPublic).GetMethod(method).Invoke(null, args);

        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method).Invoke(target, args);
    }
}
