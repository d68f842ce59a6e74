/*
 * Drives the manifest tool through its windows: it writes a manifest holding only a version, lays
 * out scanned files, clicks through to the generate button and checks the file list it writes. It
 * then deletes the manifest, clears the version field and checks that generating again only shows
 * a box and writes nothing.
 */
using System.IO;
using System.Linq;
using Xunit;

public class ManifestToolTests
{
	// The manifest's name, the scanned folder, its file pattern and the button's text are hidden strings,
	// which read as their ids.
	const string Manifest = "1986875009";

	[Fact]
	public void GenerateListsTheSubfolderFilesAndNeedsAVersion()
	{
		using (ProgramFolder folder = new ProgramFolder())
		{
			folder.Write(Manifest, "{\"Version\":\"2.0.0.1\"}");
			folder.Write(@"1986875109\a\1986875117", "one");
			folder.Write(@"1986875109\b\c\1986875117", "two");
			// This file lies directly in the scanned folder, and the expected list shows it is
			// left out.
			folder.Write(@"1986875109\1986875117", "top");
			folder.Start("");
			folder.Click(folder.Window("1986875056"), 2);
			string generate = folder.Window("1986874930");
			folder.Click(generate);

			// Polling waits until the rewritten manifest parses and has a file list.
			UpdateManifest manifest = folder.WaitFor(() => File.ReadAllText(folder.PathOf(Manifest)).DeserializeFromJson<UpdateManifest>() is UpdateManifest read && read.FileList != null ? read : null);
			Assert.Equal("2.0.0.1", manifest.Version);
			// Paths come back with forward slashes and in no fixed order, hence the sort.
			Assert.Equal(new[] { "1986875109/a/1986875117", "1986875109/b/c/1986875117" }, manifest.FileList.Select(entry => entry.SourcePath).OrderBy(path => path));
			foreach (FileEntry entry in manifest.FileList)
			{
				Assert.Equal(entry.SourcePath, entry.TargetPath);
				Assert.Equal(AutoUpdater.getMD5(folder.PathOf(entry.SourcePath)), entry.MD5);
			}

			File.Delete(folder.PathOf(Manifest));
			folder.Click(folder.Window("2.0.0.1"));
			ProgramFolder.Run("xdotool", "key ctrl+a BackSpace");
			folder.Click(generate);
			Assert.NotNull(folder.Window("OK"));
			Assert.False(File.Exists(folder.PathOf(Manifest)));
		}
	}
}
