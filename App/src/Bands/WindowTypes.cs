// Win32 window styles, GetWindowLong indexes and the structures of the messages MenuHook and
// MenuWindow read (CWPSTRUCT, WINDOWPOS, NCCALCSIZE_PARAMS).
using System;
using System.Runtime.InteropServices;

namespace App.Bands
{
	/// <summary>WS_* window styles.</summary>
	[Flags]
	public enum WindowStyle : uint
	{
		Border = 0x00800000,
		DialogFrame = 0x00400000,
		ThickFrame = 0x00040000,
		SystemMenu = 0x00080000,
		ClipChildren = 0x02000000,
		ClipSiblings = 0x04000000,
		Visible = 0x10000000,
		Child = 0x40000000,
		Popup = 0x80000000,
	}

	/// <summary>WS_EX_* extended window styles.</summary>
	[Flags]
	public enum ExtendedWindowStyle
	{
		DialogModalFrame = 0x00000001,
		TopMost = 0x00000008,
		ToolWindow = 0x00000080,
		WindowEdge = 0x00000100,
		ClientEdge = 0x00000200,
		Layered = 0x00080000,
	}

	/// <summary>GetWindowLong/SetWindowLong indexes.</summary>
	public enum GWL
	{
		STYLE = -16,
		EXSTYLE = -20,
	}

	/// <summary>CWPSTRUCT: the message a call-window-procedure hook sees.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MessageHookData
	{
		public IntPtr lParam;
		public IntPtr wParam;
		public int message;
		public IntPtr hwnd;
	}

	/// <summary>WINDOWPOS.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WindowPosition
	{
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public int flags;
	}

	/// <summary>NCCALCSIZE_PARAMS.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NcCalcSizeParams
	{
		public NativeRect rgrc0;
		public NativeRect rgrc1;
		public NativeRect rgrc2;
		public IntPtr lppos;
	}
}
