using System;
using System.Windows.Forms;
using System.IO;

namespace Cursors
{
	/// <summary>
	/// Static cache of cursors. The private constructor means it is used only through its static
	/// members.
	/// </summary>
	public class CursorCache
	{
		/// <summary>
		/// Each field backs one property below and stays null until that property is first read.
		/// The numeric suffixes do not follow the property order, so match a field by the property
		/// that reads it.
		/// </summary>
		private static Cursor cUDefaultCursor1;
		private static Cursor cUDefaultCursor2;
		private static Cursor cUDefaultCursor3;
		private static Cursor cUDefaultCursor4;
		private static Cursor cUDefaultCursor5;
		private static Cursor cUDefaultCursor6;
		private static Cursor cUDefaultCursor7;
		private static Cursor cUDefaultCursor8;
		private static Cursor cUDefaultCursor16;
		private static Cursor cUDefaultCursor26;
		private static Cursor cUDefaultCursor27;
		private static Cursor cUDefaultCursor28;
		private static Cursor cUDefaultCursor29;
		private static Cursor cUDefaultCursor30;
		private static Cursor cUDefaultCursor31;
		private static Cursor cUDefaultCursor33;
		private static Cursor cUDefaultCursor34;
		private static Cursor cUDefaultCursor35;
		private static Cursor cUDefaultCursor36;
		private static Cursor cUDefaultCursor37;
		private static Cursor cUDefaultCursor39;
		private static Cursor cUDefaultCursor40;
		private static Cursor cUDefaultCursor41;
		private static Cursor cUDefaultCursor42;
		private static Cursor cUDefaultCursor43;
		private static Cursor cUDefaultCursor44;
		private static Cursor cUDefaultCursor45;
		private static Cursor cUDefaultCursor46;
		private static Cursor cUDefaultCursor47;

		private CursorCache()
		{
		}

		/// <summary>
		/// Every getter stores the stock Windows Forms cursor in its field on the first read and
		/// returns that same reference on later reads.
		/// </summary>
		public static Cursor AppStarting
		{
			get
			{
				if (cUDefaultCursor1 == null)
				{
					cUDefaultCursor1 = System.Windows.Forms.Cursors.AppStarting;
				}
				return cUDefaultCursor1;
			}
		}

		public static Cursor Arrow
		{
			get
			{
				if (cUDefaultCursor2 == null)
				{
					cUDefaultCursor2 = System.Windows.Forms.Cursors.Arrow;
				}
				return cUDefaultCursor2;
			}
		}

		public static Cursor Cross
		{
			get
			{
				if (cUDefaultCursor6 == null)
				{
					cUDefaultCursor6 = System.Windows.Forms.Cursors.Cross;
				}
				return cUDefaultCursor6;
			}
		}

		public static Cursor Default
		{
			get
			{
				if (cUDefaultCursor3 == null)
				{
					cUDefaultCursor3 = System.Windows.Forms.Cursors.Default;
				}
				return cUDefaultCursor3;
			}
		}

		public static Cursor Hand
		{
			get
			{
				if (cUDefaultCursor7 == null)
				{
					cUDefaultCursor7 = System.Windows.Forms.Cursors.Hand;
				}
				return cUDefaultCursor7;
			}
		}

		public static Cursor Help
		{
			get
			{
				if (cUDefaultCursor4 == null)
				{
					cUDefaultCursor4 = System.Windows.Forms.Cursors.Help;
				}
				return cUDefaultCursor4;
			}
		}

		public static Cursor HSplit
		{
			get
			{
				if (cUDefaultCursor16 == null)
				{
					cUDefaultCursor16 = System.Windows.Forms.Cursors.HSplit;
				}
				return cUDefaultCursor16;
			}
		}

		public static Cursor IBeam
		{
			get
			{
				if (cUDefaultCursor5 == null)
				{
					cUDefaultCursor5 = System.Windows.Forms.Cursors.IBeam;
				}
				return cUDefaultCursor5;
			}
		}

		public static Cursor No
		{
			get
			{
				if (cUDefaultCursor8 == null)
				{
					cUDefaultCursor8 = System.Windows.Forms.Cursors.No;
				}
				return cUDefaultCursor8;
			}
		}

		public static Cursor NoMove2D
		{
			get
			{
				if (cUDefaultCursor26 == null)
				{
					cUDefaultCursor26 = System.Windows.Forms.Cursors.NoMove2D;
				}
				return cUDefaultCursor26;
			}
		}

		public static Cursor NoMoveHoriz
		{
			get
			{
				if (cUDefaultCursor27 == null)
				{
					cUDefaultCursor27 = System.Windows.Forms.Cursors.NoMoveHoriz;
				}
				return cUDefaultCursor27;
			}
		}

		public static Cursor NoMoveVert
		{
			get
			{
				if (cUDefaultCursor28 == null)
				{
					cUDefaultCursor28 = System.Windows.Forms.Cursors.NoMoveVert;
				}
				return cUDefaultCursor28;
			}
		}

		public static Cursor PanEast
		{
			get
			{
				if (cUDefaultCursor29 == null)
				{
					cUDefaultCursor29 = System.Windows.Forms.Cursors.PanEast;
				}
				return cUDefaultCursor29;
			}
		}

		public static Cursor PanNE
		{
			get
			{
				if (cUDefaultCursor30 == null)
				{
					cUDefaultCursor30 = System.Windows.Forms.Cursors.PanNE;
				}
				return cUDefaultCursor30;
			}
		}

		public static Cursor PanNorth
		{
			get
			{
				if (cUDefaultCursor31 == null)
				{
					cUDefaultCursor31 = System.Windows.Forms.Cursors.PanNorth;
				}
				return cUDefaultCursor31;
			}
		}

		public static Cursor PanNW
		{
			get
			{
				if (cUDefaultCursor33 == null)
				{
					cUDefaultCursor33 = System.Windows.Forms.Cursors.PanNW;
				}
				return cUDefaultCursor33;
			}
		}

		public static Cursor PanSE
		{
			get
			{
				if (cUDefaultCursor34 == null)
				{
					cUDefaultCursor34 = System.Windows.Forms.Cursors.PanSE;
				}
				return cUDefaultCursor34;
			}
		}

		public static Cursor PanSouth
		{
			get
			{
				if (cUDefaultCursor35 == null)
				{
					cUDefaultCursor35 = System.Windows.Forms.Cursors.PanSouth;
				}
				return cUDefaultCursor35;
			}
		}

		public static Cursor PanSW
		{
			get
			{
				if (cUDefaultCursor36 == null)
				{
					cUDefaultCursor36 = System.Windows.Forms.Cursors.PanSW;
				}
				return cUDefaultCursor36;
			}
		}

		public static Cursor PanWest
		{
			get
			{
				if (cUDefaultCursor37 == null)
				{
					cUDefaultCursor37 = System.Windows.Forms.Cursors.PanWest;
				}
				return cUDefaultCursor37;
			}
		}

		public static Cursor SizeAll
		{
			get
			{
				if (cUDefaultCursor39 == null)
				{
					cUDefaultCursor39 = System.Windows.Forms.Cursors.SizeAll;
				}
				return cUDefaultCursor39;
			}
		}

		public static Cursor SizeNESW
		{
			get
			{
				if (cUDefaultCursor40 == null)
				{
					cUDefaultCursor40 = System.Windows.Forms.Cursors.SizeNESW;
				}
				return cUDefaultCursor40;
			}
		}

		public static Cursor SizeNS
		{
			get
			{
				if (cUDefaultCursor41 == null)
				{
					cUDefaultCursor41 = System.Windows.Forms.Cursors.SizeNS;
				}
				return cUDefaultCursor41;
			}
		}

		public static Cursor SizeNWSE
		{
			get
			{
				if (cUDefaultCursor42 == null)
				{
					cUDefaultCursor42 = System.Windows.Forms.Cursors.SizeNWSE;
				}
				return cUDefaultCursor42;
			}
		}

		public static Cursor SizeWE
		{
			get
			{
				if (cUDefaultCursor43 == null)
				{
					cUDefaultCursor43 = System.Windows.Forms.Cursors.SizeWE;
				}
				return cUDefaultCursor43;
			}
		}

		public static Cursor UpArrow
		{
			get
			{
				if (cUDefaultCursor44 == null)
				{
					cUDefaultCursor44 = System.Windows.Forms.Cursors.UpArrow;
				}
				return cUDefaultCursor44;
			}
		}

		public static Cursor VSplit
		{
			get
			{
				if (cUDefaultCursor46 == null)
				{
					cUDefaultCursor46 = System.Windows.Forms.Cursors.VSplit;
				}
				return cUDefaultCursor46;
			}
		}

		/// <summary>
		/// The property is named Wait but is backed by WaitCursor from Windows Forms.
		/// </summary>
		public static Cursor Wait
		{
			get
			{
				if (cUDefaultCursor45 == null)
				{
					cUDefaultCursor45 = System.Windows.Forms.Cursors.WaitCursor;
				}
				return cUDefaultCursor45;
			}
		}

		/// <summary>
		/// This is the only cursor not taken from Windows Forms. It is read from a resource
		/// embedded in this assembly.
		/// </summary>
		public static Cursor HandPress
		{
			get
			{
				if (cUDefaultCursor47 == null)
				{
					// The resource name is the namespace of CursorCache plus the file name, e.g.
					// "Cursors" + ".handpress.cur" gives "Cursors.handpress.cur". Moving the class
					// to another namespace or renaming the embedded file changes the lookup.
					Stream stream = typeof(CursorCache).Module.Assembly.GetManifestResourceStream(typeof(CursorCache).Namespace + ".handpress.cur");
					cUDefaultCursor47 = new Cursor(stream);
				}
				return cUDefaultCursor47;
			}
		}

		/// <summary>
		/// Wraps a native cursor handle. A zero handle gives null instead of a Cursor, so callers
		/// must check the result.
		/// </summary>
		internal static Cursor FromHandle(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
			{
				return null;
			}
			return new Cursor(handle);
		}
	}
}
