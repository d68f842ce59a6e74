/*
 * Finds and ends processes. IsAlreadyRunning tells whether another process runs the same
 * executable, and the Kill methods end processes picked by name, by id, or the current one. Each
 * nested class holds one value so its method can serve as the Where predicate, and name checks go
 * through NameOf so processes that exit mid-scan fail to match. Failures to kill or to read a
 * process are ignored.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

public sealed class ProcessHelper
{
	private sealed class ProcessInfo
	{
		public string ProcessName;

		public int ProcessId;

		public ProcessInfo()
		{
		}

		internal bool IsOtherInstance(Process process)
		{
			return NameOf(process) == ProcessName && process.Id != ProcessId;
		}
	}

	private sealed class ProcessNameFilter
	{
		public string TargetName;

		public ProcessNameFilter()
		{
		}

		internal bool HasTargetName(Process process)
		{
			return NameOf(process) == TargetName;
		}
	}

	private sealed class ProcessIdFilter
	{
		public int TargetId;

		public ProcessIdFilter()
		{
		}

		internal bool HasTargetId(Process process)
		{
			return process.Id == TargetId;
		}
	}

	private sealed class CurrentProcessFilter
	{
		public int CurrentProcessId;

		public CurrentProcessFilter()
		{
		}

		internal bool IsCurrent(Process process)
		{
			return process.Id == CurrentProcessId;
		}
	}

	public ProcessHelper()
	{
	}

	/// <summary>
	/// Under Mono a process's name is read only when asked for, so one that has exited since the list was
	/// taken has none; it matches no name, as in the list Windows takes with the names in it.
	/// </summary>
	private static string NameOf(Process process)
	{
		try
		{
			return process.ProcessName;
		}
		catch (InvalidOperationException)
		{
			return null;
		}
	}

	public static bool IsAlreadyRunning()
	{
		Process process = Process.GetCurrentProcess();
		ProcessModule mainModule = process.MainModule;
		string fileName = mainModule.FileName;
		ProcessInfo info = new ProcessInfo();
		info.ProcessId = process.Id;
		info.ProcessName = process.ProcessName;
		// Candidates are other processes sharing this process's name.
		Process[] candidates = Process.GetProcesses().Where(info.IsOtherInstance).ToArray();
		// A matching name is not enough: the main module path must also equal this one, compared
		// case-sensitively, and a candidate whose module cannot be read is skipped.
		foreach (Process candidate in candidates)
		{
			try
			{
				if (candidate.MainModule.FileName.Equals(fileName))
				{
					return true;
				}
			}
			catch
			{
			}
		}
		return false;
	}

	public static void KillByName(string name)
	{
		ProcessNameFilter filter = new ProcessNameFilter();
		filter.TargetName = name;
		// Every process with exactly this name is targeted; ProcessName carries no file extension.
		Process[] targets = Process.GetProcesses().Where(filter.HasTargetName).ToArray();
		foreach (Process process in targets)
		{
			try
			{
				process.Kill();
			}
			catch
			{
			}
		}
	}

	public static void KillById(int id)
	{
		ProcessIdFilter filter = new ProcessIdFilter();
		filter.TargetId = id;
		// With no match FirstOrDefault yields null, and the exception from Kill is swallowed with
		// the rest.
		Process process = Process.GetProcesses().Where(filter.HasTargetId).FirstOrDefault();
		try
		{
			process.Kill();
		}
		catch
		{
		}
	}

	public static void KillCurrentProcess()
	{
		CurrentProcessFilter filter = new CurrentProcessFilter();
		filter.CurrentProcessId = Process.GetCurrentProcess().Id;
		Process process = Process.GetProcesses().Where(filter.IsCurrent).FirstOrDefault();
		try
		{
			// On success this ends the very process running this code.
			process.Kill();
		}
		catch
		{
		}
	}
}
