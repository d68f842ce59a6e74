/*
 * Shows a launcher window that, when started with a particular command-line flag, runs an
 * AutoUpdater on a pool thread, lists each status text it reports and saves that list to a file on
 * close. Status texts reach the list through AddMessage, which marshals them onto the UI thread. A
 * double-click, or a run of left and right clicks that builds clickSequence up to secretSequence,
 * hides this form and opens ManifestForm modally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

public sealed partial class LauncherForm : Form
{
	/// <summary>
	/// Carries the form and one status text into the delegate that Invoke runs on the UI thread.
	/// </summary>
	private sealed class UiMessage
	{
		public LauncherForm owner;

		public string message;

		public UiMessage()
		{
		}

		internal void AddToList()
		{
			owner.messageList.Items.Add(message);
		}
	}

	private bool autoUpdate;

	private string clickSequence = string.Empty;

	private readonly string secretSequence = StringDecoder.Decode(1986875363);

	private AutoUpdater updater;

	private IContainer components;

	private Button statusButton;

	private TableLayoutPanel statusPanel;

	private Label statusLabel;

	private Label captionLabel;

	private ListBox messageList;

	public LauncherForm(string[] args)
	{
		InitializeComponent();
		// Null or empty args leave autoUpdate false, so no update runs and nothing is saved on
		// close.
		if (args != null && args.Length != 0)
		{
			autoUpdate = args.Contains(StringDecoder.Decode(1986875368), StringComparer.OrdinalIgnoreCase);
		}
	}

	private void LauncherForm_Load(object sender, EventArgs e)
	{
	}

	private void LauncherForm_Shown(object sender, EventArgs e)
	{
		if (autoUpdate)
		{
			Thread.Sleep(2000);
			updater = new AutoUpdater();
			updater.AddStatusHandler(AddMessage);
			updater.AddStatusHandler(ErrorReporter.WriteLog);
			// The update runs off the UI thread, so status handlers reach messageList only through
			// AddMessage.
			Task.Run(RunUpdate);
		}
	}

	private void AddMessage(string text)
	{
		UiMessage uiMessage = new UiMessage();
		uiMessage.owner = this;
		uiMessage.message = text;
		// Invoke blocks the reporting thread until the item is added, which keeps messages in the
		// order reported.
		messageList.Invoke(new Action(uiMessage.AddToList));
	}

	private void StatusButton_Click(object sender, EventArgs e)
	{
	}

	private void LauncherForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Cast<string> holds because AddMessage adds only strings; with no messages no file is
		// written.
		if (autoUpdate && messageList.Items.Count > 0)
		{
			string[] lines = messageList.Items.Cast<string>().ToArray();
			string text = string.Join(StringDecoder.Decode(1986875387), lines);
			File.WriteAllText(StringDecoder.Decode(1986875330), text);
		}
	}

	private void LauncherForm_MouseClick(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Right)
		{
			clickSequence += StringDecoder.Decode(1986875345);
		}
		else if (e.Button == MouseButtons.Left)
		{
			clickSequence += StringDecoder.Decode(1986875353);
		}
		else if (e.Button == MouseButtons.Middle)
		{
			clickSequence = string.Empty;
		}
		// A sequence longer than ten characters is replaced, so a run of wrong clicks cannot grow
		// without bound.
		if (clickSequence.Length > 10)
		{
			clickSequence = StringDecoder.Decode(1986875169);
		}
		if (clickSequence == secretSequence)
		{
			Hide();
			ManifestForm manifestForm = new ManifestForm();
			manifestForm.ShowDialog();
			Show();
		}
	}

	private void LauncherForm_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		Hide();
		ManifestForm manifestForm = new ManifestForm();
		manifestForm.ShowDialog();
		Show();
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
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LauncherForm));
		statusButton = new Button();
		statusPanel = new TableLayoutPanel();
		statusLabel = new Label();
		captionLabel = new Label();
		messageList = new ListBox();
		statusPanel.SuspendLayout();
		SuspendLayout();
		statusButton.Location = new Point(159, 3);
		statusButton.Name = StringDecoder.Decode(1986875182);
		statusButton.Size = new Size(72, 31);
		statusButton.TabIndex = 1;
		statusButton.Text = StringDecoder.Decode(1986875198);
		statusButton.UseVisualStyleBackColor = true;
		statusButton.Click += new EventHandler(StatusButton_Click);
		statusPanel.ColumnCount = 5;
		statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
		statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
		statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
		statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
		statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
		statusPanel.Controls.Add(statusLabel, 1, 0);
		statusPanel.Controls.Add(statusButton, 2, 0);
		statusPanel.Controls.Add(captionLabel, 0, 0);
		statusPanel.Location = new Point(11, 3);
		statusPanel.Name = StringDecoder.Decode(1986875147);
		statusPanel.RowCount = 1;
		statusPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		statusPanel.Size = new Size(391, 39);
		statusPanel.TabIndex = 2;
		statusPanel.Visible = false;
		statusLabel.Anchor = AnchorStyles.Right;
		statusLabel.AutoSize = true;
		statusLabel.Location = new Point(153, 13);
		statusLabel.Name = StringDecoder.Decode(1986875153);
		statusLabel.Size = new Size(0, 12);
		statusLabel.TabIndex = 3;
		captionLabel.Anchor = AnchorStyles.Right;
		captionLabel.AutoSize = true;
		captionLabel.Location = new Point(10, 13);
		captionLabel.Name = StringDecoder.Decode(1986875242);
		captionLabel.Size = new Size(65, 12);
		captionLabel.TabIndex = 2;
		captionLabel.Text = StringDecoder.Decode(1986875253);
		messageList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		messageList.FormattingEnabled = true;
		messageList.ItemHeight = 12;
		messageList.Location = new Point(12, 54);
		messageList.Name = StringDecoder.Decode(1986875204);
		messageList.Size = new Size(493, 244);
		messageList.TabIndex = 3;
		base.AutoScaleDimensions = new SizeF(6f, 12f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(508, 308);
		base.Controls.Add(messageList);
		base.Controls.Add(statusPanel);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		base.Icon = (Icon)componentResourceManager.GetObject(StringDecoder.Decode(1986875223));
		base.MaximizeBox = false;
		base.Name = StringDecoder.Decode(1986875046);
		base.StartPosition = FormStartPosition.CenterScreen;
		Text = StringDecoder.Decode(1986875056);
		base.FormClosing += new FormClosingEventHandler(LauncherForm_FormClosing);
		base.Load += new EventHandler(LauncherForm_Load);
		base.Shown += new EventHandler(LauncherForm_Shown);
		base.MouseClick += new MouseEventHandler(LauncherForm_MouseClick);
		base.MouseDoubleClick += new MouseEventHandler(LauncherForm_MouseDoubleClick);
		statusPanel.ResumeLayout(false);
		statusPanel.PerformLayout();
		ResumeLayout(false);
	}

	private void RunUpdate()
	{
		updater.RunUpdateAsync();
	}
}
