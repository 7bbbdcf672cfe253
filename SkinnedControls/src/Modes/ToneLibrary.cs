using System;
using System.IO;
using Cursors;
using SkinnedControls;

namespace Modes
{
	/// <summary>
	/// A class to handle internal softphone sounds
	/// </summary>
	[Author("Sample Author")]
	public class ToneLibrary
	{
		/// <summary>
		/// One engine shared by all callers, created once in the static constructor.
		/// </summary>
		private static SoundEngine engine;
		private static string logSource = "AllaVik.Sound";
		private static float volume = 1.0f;
		#region Properties
		public static float Volume
		{
			get {return volume;}
			set 
			{
				// The setter forwards the value to the engine unchanged; no range check is made.
				volume = value;
				if (engine != null)
					engine.setVolume(volume);
			}
		}
		#endregion
		private ToneLibrary()
		{
		}

		static ToneLibrary()
		{
			engine = new SoundEngine("SOUND_ENGINE_KEY");
		}
		
		private static MemoryStream GetAudioFile(string fileName)
		{
			// Gets stream to write to file
			try
			{
				// The resource name is namespace + ".WaveSamples." + file name, e.g.
				// "Modes.WaveSamples.DTMF5.wav".
				StreamReader streamReader = new StreamReader(typeof(ToneLibrary).Assembly.GetManifestResourceStream(typeof(ToneLibrary).Namespace + ".WaveSamples." + fileName));
				if (streamReader == null)
					throw new Exception("Library doesn't contain wave file");
				// The whole resource is read into memory. Any failure is logged and null is
				// returned instead of throwing.
				byte[] buffer = new Byte[streamReader.BaseStream.Length];
				streamReader.BaseStream.Read(buffer, 0, (int)streamReader.BaseStream.Length);
				streamReader.Close();
				return new MemoryStream(buffer);
			}
			catch(Exception ex)
			{
				Logger.Write(logSource + ":GetAudioFile",ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, true);
			}
			return null;
		}

		/// <summary>
		/// Maps a Mode to an embedded tone. Level10 gives "DTMF+.wav", Level11 "DTMF#.wav",
		/// Level100 the ring, and any other value null, so callers must handle null. Each call
		/// returns a new stream.
		/// </summary>
		public static MemoryStream GetTone(Mode sample)
		{
			switch (sample)
			{
				case Mode.Level0:
					return GetAudioFile("DTMF0.wav");
				case Mode.Level1:
					return GetAudioFile("DTMF1.wav");
				case Mode.Level2:
					return GetAudioFile("DTMF2.wav");
				case Mode.Level3:
					return GetAudioFile("DTMF3.wav");
				case Mode.Level4:
					return GetAudioFile("DTMF4.wav");
				case Mode.Level5:
					return GetAudioFile("DTMF5.wav");
				case Mode.Level6:
					return GetAudioFile("DTMF6.wav");
				case Mode.Level7:
					return GetAudioFile("DTMF7.wav");
				case Mode.Level8:
					return GetAudioFile("DTMF8.wav");
				case Mode.Level9:
					return GetAudioFile("DTMF9.wav");
				case Mode.Level10:
					return GetAudioFile("DTMF+.wav");
				case Mode.Level11:
					return GetAudioFile("DTMF#.wav");
				case Mode.Level100:
					return GetAudioFile("Ring.wav");
				default:
					return null;
			}
		}
	}
}
