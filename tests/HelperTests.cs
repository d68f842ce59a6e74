/*
 * Exercises the program's helper classes, each test in a fresh temporary folder that the
 * constructor creates and Dispose deletes recursively. The tests cover text parsing and conversion
 * extensions, file hashing and copying, JSON round trips, file, folder and INI helpers, process
 * killing, form closing, a timed message box and the assembly resolver. The process and form tests
 * drive real processes and windows through ProgramFolder.Run, xdotool and a message pump, so they
 * take seconds rather than milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class HelperTests : IDisposable
{
	/// <summary>
	/// The "N" format gives 32 hex digits with no hyphens, and xUnit builds a new instance for each
	/// test, so no two tests share a folder.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "helpers-" + Guid.NewGuid().ToString("N"));

	public HelperTests()
	{
		Directory.CreateDirectory(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	[Fact]
	public void ConversionsParseCheckAndConvertText()
	{
		Assert.Equal(12, "12".ParseInt());
		// Text that fails to parse gives 0 rather than throwing, and so does null for decimals
		// below.
		Assert.Equal(0, "x".ParseInt());
		Assert.Equal(1.5f, "1.5".ParseFloat());
		Assert.Equal(0f, "x".ParseFloat());
		Assert.Equal(2.5m, "2.5".ParseDecimal());
		Assert.Equal(0m, ((string)null).ParseDecimal());
		Assert.True("True".ParseBool());
		// Only text the parser takes as true counts; "yes" reads as false.
		Assert.False("yes".ParseBool());
		Assert.True("7".IsInt());
		Assert.False("7.5".IsInt());
		Assert.True("7.5".IsDouble());
		Assert.False("x".IsDouble());
		Assert.True("1e3".IsNumeric());
		Assert.False("x".IsNumeric());
		Assert.True("".IsEmptyString());
		// A space is not empty but is blank, so the two checks differ only on whitespace.
		Assert.False(" ".IsEmptyString());
		Assert.True(" ".IsBlankString());
		Assert.True(((object)null).IsNull());
		// From nested brackets only the innermost pair's text comes back: "c", not "b[c" or "c]d".
		Assert.Equal(new[] { "c" }, "a[b[c]d]".SplitBetween('[', ']'));
		// A value Convert refuses falls back to its text.
		Assert.Equal(5, new StringBuilder("5").ToInt());
		Assert.Equal(0, "x".ToInt());
		Assert.Equal(1.5f, new StringBuilder("1.5").ToFloat());
		Assert.Equal(2.5, "2.5".ToDouble());
		// A plain object that neither Convert nor its text can turn into a number gives 0.
		Assert.Equal(0m, new object().ToDecimal());
		Assert.True(new StringBuilder("true").ToBool());
		// Hex is read case-insensitively, so "ab" gives 171; invalid digits give 0.
		Assert.Equal(0xAB, "ab".ParseHexByte());
		Assert.Equal(0, "zz".ParseHexByte());
		// Each two hex digits make one byte, so "0AFF" gives 0x0A then 0xFF; blank text gives an
		// empty array.
		Assert.Equal(new byte[] { 0x0A, 0xFF }, "0AFF".ParseHexBytes());
		Assert.Empty("  ".ParseHexBytes());
	}

	[Fact]
	public void FileUtilFindsFoldersAndCopiesOnAMatchingHash()
	{
		// A new empty folder is blank, while a missing folder or a whitespace path is not.
		Assert.True(FileUtil.IsBlankDirectory(dir));
		Assert.False(FileUtil.IsBlankDirectory(Path.Combine(dir, "none")));
		Assert.False(FileUtil.IsBlankDirectory(" "));
		string source = Path.Combine(dir, "source");
		File.WriteAllText(source, "data");
		string hash = FileUtil.ComputeHash(source);
		Assert.Equal(32, hash.Length);
		// ComputeHash gives 32 characters but not the same text as Md5Helper for the same file, so
		// the two hashes cannot be compared.
		Assert.NotEqual(Md5Helper.ComputeFileMd5(source), hash);
		Assert.Equal("", FileUtil.ComputeHash(Path.Combine(dir, "none")));
		Assert.True(FileUtil.CopyIfHashMatches(source, Path.Combine(dir, "good"), hash));
		// A hash mismatch returns false, yet the destination file still exists afterwards.
		Assert.False(FileUtil.CopyIfHashMatches(source, Path.Combine(dir, "bad"), "0"));
		Assert.True(File.Exists(Path.Combine(dir, "bad")));
	}

	[Fact]
	public void Md5HelperHashesFileBytesTextAndStreamAlike()
	{
		byte[] bytes = Encoding.UTF8.GetBytes("abc");
		string file = Path.Combine(dir, "abc");
		File.WriteAllBytes(file, bytes);
		string hex = Md5Helper.ComputeFileMd5(file);
		// The well-known MD5 of "abc", in uppercase hex; the byte, text and stream forms must give
		// the same string.
		Assert.Equal("900150983CD24FB0D6963F7D28E17F72", hex);
		Assert.Equal(hex, new Md5Helper().ComputeBytesMd5(bytes));
		Assert.Equal(hex, Md5Helper.ComputeTextMd5("abc", Encoding.UTF8));
		Assert.Equal(hex, Md5Helper.ComputeStreamMd5(new MemoryStream(bytes)));
		// The fragment is characters 8 to 23 of the hex, 16 in all; shorter input gives null.
		Assert.Equal("3CD24FB0D6963F7D", Md5Helper.GetMd5Fragment(hex));
		Assert.Null(Md5Helper.GetMd5Fragment("abc"));
		// Null input gives an empty string for the file form and null for the others.
		Assert.Equal("", Md5Helper.ComputeFileMd5(null));
		Assert.Null(Md5Helper.ComputeBytesHash(null));
		Assert.Null(Md5Helper.ComputeTextHash(null, null));
		Assert.Null(Md5Helper.ComputeStreamHash(null));
	}

	[Fact]
	public void JsonExtensionsRoundTripAManifest()
	{
		UpdateManifest manifest = new UpdateManifest { Version = "1.2.3.4", FileList = new List<FileEntry> { new FileEntry { SourcePath = "a", TargetPath = "b", MD5 = "c" } } };
		string json = manifest.SerializeToJson(true, null, true);
		// With these arguments the output has no AppGUID member at all.
		Assert.DoesNotContain("AppGUID", json);
		UpdateManifest read = json.DeserializeFromJson<UpdateManifest>();
		Assert.Equal("1.2.3.4", read.Version);
		Assert.Equal("b", read.FileList[0].TargetPath);
		Assert.Equal("c", read.FileList[0].MD5);
		// Serializing null gives null, and malformed JSON gives null rather than an exception.
		Assert.Null(((object)null).SerializeToJson(false, null, false));
		Assert.Null("{bad".DeserializeFromJson<UpdateManifest>());
	}

	[Fact]
	public void FileSystemHelperMakesAndDeletes()
	{
		string nested = Path.Combine(dir, "a", "b", "c");
		// Every missing level of a/b/c is created in one call.
		FileSystemHelper.EnsureDirectory(nested);
		Assert.True(Directory.Exists(nested));
		File.WriteAllText(Path.Combine(nested, "file"), "");
		Assert.True(FileSystemHelper.TryDeleteFile(Path.Combine(nested, "file")));
		Assert.False(FileSystemHelper.TryDeleteFile(""));
		Assert.True(FileSystemHelper.TryDeleteDirectory(Path.Combine(dir, "a")));
		// The second delete fails because the first removed the tree.
		Assert.False(FileSystemHelper.TryDeleteDirectory(Path.Combine(dir, "a")));
	}

	[Fact]
	public void IniFileReadsBackWhatItWrote()
	{
		// Names of eight bytes fill their arrays exactly, so only a terminator ends them.
		IniFile ini = new IniFile(Path.Combine(dir, "settings.ini"));
		Assert.True(ini.WriteValue("Settings", "Language", "zh-CN"));
		Assert.Contains("Language=zh-CN", File.ReadAllText(Path.Combine(dir, "settings.ini")));
		Assert.Equal("zh-CN", ini.ReadValue("Settings", "Language", "none"));
		Assert.Equal("none", ini.ReadValue("Settings", "Missing", "none"));
		// A null value deletes the key, and a null default reads as empty.
		Assert.True(ini.WriteValue("Settings", "Language", null));
		Assert.Equal("none", ini.ReadValue("Settings", "Language", "none"));
		Assert.Equal("", ini.ReadValue("Settings", "Language", null));
	}

	[Fact]
	public void ProcessHelperKillsByNameAndById()
	{
		string sleeper = Path.Combine(dir, "updsleep");
		// A copy under its own name lets KillByName hit only this process, while the stock sleep
		// can be killed only by its id.
		File.Copy("/bin/sleep", sleeper);
		ProgramFolder.Run("chmod", "+x " + sleeper);
		Process byName = Process.Start(sleeper, "30");
		Process byId = Process.Start("sleep", "30");
		ProcessHelper.KillByName("updsleep");
		ProcessHelper.KillById(byId.Id);
		Assert.True(byName.WaitForExit(5000));
		Assert.True(byId.WaitForExit(5000));
		Assert.False(ProcessHelper.IsAlreadyRunning());
	}

	static bool PumpUntil(Func<bool> done)
	{
		// Up to 250 rounds of 20 ms, about five seconds, pumping messages so closes queued on the
		// form take effect; the final check lets a late success count.
		for (int tries = 0; tries < 250 && !done(); tries++)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return done();
	}

	[Fact]
	public void FormExtensionsCloseForms()
	{
		Form escape = new Form();
		escape.Controls.Add(new TextBox());
		escape.EnableEscapeClose();
		escape.Show();
		ProgramFolder.Run("xdotool", "key --window " + escape.Handle + " Escape");
		Assert.True(PumpUntil(() => escape.IsDisposed));

		Form keep = new Form();
		Form other = new Form();
		keep.Show();
		other.Show();
		// The other form is disposed at once, while the calling form stays open.
		keep.CloseOtherForms();
		Assert.True(other.IsDisposed);
		Assert.False(keep.IsDisposed);

		keep.InvokeSafely(100);
		// The form closes only later, once messages are pumped.
		Assert.True(PumpUntil(() => keep.IsDisposed));
	}

	[Fact]
	public void TimedMessageBoxReturnsWhatTheBoxReturned()
	{
		// The user32 stand-in's box is never answered and times out with 32000.
		Assert.Equal((DialogResult)32000, TimedMessageBox.ShowMessage("text", "caption", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 10));
	}

	[Fact]
	public void AssemblyResolverLetsResourceAssembliesGo()
	{
		// A resource assembly with a culture resolves to null, so the load goes on without it
		// instead of the resolver supplying one.
		Assert.Null(AssemblyResolver.ResolveEmbeddedAssembly(null, new ResolveEventArgs("Update.resources, Version=1.0.0.0, Culture=zh-CN, PublicKeyToken=null")));
	}
}
