namespace App.Controls
{
    /// <summary>
	/// Used to associate a given column header index value with an icon
	/// </summary>
	internal class ColumnIcon
	{
		/// <summary>
		/// Stores a header index and an icon index with no range checks.
		/// </summary>
		private int intColumnIndex;
		private int intImageIndex;

		public ColumnIcon(int HeaderIndex, int IconIndex)
		{
			intColumnIndex = HeaderIndex;
			intImageIndex = IconIndex;
		}

		public int HeaderIndex 
		{ 
			set { intColumnIndex = value; }
			get { return intColumnIndex; } 
		}

		public int IconIndex
		{ 
			set { intImageIndex = value; }
			get { return intImageIndex; } 
		}
	}
}
