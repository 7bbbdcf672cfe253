using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace c
{
	/// <summary>
	/// Reads the entries of an update package one after the other (SharpZipLib).
	/// </summary>
	public class ZipArchiveReader
	{
		private ZipInputStream stream;

		public ZipArchiveReader(Stream baseStream)
		{
			stream = new ZipInputStream(baseStream);
		}

		public ZipEntry GetNextEntry()
		{
			ICSharpCode.SharpZipLib.Zip.ZipEntry entry = stream.GetNextEntry();
			if (entry == null)
				return null;
			return new ZipEntry(entry.Name);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			return stream.Read(buffer, offset, count);
		}

		public void Close()
		{
			stream.Close();
		}
	}

	/// <summary>
	/// One entry of an update package.
	/// </summary>
	public class ZipEntry
	{
		private string name;

		public ZipEntry(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}
}
