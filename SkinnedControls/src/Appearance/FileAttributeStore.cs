using System.Collections;
using System.IO;

namespace Appearance
{
	/// <summary>
	/// A class to store file attributes and set new ones, allowing to reset it later.
	/// </summary>
	public class FileAttributeStore
	{
		/// <summary>
		/// Maps a file path to the attributes it had at its latest SaveAndReset, one entry per
		/// path.
		/// </summary>
		private Hashtable attributes = new Hashtable();

		public FileAttributeStore()
		{
		}
		
		/// <summary>
		/// Sets a file to normal attributes, keeping the attributes for future use
		/// </summary>
		/// <param name="filePath"></param>
		public void SaveAndReset(string filePath)
		{
			// Null, empty or nonexistent paths are ignored without error.
			if (filePath == null || filePath == string.Empty || !File.Exists(filePath))
				return ;
			else
			{
				// A second save for the same path overwrites the first, so a restore brings back
				// the attributes seen by the latest save.
				if(attributes.Contains(filePath))
					attributes.Remove(filePath);
				attributes.Add(filePath, File.GetAttributes(filePath));
				File.SetAttributes(filePath, FileAttributes.Normal);
			}
		}
		
		/// <summary>
		/// Resets the original attributes of a file
		/// </summary>
		/// <param name="filePath"></param>
		public void RestoreAttributes(string filePath)
		{
			// Does nothing if no attributes were saved for this path or the file no longer exists.
			// The entry is removed only after a successful restore.
			if (filePath == null || filePath == string.Empty || !File.Exists(filePath) || attributes[filePath] == null)
				return ;
			File.SetAttributes(filePath, (FileAttributes)attributes[filePath]);
			attributes.Remove(filePath);
		}

		/// <summary>
		/// Forgets the stored attributes of all the files
		/// </summary>
		public void Clear()
		{
			attributes.Clear();
		}
	}
}
