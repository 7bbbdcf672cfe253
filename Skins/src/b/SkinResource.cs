namespace b
{
	/// <summary>
	/// The pictures and sounds a skin hands out; each value is the program's Bindings.Sequence
	/// value it is asked by.
	/// </summary>
	public enum SkinResource
	{
		SoundAbout = 0,
		SoundBye = 1,
		SoundConnected = 2,
		SoundControl = 3,
		SoundDialing = 4,
		SoundFailed = 5,
		SoundInCall = 6,
		SoundRemote = 7,
		SoundRing = 8,
		BitmapBackground = 9,
		SoundStatusOn = 10,
		SoundStatusOff = 18,
		SoundTest = 19,
		SplashScreen = 20,
		AboutBitmap = 21,
		AboutBitmap1 = 22,
		AboutBitmap2 = 23,
		BitmapSystrayMenu = 24,
		BitmapTrayIcons = 25,
		BitmapSpeaker = 26,
		BitmapMicrophone = 27,
		BitmapTelephoneAndHandset = 30,
	}

	/// <summary>
	/// The addresses a skin hands out; each value is the program's Appearance.Rank value it is
	/// asked by.
	/// </summary>
	public enum UrlKey
	{
		GetWebsite = 1,
		GetSoftPhone = 2,
		GetSoftPhonePromotion = 3,
		PostNewMessage = 4,
		GetNewMessageCount = 5,
	}
}
