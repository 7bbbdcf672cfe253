using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Styles
{
	/// <summary>
	/// A security identifier (SID): a user or group, copied out of native memory.
	/// </summary>
	public class Principal
	{
		/// <summary>
		/// The SID as stored: revision, sub-authority count, 6-byte authority (big-endian), then
		/// the sub-authorities (4 bytes each, little-endian).
		/// </summary>
		private byte[] binary;

		public Principal(IntPtr sid)
		{
			int count = Marshal.ReadByte(sid, 1);
			binary = new byte[8 + 4 * count];
			Marshal.Copy(sid, binary, 0, binary.Length);
		}

		/// <summary>
		/// The SID in its text form, e.g. S-1-5-18.
		/// </summary>
		public override string ToString()
		{
			long authority = 0;
			for (int i = 2; i < 8; i++)
				authority = (authority << 8) | binary[i];
			StringBuilder text = new StringBuilder("S-" + binary[0] + "-" + authority);
			for (int i = 0; i < binary[1]; i++)
				text.Append("-" + BitConverter.ToUInt32(binary, 8 + 4 * i));
			return text.ToString();
		}
	}
}
