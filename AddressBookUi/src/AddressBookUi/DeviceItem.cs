using E;

namespace AddressBookUi
{
	/// <summary>
	/// A sound device in a device list of the Preferences dialog: the WaveInfo Recorder lists,
	/// shown by its name. Device id -1 is the default device of its direction.
	/// </summary>
	public class DeviceItem
	{
		private WaveInfo device;

		public DeviceItem(WaveInfo device)
		{
			this.device = device;
		}

		public int DeviceId()
		{
			return this.device.deviceID;
		}

		public override string ToString()
		{
			return this.device.ToString();
		}
	}
}
