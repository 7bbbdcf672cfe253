namespace Contacts
{
	using System.Collections;
	using System.Xml.Serialization;
	using System.Windows;
	
	/// <summary>
	/// Holds the shared hash tables.
	/// </summary>
	internal class Tables
	{
		/// <summary>
		/// Shared across the process and null until first filled. Localizer builds StringTable
		/// lazily on the first Translate call.
		/// </summary>
		internal static System.Collections.Hashtable ContactsTable;
		internal static System.Collections.Hashtable SettingsTable;
		internal static System.Collections.Hashtable StringTable;
	}
}
