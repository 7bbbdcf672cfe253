using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Holds a control together with its physical and logical index
	/// </summary>
	public class ControlSlot
	{
		/// <summary>
		/// Both indices stay at -1 until set. The control itself can only be set through the
		/// constructor.
		/// </summary>
		private int intPhysicalIndex = -1;
		private int intLogicalIndex = -1;
		private Control objControl = null;

		public ControlSlot(Control control)
		{
			objControl = control;
		}

		public Control Control
		{
			get { return objControl; }
		}

		public int PhysicalIndex
		{
			set { intPhysicalIndex = value; }
			get { return intPhysicalIndex; }
		}

		public int LogicalIndex
		{
			set { intLogicalIndex = value; }
			get { return intLogicalIndex; }
		}
	}
}
