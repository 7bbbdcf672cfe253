using System;
using System.Media;
using System.Threading;

namespace f
{
	/// <summary>
	/// Plays a sound file (the ring tone the Preferences dialog offers) once or over and over, one
	/// at a time; Play(null, false) stops it. PlaybackStopped is raised, on the player's thread,
	/// when a single play ends by itself.
	/// </summary>
	public class AudioPreview
	{
		private static readonly object sync = new object();
		private static SoundPlayer player;
		private static int playing;

		public static event EventHandler PlaybackStopped;

		private AudioPreview()
		{
		}

		public static void Play(string file, bool loop)
		{
			lock (sync)
			{
				playing++;
				if (player != null)
				{
					player.Stop();
					player.Dispose();
					player = null;
				}
				if (file == null)
					return;
				player = new SoundPlayer(file);
				if (loop)
				{
					player.PlayLooping();
					return;
				}
				SoundPlayer once = player;
				int mine = playing;
				Thread thread = new Thread(delegate() { PlayOnce(once, mine); });
				thread.IsBackground = true;
				thread.Name = "AudioPreview";
				thread.Start();
			}
		}

		private static void PlayOnce(SoundPlayer once, int mine)
		{
			try
			{
				once.PlaySync();
			}
			catch (Exception)
			{
			}
			lock (sync)
			{
				// A later Play (or a stop) has taken over: it is not this play that stopped.
				if (mine != playing)
					return;
				player = null;
			}
			EventHandler stopped = PlaybackStopped;
			if (stopped != null)
				stopped(null, EventArgs.Empty);
		}
	}
}
