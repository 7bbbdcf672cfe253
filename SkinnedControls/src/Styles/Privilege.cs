using Contracts;

namespace Styles
{
	/// <summary>
	/// A privilege: its locally unique id and its attributes (2 = enabled), as the
	/// LUID_AND_ATTRIBUTES of Bindings.EntryRecord.
	/// </summary>
	public class Privilege
	{
		private Bindings.EntryRecord record;

		public Privilege(TimeStamp luid, uint attributes)
		{
			record.Stamp = luid;
			record.Value = attributes;
		}

		internal Privilege(Bindings.EntryRecord record)
		{
			this.record = record;
		}

		public TimeStamp Luid
		{
			get { return record.Stamp; }
		}

		public uint Attributes
		{
			get { return record.Value; }
		}

		internal Bindings.EntryRecord Record
		{
			get { return record; }
		}
	}
}
