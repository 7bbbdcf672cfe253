using Layouts;
using Streams;

namespace Styles
{
	/// <summary>
	/// An access control entry: a principal, the access it is given (Layouts.Bounds, the access
	/// mask), the inheritance flags (Streams.Flags8) and whether the access is allowed (true,
	/// Streams.SharedHandle) or denied (false, Appearance.ExclusiveHandle).
	/// </summary>
	public abstract class AccessEntry
	{
		private Principal principal;
		private Flags8 flags;
		private Bounds accessMask;
		private bool allowed;

		protected AccessEntry(EntryRecord source, bool allowed)
			: this(source.Sid, (Flags8) source.Header.Flags, source.Mask, allowed)
		{
		}

		protected AccessEntry(Principal sid, Flags8 flags, Bounds accessType, bool allowed)
		{
			this.principal = sid;
			this.flags = flags;
			this.accessMask = accessType;
			this.allowed = allowed;
		}

		public Principal Principal
		{
			get { return principal; }
		}

		public Flags8 Flags
		{
			get { return flags; }
		}

		public Bounds AccessMask
		{
			get { return accessMask; }
		}

		public bool Allowed
		{
			get { return allowed; }
		}
	}
}
