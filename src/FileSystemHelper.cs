/*
 * Small file-system helpers that swallow exceptions. One creates a directory chain, and two try to
 * delete a directory tree or a file, reporting success as a bool.
 */
using System;
using System.IO;

/// <summary>
/// 更新器文件工具类
/// </summary>
public sealed class FileSystemHelper
{
    /// <summary>
    /// 递归创建目录
    /// </summary>
    /// <param name="sFileName"></param>
    public static void EnsureDirectory(string sFileName)
    {
        try
        {
            sFileName = Path.GetFullPath(sFileName);
            // Paths under four characters, such as a drive root "C:\", are left alone.
            if (string.IsNullOrEmpty(sFileName) || sFileName.Length < 4 || Directory.Exists(sFileName))
                return;
            else if (sFileName.Substring(sFileName.Length - 1).Equals(@"\"))
                sFileName = sFileName.Substring(0, sFileName.Length - 1);

            string DirSelf = Path.GetDirectoryName(sFileName);
            // Recurses up to the first existing ancestor, then creates each level on the way back
            // down.
            if (DirSelf != Path.GetPathRoot(sFileName) && !Directory.Exists(DirSelf))
                EnsureDirectory(DirSelf);
            if (Directory.Exists(DirSelf))
                Directory.CreateDirectory(sFileName);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 删除目录及其全部内容
    /// </summary>
    /// <param name="dirPath"></param>
    /// <returns>是否删除成功</returns>
    public static bool TryDeleteDirectory(string dirPath)
    {
        bool isDeleted = false;
        try
        {
            // A missing or locked directory throws, and the method reports false.
            Directory.Delete(dirPath, true);
            isDeleted = true;
        }
        catch
        {
        }
        return isDeleted;
    }

    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns>是否删除成功</returns>
    public static bool TryDeleteFile(string filePath)
    {
        bool isDeleted = false;
        try
        {
            // Any exception is reported as false.
            File.Delete(filePath);
            isDeleted = true;
        }
        catch
        {
        }
        return isDeleted;
    }
}
