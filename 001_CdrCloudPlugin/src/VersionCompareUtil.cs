/*
 * Compares two dotted numeric version strings part by part and returns -1, 0 or 1, counting
 * missing trailing parts as 0.
 */
using System;
using System.Linq;

namespace CdrCloudPlugin
{

    // 简易版（需自行控制传入格式）
    class VersionCompareUtil
    {
        public static int CompareVersions(string version1, string version2)
        {
            // int.Parse throws on any non-numeric or empty part, such as "1.2a" or "1..2"; the
            // comparison is numeric, so "1.10" is newer than "1.9" and "1.2" equals "1.2.0".
            var v1 = version1.Split('.').Select(int.Parse).ToArray();
            var v2 = version2.Split('.').Select(int.Parse).ToArray();

            int maxLength = Math.Max(v1.Length, v2.Length);
            for (int i = 0; i < maxLength; i++)
            {
                int part1 = i < v1.Length ? v1[i] : 0; // 不足部分补0
                int part2 = i < v2.Length ? v2[i] : 0;

                if (part1 < part2) return -1;
                if (part1 > part2) return 1;
            }
            return 0; // 完全相等
        }
    }
}
