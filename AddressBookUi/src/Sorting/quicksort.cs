namespace Sorting
{
	using System.Collections;
	
	/// <summary>
	/// interface quicksort.
	/// </summary>
	[AddressBookUi.Author("DorvaRex")]
	internal interface ISorter 
	{
		/// <summary>
		/// Make a recursive order on array.
		/// </summary>
		/// <param name="array">Array to order.</param>
		/// <param name="left">Left index of the range.</param>
		/// <param name="right">Right index of the range.</param>
		void Sort(IList array, int left, int right);
		
	}
}
