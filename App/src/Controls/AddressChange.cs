namespace App.Controls
{
	/// <summary>
	/// Describes a change from an old address to a new one.
	/// </summary>
	public class AddressChange
	{
		int m_newAddress = 0;
		int m_oldAddress = 0;
		AddressField m_field = AddressField.None;

		/// <summary>
		/// Stores the new and old values and which field changed; the record cannot be altered
		/// afterwards.
		/// </summary>
		public AddressChange(int newAddress, int oldAddress, AddressField field)
		{
			m_newAddress = newAddress;
			m_oldAddress = oldAddress;
			m_field = field;
		}

		public int NewAddress
		{
			get
			{
				return m_newAddress;
			}
		}

		public int OldAddress
		{
			get
			{
				return m_oldAddress;
			}
		}

		public AddressField Field
		{
			get
			{
				return m_field;
			}
		}
	}
}
