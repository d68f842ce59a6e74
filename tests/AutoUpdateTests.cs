using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class AutoUpdateTests
{
	// The auto-update flag and the log's name are hidden strings, which read as their ids.
	const string Flag = "1986875368";
	const string Log = "1986875330";

	/// <summary>
	/// Two old files under the root folder, their new versions in the download folder, and the version file
	/// that points there; the manifest lists entries.
	/// </summary>
	static ProgramFolder LayOut(params FileEntry[] entries)
	{
		ProgramFolder folder = new ProgramFolder();
		foreach (string name in new[] { "a", "b" })
		{
			folder.Write(@"AppBackUpFile\lib\" + name + ".txt", "old " + name);
			folder.Write(@"download\lib\" + name + ".txt", "new " + name);
		}
		IniFile version = VersionFile(folder);
		Directory.CreateDirectory(folder.PathOf(@"AppData\Json"));
		version.WriteValue("AppUpdate", "DownloadTempDir", folder.PathOf("download"));
		version.WriteValue("AppUpdate", "CurVserion", "1.0.0.1");
		version.WriteValue("AppUpdate", "AppStartFile", "start.sh");
		ProgramFolder.Run("chmod", "+x " + folder.Write("start.sh", "#!/bin/sh\ntouch \"$(dirname \"$0\")/started\"\n"));
		foreach (FileEntry entry in entries)
			entry.MD5 = entry.MD5 ?? AutoUpdater.getMD5(folder.PathOf(@"download\" + entry.SourcePath));
		UpdateManifest manifest = new UpdateManifest { Version = "1.0.0.2", FileList = entries.ToList() };
		folder.Write(@"download\AppData\Json\AppUpdate.Json", manifest.SerializeToJson(false, null, true));
		return folder;
	}

	static IniFile VersionFile(ProgramFolder folder)
	{
		return new IniFile(folder.PathOf(@"AppData\Json\AppVersion.json"));
	}

	static string SavedVersion(ProgramFolder folder)
	{
		return VersionFile(folder).ReadValue("AppUpdate", "CurVserion", "");
	}

	/// <summary>
	/// Waits for the error log's first three records, which read as the id of their format, then checks that
	/// the window stays up for the user to read them.
	/// </summary>
	static void StaysUpAfterThreeRecords(ProgramFolder folder)
	{
		Assert.NotNull(folder.WaitFor(() => File.Exists(folder.PathOf(Log)) && Regex.Matches(File.ReadAllText(folder.PathOf(Log)), "1986874848").Count >= 3 ? "logged" : null));
		Assert.False(folder.Program.WaitForExit(3000));
	}

	static FileEntry Entry(string target, string md5 = null)
	{
		return new FileEntry { SourcePath = @"lib\" + target, TargetPath = @"lib\" + target, MD5 = md5 };
	}

	[Fact]
	public void GoodUpdateReplacesBacksUpSavesTheVersionAndStartsTheApp()
	{
		using (ProgramFolder folder = LayOut(Entry("a.txt"), Entry("b.txt")))
		{
			folder.Start(Flag);
			Assert.True(folder.Program.WaitForExit(60000));
			Assert.Equal("new a", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\a.txt")));
			Assert.Equal("new b", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\b.txt")));
			// Today's backup is one folder, with a name that Windows takes too.
			string backup = Directory.GetDirectories(folder.PathOf("AppRunTempFile")).Single();
			Assert.DoesNotContain(":", Path.GetFileName(backup));
			Assert.Equal("old a", File.ReadAllText(Path.Combine(backup, "lib", "a.txt")));
			Assert.Equal("old b", File.ReadAllText(Path.Combine(backup, "lib", "b.txt")));
			Assert.Equal("1.0.0.2", SavedVersion(folder));
			Assert.NotNull(folder.WaitFor(() => File.Exists(folder.PathOf("started")) ? "started" : null));
			string log = File.ReadAllText(folder.PathOf(Log));
			Assert.Contains("File.Copy:a.txt", log);
			Assert.Contains("程序更新完毕", log);
		}
	}

	[Fact]
	public void FileWithAWrongHashChangesNothing()
	{
		using (ProgramFolder folder = LayOut(Entry("a.txt"), Entry("b.txt", "0")))
		{
			folder.Start(Flag);
			Assert.True(folder.Program.WaitForExit(60000));
			Assert.Equal("old a", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\a.txt")));
			Assert.Equal("old b", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\b.txt")));
			Assert.Contains("md5校验失败", File.ReadAllText(folder.PathOf(Log)));
			Assert.Equal("1.0.0.1", SavedVersion(folder));
		}
	}

	[Fact]
	public void OlderManifestIsNotApplied()
	{
		using (ProgramFolder folder = LayOut(Entry("a.txt"), Entry("b.txt")))
		{
			// 1.0.0.2 is newer in its last part but older in its second.
			VersionFile(folder).WriteValue("AppUpdate", "CurVserion", "1.1.0.0");
			folder.Start(Flag);
			// Records for the start, the dropped entries and the failed check.
			StaysUpAfterThreeRecords(folder);
			Assert.Equal("old a", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\a.txt")));
			Assert.Equal("1.1.0.0", SavedVersion(folder));
		}
	}

	[Fact]
	public void EntryOutsideTheFolderIsRefusedWithoutACrash()
	{
		FileEntry outside = new FileEntry { SourcePath = @"lib\b.txt", TargetPath = @"..\outside.txt", MD5 = "0" };
		using (ProgramFolder folder = LayOut(Entry("a.txt"), outside))
		{
			folder.Start(Flag);
			// Records for the start, the refused entry and the failed check.
			StaysUpAfterThreeRecords(folder);
			Assert.Equal("old a", File.ReadAllText(folder.PathOf(@"AppBackUpFile\lib\a.txt")));
			Assert.False(File.Exists(folder.PathOf("outside.txt")));
		}
	}
}
