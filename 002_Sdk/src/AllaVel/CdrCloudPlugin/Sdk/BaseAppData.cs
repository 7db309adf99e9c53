/*
 * Holds process-wide static state for the plugin: the CorelDRAW Application object and the
 * parameter Dto of the current call, both public mutable fields that any code can reassign.
 */
using Corel.Interop.VGCore;
using Newtonsoft.Json;
using System.Windows;
using AllaVel.CdrCloudPlugin.Sdk;
using Application = Corel.Interop.VGCore.Application;
using MessageBox = System.Windows.MessageBox;
using Group = Corel.Interop.VGCore.Group;
using Newtonsoft.Json.Serialization;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    public class BaseAppData
    {
        /// <summary>
        /// Corel绘图应用程序间接访问对象
        /// </summary>
        public static Application CorelDrawApplication;

        /// <summary>
        /// 插件API调用时携带的参数Dto
        /// </summary>
        public static CcpParamDto CcpParam;

        public static string FlowChatId;
    }
}
