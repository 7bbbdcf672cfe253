using System.Runtime.InteropServices;

namespace Captures
{
	/// <summary>
	/// Issue structure to handle the _point inside processes
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Point
	{		
		/// <summary>
		/// The X value of the _point
		/// </summary>
		public int X;
		
		/// <summary>
		/// The Y value of the _point
		/// </summary>
		public int Y;

		/// <summary>
		/// Instantiates the value of the Structure
		/// </summary>
		/// <param name="x">The X value</param>
		/// <param name="y">The Y value</param>
		public Point(int x, int y)
		{
			// With sequential layout, X then Y is the order MapWindowPoints reads, so the field
			// order must not change.
			this.X = x;
			this.Y = y;
		}		
	}
}
