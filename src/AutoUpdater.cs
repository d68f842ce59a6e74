/*
 * Applies a downloaded update in four ordered steps. It reads the manifest from the download
 * folder, compares its version with the one stored in the version file, and drops entries that
 * already match installed files. It copies the remaining files into a staging location with MD5
 * checks, backs up the current files into a per-day folder, and then copies the staged files over
 * the install folder, restoring from backup if a copy is cancelled. Every step reads the shared
 * UpdateJsonData, whose FileList is first filtered and then emptied as files are replaced. On
 * success the new version is written back, and at the end, success or failure, the configured
 * launch program is started if it exists and the process exits.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// 更新器核心类
/// </summary>
public sealed class AutoUpdater
{

    #region "私有字段"

    /// <summary>
    /// 下载缓存目录
    /// </summary>
    private readonly string DownloadTempDir;

    /// <summary>
    /// 程序运行目录
    /// </summary>
    private readonly string AppRunDir;

    /// <summary>
    /// 程序本次更新备份目录
    /// </summary>
    private readonly string AppBackUpDir;

    /// <summary>
    /// 更新文件临时目录
    /// </summary>
    private readonly string AppRunTempDir;

    /// <summary>
    /// 程序当前版本
    /// </summary>
    private readonly string AppCurVserion;

    /// <summary>
    /// 程序安装目录 被更新文件所在目录
    /// </summary>
    private readonly string AppRootDir;

    /// <summary>
    /// 启动程序路径 如存在则退出时启动
    /// </summary>
    private readonly string StartAppPath;

    /// <summary>
    /// 更新文件数据
    /// </summary>
    private UpdateManifest UpdateJsonData;

    /// <summary>
    /// 版本数据记录核心类
    /// </summary>
    private readonly IniFile VersionCore;

    /// <summary>
    /// 记录运行日志
    /// </summary>
    private Action<string> runlog;

    #endregion

    /// <summary>
    /// 构造器
    /// </summary>
    public AutoUpdater()
    {
        // All paths derive from the executable's folder. AppRootDir, where files get replaced, is
        // its AppBackUpFile subfolder.
        try
        {
            AppRunDir = Path.GetDirectoryName(Application.ExecutablePath);
            AppRootDir = Path.GetFullPath(AppRunDir + @"\AppBackUpFile");
            // One backup folder per day, named from today's date in yyyyMMdd form, so a second run
            // on the same day finds it existing and skips the backup step.
            AppBackUpDir = Path.GetFullPath(string.Format(@"{0}\AppRunTempFile\{1:yyyyMMdd}", AppRunDir, DateTime.Today));

            // Staged files are combined beneath this full path, which ends in AppUpdate.Json.
            AppRunTempDir = Path.GetFullPath(AppRunDir + @"\AppData\Json\AppUpdate.Json");
            VersionCore = new IniFile(Path.GetFullPath(AppRunDir + @"\AppData\Json\AppVersion.json"), null, 1024 * 10);
            // Path.GetFullPath throws on an empty string, so a missing DownloadTempDir key jumps
            // to the catch and leaves this and every field assigned after it null. AppUpdateVerify
            // then stops on the null download folder.
            DownloadTempDir = Path.GetFullPath(VersionCore.ReadValue("AppUpdate", "DownloadTempDir", string.Empty));
            AppCurVserion = VersionCore.ReadValue("AppUpdate", "CurVserion", string.Empty);
            string AppStartFile = VersionCore.ReadValue("AppUpdate", "AppStartFile", string.Empty);
            // With an empty AppStartFile this resolves to the run folder itself, which File.Exists
            // rejects, so nothing is launched.
            StartAppPath = Path.GetFullPath(AppRunDir + @"\" + AppStartFile);
        }
        catch (Exception ex)
        {
            ErrorReporter.WriteLog(ex.Message);
        }
    }

    #region "对外接口"

    /// <summary>
    /// 记录日志
    /// </summary>
    /// <param name="log"></param>
    public void AddStatusHandler(Action<string> log)
    {
        // Lock-free add: the combined delegate is stored only if runlog still holds the value it
        // was built from; otherwise the loop rebuilds from the newer value, so concurrent
        // registrations are not lost.
        var preLog = runlog;
        Action<string> comLog;
        do
        {
            comLog = preLog;
            var newLog = (Action<string>)Delegate.Combine(comLog, log);
            preLog = System.Threading.Interlocked.CompareExchange(ref runlog, newLog, comLog);
        } while (preLog != comLog);
    }

    /// <summary>
    /// 注销日志
    /// </summary>
    /// <param name="log"></param>
    public void RemoveStatusHandler(Action<string> log)
    {
        // Same compare-and-swap retry as AddStatusHandler, but removing the handler.
        var preLog = runlog;
        Action<string> comLog;
        do
        {
            comLog = preLog;
            var newLog = (Action<string>)Delegate.Remove(comLog, log);
            preLog = System.Threading.Interlocked.CompareExchange(ref runlog, newLog, comLog);
        } while (preLog != comLog);
    }

    /// <summary>
    /// 执行更新操作
    /// </summary>
    public async void RunUpdateAsync()
    {
        // Nothing here is awaited, so the steps run synchronously in order. Staging must succeed
        // before backup, and backup before files are overwritten.
        try
        {
            runlog?.Invoke(DateTime.Now.ToString());
            if (!AppUpdateVerify())
            {
                runlog?.Invoke("配置文件校验失败");
                return;
            }

            if (!AppReplacingVers())
            {
                runlog?.Invoke("临时文件准备失败");
                UpdateResumeAppStar(5000);
                // Only a staging failure clears the staging location here; the later failure paths
                // leave it in place.
                FileSystemHelper.TryDeleteDirectory(AppRunTempDir);
                return;
            }

            if (!AppBackUpFileCore())
            {
                runlog?.Invoke("备份文件失败");
                UpdateResumeAppStar(5000);
                return;
            }

            if (!AppReplaceFileCore())
            {
                runlog?.Invoke("更新文件失败");
                UpdateResumeAppStar(5000);
                return;
            }

            runlog?.Invoke("程序更新完毕");
            FileSystemHelper.TryDeleteDirectory(AppRunTempDir);
            // The version is written only after every step has succeeded, so a failed run compares
            // against the old version again next time.
            VersionCore.WriteValue("AppUpdate", "CurVserion", UpdateJsonData.Version);
            // UpdateResumeAppStar returns at its first await, so the Exit on the next line runs
            // without waiting the 1000 ms.
            UpdateResumeAppStar(1000);
            Application.Exit();
        }
        catch (Exception ex)
        {
            runlog?.Invoke("更新出错:" + ex.Message);
            UpdateResumeAppStar(5000);
        }
    }
    #endregion

    #region "私有方法"

    /// <summary>
    /// 校验AppUpdate.json文件,获取信息
    /// </summary>
    /// <returns></returns>
    private bool AppUpdateVerify()
    {
        if (string.IsNullOrWhiteSpace(DownloadTempDir))
        {
            runlog?.Invoke("临时下载路径为空");
            return false;
        }

        bool NeedUpdate = false;
        // The manifest is expected at the same relative path inside the downloaded tree.
        string AppUpdateJsonFile = Path.GetFullPath(DownloadTempDir + @"\AppData\Json\AppUpdate.Json");
        if (!File.Exists(AppUpdateJsonFile))
        {
            runlog?.Invoke("下载更新后文件目录错误");
            return false;//检证文件不存在 报错退出
        }

        try
        {
            string jsonText = File.ReadAllText(AppUpdateJsonFile);
            UpdateJsonData = JsonConvert.DeserializeObject<UpdateManifest>(jsonText);

            //检测是否需要更新
            if (UpdateJsonData != null && EvaluateVersion(UpdateJsonData.Version, AppCurVserion))
                NeedUpdate = true;

            // A null manifest makes this line throw, which the catch turns into false. Each
            // entry's installed file under AppRootDir is hashed in getMD5's form; a missing file
            // gives an empty string.
            List<string> verify = UpdateJsonData.FileList.Select(f => getMD5(f)).ToList();
            // An entry is dropped when its manifest MD5 equals the hash of any listed installed
            // file, not only its own.
            int rc = UpdateJsonData.FileList.RemoveAll(p => verify.IndexOf(p.MD5) >= 0);
            runlog?.Invoke($"移除{rc}个已更新文件");
        }
        catch (Exception ex)
        {
            runlog?.Invoke("反序列化出错" + ex.Message);
            UpdateJsonData = null;
            return false;
        }

        // The list is still filtered when the version is not newer, but false then stops the run.
        return NeedUpdate;
    }

    /// <summary>
    /// 临时文件复制
    /// </summary>
    /// <returns></returns>
    private bool AppReplacingVers()
    {
        List<FileEntry> copyFileList = UpdateJsonData.FileList;
        if (copyFileList == null)
            return false;

        bool isSuccess = false;
        try
        {
            // Clearing first keeps files staged by an earlier run from mixing in.
            FileSystemHelper.TryDeleteDirectory(AppRunTempDir);//清空临时目录
            // CombineWithinDir throws for paths that leave their folder; the catch turns that into
            // false.
            copyFileList = copyFileList.Select(f => SourceReplacingVers(f)).ToList();
            foreach (var item in copyFileList)
            {
                FileSystemHelper.EnsureDirectory(Path.GetDirectoryName(item.TargetPath));
                File.Copy(item.SourcePath, item.TargetPath, true);
                runlog?.Invoke($"File.Copy:{Path.GetFileName(item.SourcePath)}");
                // Manifest MD5 values must use getMD5's double-hashed form, not a plain file MD5.
                // Returning here leaves partly staged files, which the caller deletes.
                if (getMD5(item.TargetPath) != item.MD5)
                {
                    runlog?.Invoke("md5校验失败");
                    return false;
                }
            }
            isSuccess = true;
        }
        catch (Exception ex)
        {
            runlog?.Invoke("更新Verison失败:" + ex.Message);
        }

        return isSuccess;
    }

    /// <summary>
    /// 备份当前运行文件
    /// </summary>
    /// <returns></returns>
    private bool AppBackUpFileCore()
    {
        bool isSuccess = false;
        List<FileEntry> copyFileList = UpdateJsonData.FileList;
        if (copyFileList != null)
        {
            // An existing folder for today means a backup was already taken, so it is kept and not
            // overwritten by current files.
            if (Directory.Exists(AppBackUpDir))
                return true;
            List<FileEntry> vs = copyFileList.Select(f => OfficialReplacingVers(f)).ToList();
            // Items are taken from the head and removed only after success, so Retry repeats the
            // same file.
            while (vs.Count > 0)
            {
                try
                {
                    var tinfo = vs[0];
                    FileSystemHelper.EnsureDirectory(Path.GetDirectoryName(tinfo.TargetPath));
                    // Files that are new in this update have no installed copy to back up.
                    if (File.Exists(tinfo.SourcePath))
                        File.Copy(tinfo.SourcePath, tinfo.TargetPath, true);
                    vs.RemoveAt(0);
                    runlog?.Invoke($"AppBackUpFileCore-Copy：{Path.GetFileName(tinfo.SourcePath)}");
                }
                catch (Exception ex)
                {
                    DialogResult result = MessageBox.Show(ex.Message, "备份出错", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (result != DialogResult.Retry)
                    {
                        // Cancel discards the partial backup so the same-day check above will not
                        // mistake it for a complete one.
                        FileSystemHelper.TryDeleteDirectory(AppBackUpDir);
                        return false;
                    }
                }
            }
            isSuccess = true;
        }

        return isSuccess;
    }

    /// <summary>
    /// 覆盖
    /// </summary>
    /// <returns></returns>
    private bool AppReplaceFileCore()
    {
        List<FileEntry> copyFileList = UpdateJsonData.FileList;
        if (copyFileList == null)
            return false;

        bool isSuccess = true;
        // The running executable is skipped because the process cannot overwrite its own file.
        string runExePath = Path.GetFullPath(Application.ExecutablePath);
        List<FileEntry> updateCopyFiles = new List<FileEntry>();
        // This consumes UpdateJsonData.FileList itself, leaving it empty after a full run.
        while (copyFileList.Count > 0)
        {
            try
            {
                var tinfo = copyFileList[0];
                string sourceFile = CombineWithinDir(AppRunTempDir, tinfo.TargetPath);
                string targetFile = CombineWithinDir(AppRootDir, tinfo.TargetPath);
                if (!targetFile.Equals(runExePath, StringComparison.OrdinalIgnoreCase))
                {
                    FileSystemHelper.EnsureDirectory(Path.GetDirectoryName(targetFile));
                    File.Copy(sourceFile, targetFile, true);
                    // Rollback record: the backup copy is the source, and the installed file is
                    // the target.
                    FileEntry newInfo = new FileEntry()
                    {
                        SourcePath = CombineWithinDir(AppBackUpDir, tinfo.TargetPath),
                        TargetPath = CombineWithinDir(AppRootDir, tinfo.TargetPath),
                    };
                    updateCopyFiles.Add(newInfo);
                    runlog?.Invoke($"主文件个体-File.Copy：{Path.GetFileName(sourceFile)}");
                }
                else runlog?.Invoke("挂起卸载操作");
                copyFileList.RemoveAt(0);
                // Resets the flag after a successful retry.
                isSuccess = true;
            }
            catch (Exception ex)
            {
                DialogResult result = MessageBox.Show(ex.Message, "备份出错", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                if (result != DialogResult.Retry)
                {
                    runlog?.Invoke($"File.Copy失败->{ex.Message}");
                    // Only files already copied are rolled back; the failing file was not
                    // recorded.
                    AppUnloadReplaceFiles(updateCopyFiles);
                    isSuccess = false;
                    break;
                }
            }
        }
        return isSuccess;
    }

    /// <summary>
    /// 回退已替换的文件
    /// </summary>
    /// <param name="laterRemoveFiles"></param>
    private void AppUnloadReplaceFiles(List<FileEntry> laterRemoveFiles)
    {
        if (laterRemoveFiles == null || laterRemoveFiles.Count < 1)
            return;
        foreach (FileEntry item in laterRemoveFiles)
        {
            try
            {
                // A file that was new in this update has no backup, so its copy fails here, is
                // logged, and the new file stays installed.
                File.Copy(item.SourcePath, item.TargetPath, true);
            }
            catch (Exception ex)
            {
                runlog?.Invoke("已移除" + Path.GetFileName(item.TargetPath) + "->" + ex.Message);
            }

        }
        runlog?.Invoke("已撤销文件操作");
    }

    /// <summary>
    /// 启动程序后退出
    /// </summary>
    /// <param name="waitToApplocation"></param>
    private async void UpdateResumeAppStar(int waitToApplocation)
    {
        if (File.Exists(StartAppPath))
        {
            System.Diagnostics.Process.Start(StartAppPath);
            // The caller resumes at this await, before the delay ends.
            await System.Threading.Tasks.Task.Delay(waitToApplocation);
        }
        Application.Exit();
    }


    /// <summary>
    /// 验证并判断版本号是否需要更新
    /// </summary>
    /// <param name="ver1"></param>
    /// <param name="beVer"></param>
    /// <returns></returns>
    private bool EvaluateVersion(string ver1, string beVer)
    {
        bool isUp = false;
        // An empty target version never updates, while an empty current version always does.
        if (string.IsNullOrWhiteSpace(ver1)) return false;
        if (string.IsNullOrWhiteSpace(beVer)) return true;
        int[] a = SplitVersion(ver1);
        int[] b = SplitVersion(beVer);
        // Only four-part versions are compared; any other shape, including a parse failure, yields
        // false.
        if (a.Length == 4 && b.Length == 4)
        {
            for (int i = 0; i < 4; i++)
                if (a[i] != b[i])
                {
                    isUp = a[i] > b[i];
                    break;
                }
        }

        return isUp;
    }

    /// <summary>
    /// 字符串拆分为一组整数
    /// </summary>
    /// <param name="Ver"></param>
    /// <returns></returns>
    private int[] SplitVersion(string Ver)
    {
        int[] res = new int[0];

        Ver = Ver.Trim();
        try
        {
            // Any non-numeric part makes int.Parse throw, leaving the empty array.
            if (!string.IsNullOrWhiteSpace(Ver)) res = Ver.Split('.').Select(p => int.Parse(p)).ToArray();
        }
        catch
        {
        }
        return res;
    }

    /// <summary>
    /// 获取文件对应MD5信息
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string getMD5(string file)
    {
        string md5 = Md5Helper.ComputeFileMd5(file);
        if (!string.IsNullOrWhiteSpace(md5))
        {
            // The hex of the file hash H is hashed again as the text "H-H" in the default
            // encoding. A missing file stays an empty string.
            md5 = Md5Helper.ComputeTextMd5(md5 + "-" + md5, null);
        }

        return md5;
    }

    /// <summary>
    /// 获取程序目录中对应文件的MD5信息
    /// </summary>
    /// <param name="fileInfo"></param>
    /// <returns></returns>
    private string getMD5(FileEntry fileInfo)
    {
        // Hashes the installed copy under AppRootDir.
        return getMD5(CombineWithinDir(AppRootDir, fileInfo.TargetPath));
    }

    /// <summary>
    /// 将相对路径合并到指定目录下,结果必须位于该目录内
    /// </summary>
    /// <param name="baseDir"></param>
    /// <param name="relativePath"></param>
    /// <returns></returns>
    private static string CombineWithinDir(string baseDir, string relativePath)
    {
        string root = Path.GetFullPath(baseDir);
        // For example, root C:\App with "..\x.dll" resolves to C:\x.dll, which lacks the "C:\App\"
        // prefix and throws. The added separator also rejects siblings such as C:\AppOther.
        string full = Path.GetFullPath(root + @"\" + relativePath);
        string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
        if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            throw new IOException("文件路径超出目录范围:" + relativePath);
        return full;
    }

    /// <summary>
    /// 下载目录文件映射到临时目录
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    private FileEntry SourceReplacingVers(FileEntry f)
    {
        // Maps download-folder sources to staging targets and carries the MD5 over for the staging
        // check.
        var infos = new FileEntry()
        {
            SourcePath = CombineWithinDir(DownloadTempDir, f.SourcePath),
            TargetPath = CombineWithinDir(AppRunTempDir, f.TargetPath),
            MD5 = f.MD5,
        };

        return infos;
    }

    /// <summary>
    /// 程序目录文件映射到备份目录
    /// </summary>
    /// <param name="fileInfo"></param>
    /// <returns></returns>
    private FileEntry OfficialReplacingVers(FileEntry fileInfo)
    {

        // Maps installed files to their backup location; no MD5 is needed.
        var infos = new FileEntry()
        {
            SourcePath = CombineWithinDir(AppRootDir, fileInfo.TargetPath),
            TargetPath = CombineWithinDir(AppBackUpDir, fileInfo.TargetPath),
        };

        return infos;
    }

    #endregion
}
