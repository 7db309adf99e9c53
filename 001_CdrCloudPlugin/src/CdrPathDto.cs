namespace CdrCloudPlugin
{
    /// <summary>
    /// 版本列表中一行的CDR程序路径
    /// </summary>
    public class CdrPathDto
    {
        /// <summary>
        /// 显示名称，如 CorelDRAW 2021（64位）
        /// </summary>
        public string name;

        /// <summary>
        /// CorelDRW.exe 的完整路径
        /// </summary>
        public string exePath;

        /// <summary>
        /// CorelDRW.exe 所在的程序目录
        /// </summary>
        public string programPath;
    }
}
