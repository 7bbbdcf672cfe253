using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace C
{
	/// <summary>
	/// Writes a shell link (.lnk) through the shell's IShellLink COM object (Windows only).
	/// </summary>
	public class ShellShortcut
	{
		private IShellLinkW link;
		private string linkFile;

		public ShellShortcut()
		{
			link = (IShellLinkW)new ShellLink();
		}

		/// <summary>
		/// The target the link starts.
		/// </summary>
		public void A(string target)
		{
			link.SetPath(target);
		}

		/// <summary>
		/// The .lnk file to write.
		/// </summary>
		public void b(string file)
		{
			linkFile = file;
		}

		/// <summary>
		/// The link's description.
		/// </summary>
		public void B(string description)
		{
			link.SetDescription(description);
		}

		/// <summary>
		/// The working folder.
		/// </summary>
		public void a(string folder)
		{
			link.SetWorkingDirectory(folder);
		}

		/// <summary>
		/// Saves the link.
		/// </summary>
		public void A()
		{
			((IPersistFile)link).Save(linkFile, true);
		}

		[ComImport, Guid("00021401-0000-0000-C000-000000000046")]
		private class ShellLink
		{
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
		private interface IShellLinkW
		{
			void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int maxPath, IntPtr findData, int flags);
			void GetIDList(out IntPtr idList);
			void SetIDList(IntPtr idList);
			void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxName);
			void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
			void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder dir, int maxPath);
			void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string dir);
			void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder args, int maxPath);
			void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string args);
			void GetHotkey(out short hotkey);
			void SetHotkey(short hotkey);
			void GetShowCmd(out int showCmd);
			void SetShowCmd(int showCmd);
			void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconPath, int iconPathLength, out int icon);
			void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string iconPath, int icon);
			void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string relPath, int reserved);
			void Resolve(IntPtr hwnd, int flags);
			void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
		}
	}
}
