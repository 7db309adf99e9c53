/*
 * Finds CorelDRAW installations by walking standard program folders and every ready fixed-drive
 * root in parallel, and keeps the found executable paths for later lookup. CdrFinder.FindCdr calls
 * CorelDRAWFinder.FindCorelDRAWPathsParallel, which gathers the search roots, scans each one on
 * the thread pool, and collects hits in one concurrent dictionary shared by all recursive
 * ScanDirectory calls. ScanDirectory checks a folder for an install before looking inside it,
 * stops descending at a hit or at depth 5, and at depth 1 only descends into folders whose names
 * contain a keyword. ConcurrentCounter tallies directories and files across threads.
 */
using CdrCloudPlugin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using static System.Environment;

namespace CdrCloudPlugin
{
        /// <summary>
        /// CDR应用程序查找相关。
        /// </summary>
        class CdrFinder
        {
            /// <summary>
            /// 通过扫描磁盘，查找存在的CDR程序最贴切的应用路径。
            /// </summary>
            private HashSet<string> cdrPathListByScan = new HashSet<string>();

            /// <summary>
            /// 通过【扫描磁盘、遍历文件夹】来查找CDR应用程序。
            /// </summary>
            public void FindCdr()
            {
                // 并行扫描
                try
                {
                    // Parallel.ForEach inside blocks until every root is done, so this call holds
                    // the calling thread for the whole disk scan.
                    var result = CorelDRAWFinder.FindCorelDRAWPathsParallel();
                    // Replaces the set instead of merging, so paths from an earlier scan are
                    // dropped; the sorted order of FoundPaths is not kept by the HashSet.
                    cdrPathListByScan = new HashSet<string>(result.FoundPaths);
                    LogUtil.LogMessage("查找CDR程序已经完成，得到的路径列表：" + String.Join(",", cdrPathListByScan));
                }
                catch (Exception ex)
                {
                    // Any exception, including an AggregateException from the parallel loops,
                    // lands here and leaves the previous set unchanged; before any successful scan
                    // it stays empty.
                    LogUtil.LogMessage("扫描CDR程序路径发生异常：" + ex.Message);
                }
            }

            /// <summary>
            /// 获取字符的路径列表
            /// </summary>
            /// <returns></returns>
            public HashSet<string> GetCdrPathList()
            {
                // Returns the field itself, not a copy, so a caller's changes stay until the next
                // successful FindCdr replaces it.
                return this.cdrPathListByScan;
            }
        }

        /// <summary>
        /// 查询结果统计类
        /// </summary>
        public class CorelDRAWFinderResult
        {
            /// <summary>
            /// 找到的CorelDRAW程序路径
            /// </summary>
            public List<string> FoundPaths { get; set; } = new List<string>();

            /// <summary>
            /// 扫描的目录数
            /// </summary>
            public int ScannedDirectories { get; set; }

            /// <summary>
            /// 扫描的文件数
            /// </summary>
            public int ScannedFiles { get; set; }

            /// <summary>
            /// 扫描时间
            /// </summary>
            public TimeSpan ElapsedTime { get; set; }
        }

        /// <summary>
        /// CorelDRAW安装扫描工具（并行优化版）
        /// 通过并行扫描盘符和目录来查找CorelDRAW安装
        /// </summary>
        public class CorelDRAWFinder
        {
            // 可配置参数
            private const int MAX_DEPTH = 5;
            /// <summary>
            /// Folders at depths 0 and 1 recurse into their children one after another; from depth
            /// 2 through 4 each folder's children are scanned with Parallel.ForEach.
            /// </summary>
            private const int PARALLEL_DEPTH_THRESHOLD = 2;

            /// <summary>
            /// 快速查找所有CorelDRAW安装路径并统计扫描信息
            /// </summary>
            public static CorelDRAWFinderResult FindCorelDRAWPathsParallel()
            {
                var result = new CorelDRAWFinderResult();
                // Started before the roots are gathered, so ElapsedTime also covers drive
                // enumeration.
                var stopwatch = Stopwatch.StartNew();

                // Used as a concurrent set keyed by executable path; the bool value is unused, and
                // TryAdd from any thread drops a path that is already present.
                var uniqueFoundPaths = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
                var dirCounter = new ConcurrentCounter();
                var fileCounter = new ConcurrentCounter();

                // 并行扫描所有搜索根目录
                var searchRoots = GetSearchRoots()
                    .Where(Directory.Exists)
                    .ToList();

                // Roots overlap (Program Files lies under C:\), so the same folder can be visited
                // from two roots; the dictionary keeps one entry per identical path string.
                Parallel.ForEach(searchRoots, rootDir =>
                {
                    ScanDirectory(rootDir, 0, uniqueFoundPaths, dirCounter, fileCounter);
                });

                stopwatch.Stop();

                // 整理结果
                result.FoundPaths = uniqueFoundPaths.Keys.OrderBy(p => p).ToList();
                // Read after all workers have finished; overlapping roots make folders count once
                // per visit.
                result.ScannedDirectories = dirCounter.Value;
                result.ScannedFiles = fileCounter.Value;
                result.ElapsedTime = stopwatch.Elapsed;

                return result;
            }

            /// <summary>
            /// 扫描目录的核心方法（优先检查当前目录是否为CorelDRAW安装目录）
            /// </summary>
            private static void ScanDirectory(string currentDir, int depth,
                System.Collections.Concurrent.ConcurrentDictionary<string, bool> uniqueFoundPaths,
                ConcurrentCounter dirCounter, ConcurrentCounter fileCounter)
            {
                // 增加目录计数
                dirCounter.Increment();

                // 【第一步】优先检查：当前目录下是否有CorelDRW的痕迹？
                if (CheckCorelDRAWInstallation(currentDir, out string exePath))
                {
                    // A false return for an already present path is ignored.
                    uniqueFoundPaths.TryAdd(exePath, true);
                    // Returning here means nothing inside an install folder is searched, so an
                    // install nested within another is not reported.
                    return; // 找到CDR安装后不再深入
                }

                // 深度限制检查
                if (depth >= MAX_DEPTH)
                {
                    // Each root is depth 0, so a folder at depth 5 is still checked for an install
                    // but not listed; from root C:\, C:\a\b\c\d\e is checked and its contents are
                    // skipped.
                    return;
                }

                // Only enumeration is inside the try; a folder that fails is skipped silently and
                // counts added before the failure stay.
                try
                {
                    // 枚举文件
                    var files = Directory.EnumerateFiles(currentDir);
                    // Count() walks the file list once just to tally it; the files are not
                    // otherwise examined.
                    fileCounter.Add(files.Count());

                    // 枚举子目录并按层级过滤
                    List<string> allSubDirs = Directory.EnumerateDirectories(currentDir)
                        .Where(subDir => ShouldProcessDirectory(depth, Path.GetFileName(subDir)))
                        .ToList();

                    // 优化策略：根据层级智能并行化
                    if (depth >= PARALLEL_DEPTH_THRESHOLD)
                    {
                        // Blocks until all children of this folder finish, so the caller's loop
                        // never runs ahead of nested work.
                        Parallel.ForEach(allSubDirs, subDir =>
                        {
                            ScanDirectory(subDir, depth + 1, uniqueFoundPaths, dirCounter, fileCounter);
                        });
                    }
                    else
                    {
                        foreach (var subDir in allSubDirs)
                        {
                            ScanDirectory(subDir, depth + 1, uniqueFoundPaths, dirCounter, fileCounter);
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // 跳过无权限访问的目录
                }
                catch (PathTooLongException)
                {
                    // 跳过路径过长的目录
                }
                catch (DirectoryNotFoundException)
                {
                    // 目录可能在枚举过程中被删除
                }
                catch (IOException)
                {
                    // 其他IO错误，如磁盘错误
                }
            }

            // 搜索关键词列表
            private static readonly string[] CDR_KEYWORDS =
            {
        // 英文关键词
        "Corel", "CDR", "CD", "DRAW", "Programs", "Graphics", "Design",
        
        // 中文关键词
        "办公", "平面", "设计", "工作", "常用",
        
        // 通用关键词
        "应用", "程序", "软件", "安装",

        // 版本号
        "X7", "X8",
        "2017", "2018", "2019", "2020", "2021", "2022", "2023", "2024", "2025", "2026", "2027", "2028", "2029", "2030"
    };

            /// <summary>
            /// 判断目录是否需要处理（基于层级的智能过滤）
            /// </summary>
            private static bool ShouldProcessDirectory(int currentDepth, string dirName)
            {
                // 第0层（盘符根目录）：处理所有目录，确保全盘扫描
                if (currentDepth == 0)
                {
                    return true;
                }

                // 第1层（如"Program Files"）：使用精简的关键词集进行初步筛选
                if (currentDepth == 1)
                {
                    // 简单规则：包含任一关键词即处理
                    return CDR_KEYWORDS.Any(keyword =>
                        dirName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
                }

                // 第2层及以下：已经进入特定目录，处理所有子目录
                return true;
            }

            /// <summary>
            /// 检查目录内是否存在CorelDRAW的典型文件
            /// </summary>
            /// <param name="dir">待检查的目录路径</param>
            /// <param name="exePath">输出参数，如果找到则返回可执行文件路径</param>
            /// <returns>如果是CorelDRAW安装目录则返回true</returns>
            private static bool CheckCorelDRAWInstallation(string dir, out string exePath)
            {
                // Assigned first so every false return leaves exePath null.
                exePath = null;

                // A Draw subfolder is the required marker; without it the executables are not
                // looked for. Example: C:\Program Files\Corel\CorelDRAW Graphics Suite 2020,
                // reached at depth 3 from root C:\ because "Corel" passes the depth-1 keyword
                // filter, is a hit if it holds Draw and Programs64\CorelDRW.exe.
                if (!Directory.Exists(Path.Combine(dir, "Draw")))
                {
                    return false;
                }

                // 检查特定子目录下的主程序文件
                string exePath64 = Path.Combine(dir, "Programs64", "CorelDRW.exe");
                // The 64-bit location is checked first, so when both exist only the Programs64
                // path is reported.
                if (File.Exists(exePath64))
                {
                    exePath = exePath64;
                    return true;
                }

                string exePath32 = Path.Combine(dir, "Programs", "CorelDRW.exe");
                if (File.Exists(exePath32))
                {
                    exePath = exePath32;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 获取所有可用的搜索起始点
            /// </summary>
            private static List<string> GetSearchRoots()
            {
                // Distinct below compares strings ignoring case, so it removes only identical
                // spellings; roots nested under a drive root remain and are scanned again through
                // that drive.
                var paths = new List<string>
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs"),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "..", "Local", "Programs")
                };

                // 添加所有可用盘符
                paths.AddRange(DriveInfo.GetDrives()
                    .Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                    .Select(d => d.RootDirectory.FullName));

                // 去重并过滤不存在的目录
                return paths.Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(Directory.Exists)
                    .ToList();
            }
        }

        /// <summary>
        /// 线程安全的计数器类
        /// </summary>
        public class ConcurrentCounter
        {
            /// <summary>
            /// Changed only through Interlocked and read through Volatile.Read, so reads on other
            /// threads see the latest written count.
            /// </summary>
            private int _count;

            public int Value => Volatile.Read(ref _count);

            public void Increment()
            {
                Interlocked.Increment(ref _count);
            }

            public void Add(int value)
            {
                // Interlocked.Add does not check for overflow; a total past int.MaxValue wraps to
                // a negative number.
                Interlocked.Add(ref _count, value);
            }
        }
    }
