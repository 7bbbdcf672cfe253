using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Appearance;
using Modes;
using Xunit;

namespace Softphone.Tests.SkinnedControls
{
	/// <summary>
	/// The file attribute store, and the embedded tones and cursor of SkinnedControls.
	/// </summary>
	public class StoreAndSoundTests
	{
		[Fact]
		public void ReadOnlyFileIsMadeWritableAndGivenBackItsAttributes()
		{
			string path = Path.GetTempFileName();
			try
			{
				// Starts read-only, so SaveAndReset has an attribute to clear and later restore.
				File.SetAttributes(path, FileAttributes.ReadOnly);
				FileAttributeStore store = new FileAttributeStore();
				store.SaveAndReset(path);
				Assert.Equal(0, (int) (File.GetAttributes(path) & FileAttributes.ReadOnly));
				// This throws if the file were still read-only.
				File.AppendAllText(path, "written");
				store.RestoreAttributes(path);
				Assert.NotEqual(0, (int) (File.GetAttributes(path) & FileAttributes.ReadOnly));
			}
			finally
			{
				// Clears read-only first, since Delete fails on a read-only file.
				File.SetAttributes(path, FileAttributes.Normal);
				File.Delete(path);
			}
		}

		[Fact]
		public void KeypadToneIsAWaveThatCanBePlayedAgain()
		{
			using (MemoryStream tone = ToneLibrary.GetTone(Mode.Level5))
			{
				Assert.NotNull(tone);
				Assert.Equal("RIFF", Encoding.ASCII.GetString(tone.ToArray(), 0, 4));
				Assert.True(Codes.NativeMethods.PlayStream(tone, false));
				// Playing must leave the stream rewound, so the same tone can be played again.
				Assert.Equal(0, tone.Position);
			}
			Assert.NotNull(ToneLibrary.GetTone(Mode.Level100));
		}

		[Fact]
		public void HandPressCursorComesFromTheEmbeddedCursor()
		{
			Cursor cursor = Cursors.CursorCache.HandPress;
			Assert.NotEqual(IntPtr.Zero, cursor.Handle);
			// Repeated reads return the same cached instance.
			Assert.Same(cursor, Cursors.CursorCache.HandPress);
		}
	}
}
