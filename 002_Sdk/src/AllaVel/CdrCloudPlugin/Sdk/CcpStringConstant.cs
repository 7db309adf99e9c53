/*
 * Shared string constants: a config key-value separator and result codes.
 */
namespace AllaVel.CdrCloudPlugin.Sdk
{
    /// <summary>
    /// 插件字符串常量
    /// </summary>
    public static class CcpStringConstant
    {
        public static readonly string CONFIG_ITEM_VALUE_SEPARATOR = " --> ";
        /// <summary>
        /// This is only the '&gt;' of the arrow, so splitting "a --&gt; b" on it gives "a --" and "
        /// b".
        /// </summary>
        public static readonly char CONFIG_ITEM_VALUE_SEPARATOR_CHAR = '>';
        public static readonly string NO_ACTIVE_DOCUMENT = "NoActiveDocument";
        public static readonly string NO_SELECTED_SHAPE = "NoSelectedShape";
        public static readonly string NO_REMAINING_TIMES = "NoRemainingTimes";
    }
}
