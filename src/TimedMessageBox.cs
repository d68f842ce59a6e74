/*
 * Shows a Win32 message box that closes itself after a timeout, through the user32
 * MessageBoxTimeout export. Both public methods feed ShowCore, which picks the owner window, fills
 * in a default caption and combines the Windows Forms enum values into native style flags. Any
 * failure yields DialogResult.None instead of an exception. The default caption is set once in the
 * static constructor from the entry assembly's title or the executable name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public sealed class TimedMessageBox
{
	private static readonly string defaultCaption;

	public TimedMessageBox()
	{
	}

	[DllImport("user32.dll", EntryPoint = "MessageBoxTimeout", CharSet = CharSet.Unicode)]
	private static extern int MessageBoxTimeout(IntPtr hWnd, string text, string caption, int type, int languageId, int milliseconds);

	[DllImport("user32.dll", EntryPoint = "GetActiveWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
	private static extern IntPtr GetActiveWindow();

	[DllImport("user32.dll", EntryPoint = "IsWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
	private static extern bool IsWindow(HandleRef hWnd);

	public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, int timeout)
	{
		return ShowCore(null, text, caption, buttons, icon, defaultButton, timeout);
	}

	public static DialogResult ShowOwnedMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, int timeout)
	{
		return ShowCore(owner, text, caption, buttons, icon, defaultButton, timeout);
	}

	private static DialogResult ShowCore(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, int timeout)
	{
		DialogResult result = DialogResult.None;
		try
		{
			// With no owner the calling thread's active window is used, which may be zero, giving
			// an unowned box.
			IntPtr handle = ((owner == null) ? GetActiveWindow() : GetHandle(owner));
			if (string.IsNullOrEmpty(caption))
			{
				caption = defaultCaption;
			}
			// The three enums share Win32's MB_ flag values, so OR gives the style: YesNo 4 |
			// Question 0x20 | Button2 0x100 = 0x124.
			int type = (int)buttons | (int)icon | (int)defaultButton;
			// Native return codes for pressed buttons equal the DialogResult values, so the cast
			// maps them directly.
			result = (DialogResult)MessageBoxTimeout(handle, text, caption, type, 0, timeout);
		}
		catch
		{
		}
		return result;
	}

	private static IntPtr GetHandle(IWin32Window owner)
	{
		if (owner is Control control)
		{
			return control.Handle;
		}
		IntPtr handle = owner.Handle;
		// A zero handle passes as no owner; a non-zero one that is no longer a window raises error
		// 6, invalid handle, which ShowCore turns into None.
		if (handle != IntPtr.Zero && !IsWindow(new HandleRef(null, handle)))
		{
			throw new Win32Exception(6);
		}
		return handle;
	}

	private static string GetAssemblyTitle()
	{
		try
		{
			object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), inherit: false);
			if (customAttributes.Length != 0)
			{
				AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)customAttributes[0];
				if (assemblyTitleAttribute.Title != string.Empty)
				{
					return assemblyTitleAttribute.Title;
				}
			}
		}
		catch
		{
		}
		// Reached when the title attribute is absent or empty, or reading it failed.
		return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
	}

	static TimedMessageBox()
	{
		string title = GetAssemblyTitle();
		if (!string.IsNullOrEmpty(title))
		{
			defaultCaption = title;
		}
		else
		{
			defaultCaption = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
		}
	}
}
