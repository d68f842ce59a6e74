using System.Collections.Generic;

/// <summary>
/// 更新器程序数据类
/// </summary>
public sealed class UpdateManifest
{
    /// <summary>
    /// The public parameterless constructor lets JsonConvert create the manifest when
    /// deserializing.
    /// </summary>
    public UpdateManifest()
    {
    }

    /// <summary>
    /// 程序的唯一ID
    /// </summary>
    public string AppGUID { get; set; }
    /// <summary>
    /// 程序目标版本
    /// </summary>
    public string Version { get; set; }
    /// <summary>
    /// 更新器MD5
    /// </summary>
    public string UpdaterMD5 { get; set; }
    /// <summary>
    /// 目标更新文件
    /// </summary>
    public List<FileEntry> FileList { get; set; }
}
