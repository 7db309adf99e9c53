/*
 * Carries the arguments of one plugin API call: the command and its file, the plugin type, the
 * member and plugin Dtos, a dialog prompt, the mouse buttons and behaviour flags.
 */
using System;
using System.Windows.Forms;
using Corel.Interop.VGCore;
using AllaVel.CdrCloudPlugin.Sdk;
using CorelPlugin.Util;
using Newtonsoft.Json;
using Application = Corel.Interop.VGCore.Application;
using MessageBox = System.Windows.MessageBox;

namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件API调用时携带的参数Dto
    /// </summary>
    public class CcpParamDto
    {
        public string Command;
        public string CcpTypeEnum;
        public string CcpType;
        /// <summary>
        /// Unlike CcpDto.CommandFilePath, this field has no JsonIgnore, so it is serialized with
        /// the call parameters.
        /// </summary>
        public string CommandFilePath;
        public string CommandName;
        public MemberDto Member;
        public CcpDto Ccp;
        public String DialogPrompt;
        /// <summary>
        /// A Windows Forms flags enum whose default, MouseButtons.None (0), applies when no value
        /// is set.
        /// </summary>
        public MouseButtons MouseButtons;

        /// <summary>
        /// 是否需要处理背景
        /// </summary>
        public bool NeedHandleBackground;

        /// <summary>
        /// 标记为仅在背景
        /// </summary>
        public bool BackgroundOnly;

        /// <summary>
        /// 标记为仅在前景
        /// </summary>
        public bool IsForegroundOnly;

        /// <summary>
        /// 标记为账户验证不完成
        /// </summary>
        public bool StatusNotAuthentication;

        /// <summary>
        /// 标记不再显示剩余时间
        /// </summary>
        public bool IsDoNotDisplayRemainingTime;
    }
}
