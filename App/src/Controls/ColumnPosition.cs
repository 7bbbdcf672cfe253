namespace App.Controls
{
	/// <summary>
	/// Associates the physical position of a column with its logical position
	/// </summary>
	public class ColumnPosition
	{
		/// <summary>
		/// Both positions start at -1 when unset; the constructor overwrites them.
		/// </summary>
		private int intPhysicalPosition = -1;
		private int intLogicalPosition = -1;

		public ColumnPosition(int physicalPosition, int logicalPosition)
		{
			intPhysicalPosition = physicalPosition;
			intLogicalPosition = logicalPosition;
		}

		public int PhysicalPosition
		{
			get { return intPhysicalPosition; }
			set { intPhysicalPosition = value; }
		}

		public int LogicalPosition
		{
			get { return intLogicalPosition; }
			set { intLogicalPosition = value; }
		}
	}
}
