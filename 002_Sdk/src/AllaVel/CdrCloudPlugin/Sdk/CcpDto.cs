/*
 * Describes one plugin as exchanged as JSON through Newtonsoft, with identity, pricing, trial
 * limits, member configs and command location.
 */
using System.Collections.Generic;
using AllaVel.CdrCloudPlugin.Sdk;
using Newtonsoft.Json;


namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件Dto
    /// </summary>
    public class CcpDto
    {
        public string Id;
        public string Name;
        public string Number;
        public string Version;
        public string SellerName;
        public string Icon;
        public string AccessKey;
        public string Description;
        public string Functionality;
        public string SalePrice;
        public string OldSalePrice;
        public double Discount;
        public string BusinessAttention;
        public string FreeUseDay;
        public string FreeUseTimes;
        public string Language;
        public List<MemberCcpConfigDto> MemberCcpConfigList;
        public string ClientPrivateKey;
        public string CommandPath;

        /// <summary>
        /// JsonIgnore keeps this field and the next out of serialization and deserialization, so
        /// after a JSON round trip they read null and false until runtime code sets them.
        /// </summary>
        [JsonIgnore] public string CommandFilePath;

        [JsonIgnore] public bool NeedUpdateLib;
    }
}
