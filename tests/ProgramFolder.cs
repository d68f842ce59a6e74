using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

// The tests share one X display and click on its windows, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A program folder laid out as a user's, holding Update.exe and what it loads. It runs the program under the
/// test's X display and finds its windows through xdotool.
/// </summary>
sealed class ProgramFolder : IDisposable
{
	public readonly string Root = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));

	public Process Program;

	public ProgramFolder()
	{
		Directory.CreateDirectory(Root);
		foreach (string name in new[] { "Update.exe", "Update.exe.config", "Newtonsoft.Json.dll", "libkernel32.so", "libuser32.so" })
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location), name), PathOf(name));
	}

	public string PathOf(string relative)
	{
		return Path.Combine(Root, relative.Replace('\\', '/'));
	}

	public string Write(string relative, string text)
	{
		string path = PathOf(relative);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
		return path;
	}

	public void Start(string arguments, string language = "C.UTF-8")
	{
		ProcessStartInfo info = new ProcessStartInfo("mono", "Update.exe " + arguments) { WorkingDirectory = Root, UseShellExecute = false };
		info.EnvironmentVariables["MONO_IOMAP"] = "all";
		info.EnvironmentVariables["LANG"] = language;
		Program = Process.Start(info);
	}

	public static string Run(string file, string arguments)
	{
		ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
		using (Process process = Process.Start(info))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output.Trim();
		}
	}

	/// <summary>
	/// Polls until probe gives a value or 30 seconds have passed.
	/// </summary>
	public T WaitFor<T>(Func<T> probe) where T : class
	{
		for (int tries = 0; tries < 150; tries++)
		{
			T value = probe();
			if (value != null)
				return value;
			Thread.Sleep(200);
		}
		return null;
	}

	/// <summary>
	/// The id of a window whose name is exactly name, or null.
	/// </summary>
	public string Window(string name)
	{
		return WaitFor(() => Run("xdotool", "search --onlyvisible --name ^" + name + "$").Split('\n')[0] is string id && id.Length > 0 ? id : null);
	}

	public void Click(string window, int clicks = 1)
	{
		Run("xdotool", "mousemove --window " + window + " 10 10 click --repeat " + clicks + " --delay 80 1");
	}

	public void Dispose()
	{
		if (Program != null && !Program.HasExited)
		{
			Program.Kill();
			Program.WaitForExit();
		}
		Directory.Delete(Root, true);
	}
}
