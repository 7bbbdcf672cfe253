using System;
using System.Collections;
using System.Drawing;
using Microsoft.Win32;
using SkinnedControls;

namespace B
{
	/// <summary>
	/// The options of the Preferences dialog, over SoftphoneSettings (registry).
	/// </summary>
	public partial class DpiHelper
	{
		public static float ScaleFactor()
		{
			// This is a public wrapper around GetScale and adds nothing to its value.
			return GetScale();
		}

		#region Personal

		/// <summary>
		/// The user name the phone logs in with (H() under its readable name).
		/// </summary>
		public static string AuthorizationUserName()
		{
			return H();
		}

		/// <summary>
		/// The name the buddy icon is kept under: the stored user name, else the account's.
		/// </summary>
		public static string UserName()
		{
			// An empty stored name counts as unset and falls back to the account's user name, so
			// the buddy icon always has a name to be kept under.
			return SoftphoneSettings.UserName.Length != 0 ? SoftphoneSettings.UserName : H();
		}

		public static string Domain()
		{
			return SoftphoneSettings.Domain;
		}

		/// <summary>
		/// The buddy-icon server's host (and path), without the scheme.
		/// </summary>
		public static string ServerAddress()
		{
			return SoftphoneSettings.ConfigServerAddress;
		}

		#endregion

		#region Application

		public static int Transparency()
		{
			return SoftphoneSettings.Transparency;
		}

		/// <summary>
		/// No range is checked here; the value goes straight to SoftphoneSettings, as with every
		/// setter in this class.
		/// </summary>
		public static void SetTransparency(int value)
		{
			SoftphoneSettings.Transparency = value;
		}

		public static Color LightColor()
		{
			return SoftphoneSettings.AlphaColor;
		}

		public static void SetLightColor(Color value)
		{
			SoftphoneSettings.AlphaColor = value;
		}

		public static bool StartHidden()
		{
			return SoftphoneSettings.StartMinimized;
		}

		public static void SetStartHidden(bool value)
		{
			SoftphoneSettings.StartMinimized = value;
		}

		public static bool AlwaysOnTop()
		{
			return SoftphoneSettings.AlwaysOnTop;
		}

		public static void SetAlwaysOnTop(bool value)
		{
			SoftphoneSettings.AlwaysOnTop = value;
		}

		/// <summary>
		/// Kept as the program's value under the HKCU Run key.
		/// </summary>
		public static bool LaunchAtStartup()
		{
			return SoftphoneSettings.RunOnStart;
		}

		public static void SetLaunchAtStartup(bool value)
		{
			SoftphoneSettings.RunOnStart = value;
		}

		public static int SpeakerDevice()
		{
			return SoftphoneSettings.SpeakerAudioDeviceId;
		}

		public static void SetSpeakerDevice(int value)
		{
			SoftphoneSettings.SpeakerAudioDeviceId = value;
		}

		public static int MicrophoneDevice()
		{
			return SoftphoneSettings.MicrophoneAudioDeviceId;
		}

		public static void SetMicrophoneDevice(int value)
		{
			SoftphoneSettings.MicrophoneAudioDeviceId = value;
		}

		public static int RingingDevice()
		{
			return SoftphoneSettings.RingAudioDeviceId;
		}

		public static void SetRingingDevice(int value)
		{
			SoftphoneSettings.RingAudioDeviceId = value;
		}

		public static string RingTonePath()
		{
			return SoftphoneSettings.RingTonePath;
		}

		public static void SetRingTonePath(string value)
		{
			SoftphoneSettings.RingTonePath = value;
		}

		#endregion

		#region Audio

		public static int HoldInJitter()
		{
			return SoftphoneSettings.HoldInJitterBufferInMilliseconds;
		}

		/// <summary>
		/// The audio tuning values are stored unchecked and independently, so nothing here keeps
		/// them consistent with one another.
		/// </summary>
		public static void SetHoldInJitter(int value)
		{
			SoftphoneSettings.HoldInJitterBufferInMilliseconds = value;
		}

		public static int PlayPanicShorten()
		{
			return SoftphoneSettings.PlayPanicShortenWhenAudioOkayFor;
		}

		public static void SetPlayPanicShorten(int value)
		{
			SoftphoneSettings.PlayPanicShortenWhenAudioOkayFor = value;
		}

		public static int PlayIncreasePanic()
		{
			return SoftphoneSettings.PlayIncreasePanicWhenSamplesBelow;
		}

		public static void SetPlayIncreasePanic(int value)
		{
			SoftphoneSettings.PlayIncreasePanicWhenSamplesBelow = value;
		}

		public static int PlayFill()
		{
			return SoftphoneSettings.PlayPanicFillWhenBufferSamplesBelow;
		}

		public static void SetPlayFill(int value)
		{
			SoftphoneSettings.PlayPanicFillWhenBufferSamplesBelow = value;
		}

		public static int PlayIdealBuffer()
		{
			return SoftphoneSettings.PlayIdealBufferSamplesFill;
		}

		public static void SetPlayIdealBuffer(int value)
		{
			SoftphoneSettings.PlayIdealBufferSamplesFill = value;
		}

		public static bool TransmitSilence()
		{
			return SoftphoneSettings.TransmitSilence;
		}

		public static void SetTransmitSilence(bool value)
		{
			SoftphoneSettings.TransmitSilence = value;
		}

		public static int MicrophoneSilence()
		{
			return SoftphoneSettings.MicrophoneSilenceDetectionLevel;
		}

		public static void SetMicrophoneSilence(int value)
		{
			SoftphoneSettings.MicrophoneSilenceDetectionLevel = value;
		}

		public static int SpeakerSilence()
		{
			return SoftphoneSettings.SpeakerSilenceDetectionLevel;
		}

		public static void SetSpeakerSilence(int value)
		{
			SoftphoneSettings.SpeakerSilenceDetectionLevel = value;
		}

		public static int KeepTransmitting()
		{
			return SoftphoneSettings.SilenceUntilStopTransmitting;
		}

		public static void SetKeepTransmitting(int value)
		{
			SoftphoneSettings.SilenceUntilStopTransmitting = value;
		}

		public static bool UseSpeakerAgc()
		{
			return SoftphoneSettings.UseSpeakerAgc;
		}

		public static void SetUseSpeakerAgc(bool value)
		{
			SoftphoneSettings.UseSpeakerAgc = value;
		}

		public static bool UseMicrophoneAgc()
		{
			return SoftphoneSettings.UseMicrophoneAgc;
		}

		public static void SetUseMicrophoneAgc(bool value)
		{
			SoftphoneSettings.UseMicrophoneAgc = value;
		}

		public static double SpeakerAgcLevel()
		{
			return SoftphoneSettings.SpeakerAgcLevel;
		}

		public static void SetSpeakerAgcLevel(double value)
		{
			SoftphoneSettings.SpeakerAgcLevel = value;
		}

		public static double MicrophoneAgcLevel()
		{
			return SoftphoneSettings.MicrophoneAgcLevel;
		}

		public static void SetMicrophoneAgcLevel(double value)
		{
			SoftphoneSettings.MicrophoneAgcLevel = value;
		}

		#endregion

		#region SIP capture

		/// <summary>
		/// The SIP capture is the engine's trace (the switch -debugsip turns it on at start).
		/// </summary>
		public static bool SipCapture()
		{
			return SoftphoneSettings.IsTraceEnabled;
		}

		public static void SetSipCapture(bool value)
		{
			SoftphoneSettings.IsTraceEnabled = value;
		}

		/// <summary>
		/// The program's settings as they stand in its registry key, by name, for a capture
		/// report (Sip.SettingsSaver). Binary values (the encrypted password) are left out.
		/// </summary>
		public static SortedList Settings()
		{
			// A SortedList keeps the settings ordered by name, so the report lists them in a
			// stable order whatever order the registry returns them in.
			SortedList settings = new SortedList();
			// The key is opened read-only and closed by the using block before the list is
			// returned. A missing key gives null rather than an exception, so the report then gets
			// an empty list.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SoftphoneSettings.RegistryKeyPath))
			{
				if (key == null)
					return settings;
				foreach (string name in key.GetValueNames())
				{
					object value = key.GetValue(name);
					// Only byte arrays are dropped; other kinds pass through as GetValue gives
					// them, DWORDs as int and strings as string. Registry value names are unique
					// within a key, and the indexer overwrites rather than throwing on a repeat,
					// so no entry is lost or rejected.
					if (!(value is byte[]))
						settings[name] = value;
				}
			}
			return settings;
		}

		#endregion
	}
}
