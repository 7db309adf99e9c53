using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace CdrCloudPlugin
{
    /**
     * 执行cmd助手
     */
    public class WindowsCmdUtil
    {
        /**
         * 执行cmd命令
         */
        public static void RunCmd(string cmd)
        {
            var temp = Path.GetTempFileName();
            // 确保是bat后缀, 否则不能在cmd中运行
            var tempFile = temp;
            // GetTempFileName creates a ".tmp" file. The ".bat" path is a different file, so both
            // are deleted once the batch has finished.
            if (!temp.EndsWith(".bat"))
            {
                tempFile = temp.Substring(0, temp.LastIndexOf("."));
                tempFile += ".bat";
            }
            var cmdBuilder = new StringBuilder();
            // 带上编码声明, 否则可能因为编码问题导致中文文件名的插件无法安装
            if (!cmd.Contains("chcp"))
            {
                // The code page switch is prepended only when the command sets none itself. It
                // must come first so later lines run under UTF-8.
                cmdBuilder.Append("chcp 65001\r\n");
            }
            cmdBuilder.Append(cmd);
            
            // WriteAllText writes UTF-8 without a BOM, which matches code page 65001.
            File.WriteAllText(tempFile, cmdBuilder.ToString());

            var process = new Process();
            var fileInfo = new FileInfo(tempFile);
            process.StartInfo.WorkingDirectory = fileInfo.Directory.FullName;
            process.StartInfo.FileName = tempFile;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            // This blocks the caller until the batch finishes.
            process.WaitForExit();
            process.Dispose();
            File.Delete(tempFile);
            File.Delete(temp);
        }
    }
}
