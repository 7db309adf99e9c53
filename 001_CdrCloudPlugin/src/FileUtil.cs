/*
 * File helpers: best-effort deletion that funnels every overload into the List<string> version, an
 * ACL change that grants full control to the Everyone and Users groups, and an inclusive file-size
 * range check. Deletion ignores all errors, while the ACL change lets exceptions reach the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace CdrCloudPlugin
{
    public class FileUtil
    {
        /// <summary>
        /// 尝试删除文件
        /// </summary>
        public static void TryDeleteFile(string filePath)
        {
            // Wraps the single path in a list so that one loop holds all the delete logic.
            TryBatchDeleteFile(new List<string> { filePath });
        }

        /// <summary>
        /// 尝试删除文件
        /// </summary>
        public static void TryBatchDeleteFile(List<string> filePathList)
        {
            // A null or empty list does nothing.
            if (filePathList != null && filePathList.Count > 0)
            {
                foreach (var path in filePathList)
                {
                    try
                    {
                        // Each path is tried on its own; a failure such as a locked file, missing
                        // rights or a bad path is swallowed and the loop moves on.
                        File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 尝试批量删除文件
        /// </summary>
        public static void TryBatchDeleteFile(List<FileInfo> fileList)
        {
            // Converts the FileInfo entries to full paths and reuses the string overload; the
            // array overload below does the same.
            if (fileList != null && fileList.Count > 0)
            {
                List<string> filePathList = new List<string>();
                foreach (FileInfo file in fileList)
                {
                    filePathList.Add(file.FullName);
                }
                TryBatchDeleteFile(filePathList);
            }
        }

        /// <summary>
        /// 尝试批量删除文件
        /// </summary>
        public static void TryBatchDeleteFile(FileInfo[] fileList)
        {
            if (fileList != null && fileList.Length > 0)
            {
                List<string> filePathList = new List<string>();
                foreach (FileInfo file in fileList)
                {
                    filePathList.Add(file.FullName);
                }
                TryBatchDeleteFile(filePathList);
            }
        }

        /// <summary>
        /// 设置所有用户都拥有某个文件的所有权限
        /// </summary>
        public static void EnableFileAccess(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            // GetAccessControl reads the current ACL, and the rules added below change only this
            // in-memory copy until SetAccessControl writes it back.
            System.Security.AccessControl.FileSecurity fileAcl = file.GetAccessControl();

            // 添加 Everyone 组的完全控制权限
            fileAcl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                "Everyone",
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));

            // 添加 Users
            fileAcl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                "Users",
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));

            file.SetAccessControl(fileAcl);
        }

        /// <summary>
        /// 文件范围大小
        /// </summary>
        public static bool IsFileLengthInRange(string filePath, long minLength, long maxLength)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                long fileLength = fileInfo.Length;
                // Bounds are inclusive: with min 0 and max 1024, a 1024-byte file gives true and a
                // 1025-byte file gives false; a missing file gives false.
                return fileLength >= minLength && fileLength <= maxLength;
            }
            return false;
        }
    }
}
