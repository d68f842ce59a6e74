/*
 * Builds an update manifest from files under the executable's folder. The user enters a version,
 * and the button lists every file below the top level of a searched folder, hashes each non-hidden
 * one and writes the result as JSON to manifestPath. On opening, the version box is filled from
 * any existing manifest, and closing the form exits the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

public sealed partial class ManifestForm : Form
{
	/// <summary>
	/// Holds the exclusion list and base folder so its methods can be passed as LINQ predicates and
	/// selectors.
	/// </summary>
	private sealed class ManifestState
	{
		public List<string> excludedFiles;

		public string directory;

		public ManifestState()
		{
		}

		internal bool IsIncluded(string path)
		{
			return !excludedFiles.Contains(path);
		}

		/// <summary>
		/// Relies on every path lying under directory: for directory C:\app, C:\app\sub\a.dll
		/// becomes sub\a.dll.
		/// </summary>
		internal string ToRelativePath(string path)
		{
			return Path.GetFullPath(path).Substring(directory.Length).TrimStart(Path.DirectorySeparatorChar);
		}
	}

	private readonly string manifestPath = StringDecoder.Decode(1986875009);

	private IContainer components;

	private Button generateButton;

	private TextBox fileListTextBox;

	private Label versionLabel;

	private TextBox versionTextBox;

	public ManifestForm()
	{
		InitializeComponent();
		// Set before LoadVersion and any click, so relative paths resolve against the executable's
		// folder.
		Directory.SetCurrentDirectory(Path.GetDirectoryName(Application.ExecutablePath));
		LoadVersion();
	}

	private void GenerateButton_Click(object sender, EventArgs e)
	{
		ManifestState state = new ManifestState();
		string version = versionTextBox.Text.Trim();
		// A blank version stops here, before any file is read or written.
		if (string.IsNullOrWhiteSpace(version))
		{
			MessageBox.Show(StringDecoder.Decode(1986875026));
			return;
		}
		state.directory = Path.GetDirectoryName(Application.ExecutablePath);
		state.excludedFiles = Directory.GetFiles(StringDecoder.Decode(1986875109), StringDecoder.Decode(1986875117), SearchOption.TopDirectoryOnly).ToList();
		// Subtracting the top-level files below leaves only files in subfolders.
		string[] files = Directory.GetFiles(StringDecoder.Decode(1986875109), StringDecoder.Decode(1986875117), SearchOption.AllDirectories);
		string[] manifestFiles = files.Except(state.excludedFiles).Where(state.IsIncluded).Select(state.ToRelativePath)
			.ToArray();
		UpdateManifest manifest = new UpdateManifest();
		manifest.Version = version;
		manifest.UpdaterMD5 = AutoUpdater.getMD5(StringDecoder.Decode(1986875125));
		manifest.FileList = new List<FileEntry>();
		foreach (string path in manifestFiles)
		{
			FileInfo fileInfo = new FileInfo(path);
			// Hidden files are left out of the manifest but still appear in the text box.
			if ((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
			{
				FileEntry entry = new FileEntry();
				entry.SourcePath = path;
				entry.TargetPath = path;
				entry.MD5 = AutoUpdater.getMD5(path);
				manifest.FileList.Add(entry);
			}
		}
		string json = JsonExtensions.SerializeToJson(manifest, false, StringDecoder.Decode(1986875076), true);
		File.WriteAllText(manifestPath, json);
		fileListTextBox.Lines = manifestFiles;
	}

	private void LoadVersion()
	{
		try
		{
			// Any read or parse failure is ignored and leaves the box unchanged; a null result
			// empties it.
			UpdateManifest manifest = JsonConvert.DeserializeObject<UpdateManifest>(File.ReadAllText(manifestPath));
			versionTextBox.Text = manifest?.Version;
		}
		catch (Exception)
		{
		}
	}

	private void ManifestForm_FormClosed(object sender, FormClosedEventArgs e)
	{
		Application.Exit();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		generateButton = new Button();
		fileListTextBox = new TextBox();
		versionLabel = new Label();
		versionTextBox = new TextBox();
		SuspendLayout();
		generateButton.Location = new Point(239, 11);
		generateButton.Name = StringDecoder.Decode(1986874914);
		generateButton.Size = new Size(117, 43);
		generateButton.TabIndex = 0;
		generateButton.Text = StringDecoder.Decode(1986874930);
		generateButton.UseVisualStyleBackColor = true;
		generateButton.Click += new EventHandler(GenerateButton_Click);
		fileListTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		fileListTextBox.Location = new Point(15, 60);
		fileListTextBox.Multiline = true;
		fileListTextBox.Name = StringDecoder.Decode(1986874895);
		fileListTextBox.ScrollBars = ScrollBars.Vertical;
		fileListTextBox.Size = new Size(556, 332);
		fileListTextBox.TabIndex = 1;
		versionLabel.AutoSize = true;
		versionLabel.Location = new Point(19, 26);
		versionLabel.Name = StringDecoder.Decode(1986875242);
		versionLabel.Size = new Size(41, 12);
		versionLabel.TabIndex = 2;
		versionLabel.Text = StringDecoder.Decode(1986874904);
		versionTextBox.Location = new Point(69, 22);
		versionTextBox.Name = StringDecoder.Decode(1986874987);
		versionTextBox.Size = new Size(103, 21);
		versionTextBox.TabIndex = 3;
		base.AutoScaleDimensions = new SizeF(6f, 12f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(583, 397);
		base.Controls.Add(versionTextBox);
		base.Controls.Add(versionLabel);
		base.Controls.Add(fileListTextBox);
		base.Controls.Add(generateButton);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = StringDecoder.Decode(1986874998);
		base.StartPosition = FormStartPosition.CenterParent;
		Text = StringDecoder.Decode(1986874952);
		base.FormClosed += new FormClosedEventHandler(ManifestForm_FormClosed);
		ResumeLayout(false);
		PerformLayout();
	}
}
