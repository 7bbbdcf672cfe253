using System;
using System.Runtime.InteropServices;
using Contracts;
using Interop;

namespace Styles
{
	/// <summary>
	/// Where an access token comes from, read from a TOKEN_SOURCE (Interop.KeyBlock): an
	/// 8-character source name and a locally unique id.
	/// </summary>
	public class TokenSourceInfo
	{
		private string name;
		private TimeStamp identifier;

		public TokenSourceInfo(IntPtr source)
		{
			KeyBlock block = (KeyBlock) Marshal.PtrToStructure(source, typeof(KeyBlock));
			name = new string(block.Bytes).TrimEnd('\0', ' ');
			identifier = block.Key;
		}

		public string Name
		{
			get { return name; }
		}

		public TimeStamp Identifier
		{
			get { return identifier; }
		}
	}
}
