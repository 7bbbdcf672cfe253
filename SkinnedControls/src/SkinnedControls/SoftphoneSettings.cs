/*
 * Keeps softphone settings as static properties on a class that cannot be instantiated. Some
 * values live only in static fields for the running process. Most are stored as values under the
 * current user's registry key named by RegistryKeyPath: they are read through LoadParam and
 * written through SaveParam, or removed through DeleteParam. The first read of a missing value
 * normally writes its default back, so defaults become stored values. Audio and call setters push
 * the new value to AudioEngine before storing it, and the password passes through a cipher and a
 * scramble step in both directions.
 */
namespace SkinnedControls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Appearance;
    using Bindings;
    using Rendering;
    using AllaVik.Skins;

    [Author("Sam Example")]
    public partial class SoftphoneSettings
    {
        #region Constants

        /// <summary>
        /// Subkey of HKEY_CURRENT_USER that every LoadParam, SaveParam and DeleteParam call opens,
        /// creating it first if it is absent.
        /// </summary>
        public const string RegistryKeyPath = @"Software\Dalsabex\SoftPhone";
        public const int ProtocolVersion = 2;
        public const int CyrillicCodePage = 1251;
        /// <summary>
        /// Defaults returned, and written back, by UpgradeLevel, Revision and IsBetaVersion when
        /// their stored values are missing.
        /// </summary>
        const int DefaultUpgrade = 10;
        const int DefaultRevision = 1;
        const bool DefaultIsBetaVersion = false;
        /// <summary>
        /// Codec ids handed to AudioEngine.SetCodec by the matching enable properties in the call
        /// handling region.
        /// </summary>
        public const int G711uCodecId = 0;
        public const int G711aCodecId = 8;
        public const int G729CodecId = 18;

        #endregion

        #region Fields

        /// <summary>
        /// Prefix for every log entry this class writes, joined with a colon and the name of the
        /// failing member.
        /// </summary>
        static string component;
        /// <summary>
        /// These fields hold state for the running process only; unlike the registry-backed
        /// properties below, nothing here is persisted, so it is lost on restart.
        /// </summary>
        static bool isOfflineMode;
        static bool isRegistered;
        static bool isFirstRun;
        static ZoneKind state;
        static bool isCallActive;
        static SkinType skin;
        static float volumeScale;
        static string serialNumber;
        static bool isMinimizedOnLaunch;
        static bool isTraceEnabled;
        static bool isQueueReset;
        static Queue syslogBuffer;
        static byte[] cachedKeyBytes;
        static string sessionToken;
        static bool isInitialized;

        #endregion

        /// <summary>
        /// Private so the class cannot be created; every member is static and reached through the
        /// type.
        /// </summary>
        private SoftphoneSettings()
        {
        }

        #region In-memory properties

        public static byte[] CachedKeyBytes
        {
            get { return cachedKeyBytes; }
            set { cachedKeyBytes = value; }
        }

        public static bool IsInitialized
        {
            get { return isInitialized; }
            set { isInitialized = value; }
        }

        public static bool IsMinimizedOnLaunch
        {
            get { return isMinimizedOnLaunch; }
            set { isMinimizedOnLaunch = value; }
        }

        public static bool IsTraceEnabled
        {
            get { return isTraceEnabled; }
            set { isTraceEnabled = value; }
        }

        public static bool IsQueueReset
        {
            get { return isQueueReset; }
            // The flag keeps whatever value is assigned, but assigning true also empties the
            // buffer at once; assigning false leaves its contents in place.
            set
            {
                isQueueReset = value;
                if (isQueueReset)
                {
                    syslogBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the queue instance itself, so every caller shares and can change the same
        /// buffer.
        /// </summary>
        public static Queue SyslogBuffer
        {
            get { return syslogBuffer; }
        }

        /// <summary>
        /// No setter here, so the field can only be assigned from inside the class.
        /// </summary>
        public static string SerialNumber
        {
            get { return serialNumber; }
        }

        public static float VolumeScale
        {
            get { return volumeScale; }
            set { volumeScale = value; }
        }

        public static bool IsCallActive
        {
            get { return isCallActive; }
            set { isCallActive = value; }
        }

        public static bool IsRegistered
        {
            get { return isRegistered; }
            set { isRegistered = value; }
        }

        public static SkinType Skin
        {
            get { return skin; }
            set { skin = value; }
        }

        public static bool IsOfflineMode
        {
            get { return isOfflineMode; }
            set { isOfflineMode = value; }
        }

        public static string SessionToken
        {
            get { return sessionToken; }
            set { sessionToken = value; }
        }

        public static bool IsFirstRun
        {
            get { return isFirstRun; }
            set { isFirstRun = value; }
        }

        public static ZoneKind State
        {
            get { return state; }
            set { state = value; }
        }

        #endregion

        #region Server addresses

        /// <summary>
        /// These server address getters fall back to a string from SkinRenderer.GetDefault(), and
        /// LoadParam stores that fallback on the first read. Later changes to the renderer's
        /// defaults therefore do not reach a value that has already been written.
        /// </summary>
        public static string ConfigServerAddress
        {
            get { return (string)LoadParam("general:ConfigServerAddress", SkinRenderer.GetDefault().GetString(Rank.Rank2)); }
            set { SaveParam("general:ConfigServerAddress", value); }
        }

        public static string RegisterAddress
        {
            get { return (string)LoadParam("general:RegisterAddress", SkinRenderer.GetDefault().GetString(Rank.Rank3)); }
            set { SaveParam("general:RegisterAddress", value); }
        }

        public static string SendMessageAddress
        {
            get { return (string)LoadParam("general:SendMessageAddress", SkinRenderer.GetDefault().GetString(Rank.Rank4)); }
            set { SaveParam("general:SendMessageAddress", value); }
        }

        public static string AllowVoiceDepositAddress
        {
            get { return (string)LoadParam("general:AllowVoiceDepositAddress", SkinRenderer.GetDefault().GetString(Rank.Rank5)); }
            set { SaveParam("general:AllowVoiceDepositAddress", value); }
        }

        public static string UpdateAddress
        {
            // The empty default is written to the registry the first time this value is read.
            get { return (string)LoadParam("general:UpdateAddress", ""); }
            set { SaveParam("general:UpdateAddress", value); }
        }

        public static string UpdateName
        {
            get { return (string)LoadParam("general:UpdateName", ""); }
            set { SaveParam("general:UpdateName", value); }
        }

        public static string ResourcesAddress
        {
            get { return (string)LoadParam("general:ResourcesAddress", ""); }
            set { SaveParam("general:ResourcesAddress", value); }
        }

        public static string UpgradePlan
        {
            get { return (string)LoadParam("general:UpgradePlan", ""); }
            set { SaveParam("general:UpgradePlan", value); }
        }

        #endregion

        #region Application

        public static Color AlphaColor
        {
            get
            {
                // The stored int becomes a colour whose alpha is then forced to 255. Any alpha
                // saved by the setter, or missing from the default, is therefore ignored on read.
                return Color.FromArgb(255, Color.FromArgb((int)LoadParam("settings:AlphaColor", 0x2A7A41)));
            }
            set
            {
                // ToArgb includes the alpha byte, so an opaque colour is stored as a negative int.
                SaveParam("settings:AlphaColor", value.ToArgb());
            }
        }

        public static int UpgradeLevel
        {
            // Stored as a DWORD; when it is missing, the constant default is returned and also
            // written back.
            get { return (int)LoadParam("general:Upgrade", DefaultUpgrade); }
            set { SaveParam("general:Upgrade", value); }
        }

        public static int Revision
        {
            get { return (int)LoadParam("general:Revision", DefaultRevision); }
            set { SaveParam("general:Revision", value); }
        }

        public static bool IsBetaVersion
        {
            // LoadParam converts the result to bool because the default is a bool. SetValue stores
            // a bool as its text form, which Convert.ToBoolean reads back.
            get { return (bool)LoadParam("general:IsBetaVersion", DefaultIsBetaVersion); }
            set { SaveParam("general:IsBetaVersion", value); }
        }

        public static bool ShowUpdateNotification
        {
            // The default true is a bool, so it is stored as text; Convert.ToBoolean also accepts
            // a 0 or 1 DWORD if one is stored.
            get { return Convert.ToBoolean(LoadParam("general:ShowUpdateNotification", true)); }
            set { SaveParam("general:ShowUpdateNotification", value); }
        }

        public static bool IsSecureHttp
        {
            // Stored as 1 or 0 rather than as text, and Convert.ToBoolean maps any nonzero int to
            // true. The other bool settings that write value ? 1 : 0 follow the same pattern.
            get { return Convert.ToBoolean(LoadParam("settings:IsSecureHTTP", 1)); }
            set { SaveParam("settings:IsSecureHTTP", value ? 1 : 0); }
        }

        public static Point WindowPosition
        {
            get
            {
                // Loads the current skin's background image only to size the default position.
                SkinRenderer renderer = SkinRenderer.FromSkin(Skin);
                Bitmap bitmap = (Bitmap)renderer.GetImage(Sequence.Step9b);

                // The default centres the image in the primary screen's working area; for example,
                // a 400-pixel-wide image on a 1920-pixel area gives (1920 - 400) / 2 = 760.
                // LoadParam writes that default, so the position stays fixed even if the screen
                // later changes size.
                int x = (int)LoadParam("background:x",
                    (Screen.PrimaryScreen.WorkingArea.Width - bitmap.Width) / 2);

                int y = (int)LoadParam("background:y",
                    (Screen.PrimaryScreen.WorkingArea.Height - bitmap.Height) / 2);

                return new Point(x, y);
            }
            set
            {
                // X and Y are separate registry values, written one after the other.
                SaveParam("background:x", value.X);
                SaveParam("background:y", value.Y);
            }
        }

        public static bool RunOnStart
        {
            get
            {
                // Uses the per-user Windows Run key, whose entries start at sign-in. The key is
                // opened read-only here and created if absent.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                try
                {
                    // The entry counts as enabled whenever a value with this name exists, whatever
                    // path it holds.
                    return key.GetValue("Quavazo Softphone") != null ? true : false;
                }
                catch (Exception exc)
                {
                    // On failure the error is logged, the finally block closes the key and the
                    // getter falls through to false.
                    Hashing.WriteLog(component + ":GetRunOnStart", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
                }
                finally
                {
                    key.Close();
                }
                return false;
            }
            set
            {
                // Opened writable because the setter adds or removes a value in it.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                try
                {
                    // Enabling stores the path of Softphone.exe in the folder of the running
                    // executable. Disabling removes the entry, and passing false to DeleteValue
                    // means a missing entry does not throw.
                    if (value)
                        key.SetValue("Quavazo Softphone", Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Softphone.exe"));
                    else
                        key.DeleteValue("Quavazo Softphone", false);
                }
                catch (Exception exc)
                {
                    Hashing.WriteLog(component + ":SetRunOnStart", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
                }
                finally
                {
                    key.Close();
                }
            }
        }

        public static int TotalLines
        {
            // Default of 2 lines, written back on first read like the other defaults.
            get { return (int)LoadParam("settings:TotalLines", 2); }
            set { SaveParam("settings:TotalLines", value); }
        }

        public static bool AlwaysOnTop
        {
            get { return Convert.ToBoolean(LoadParam("settings:AlwaysOnTop", 0)); }
            set { SaveParam("settings:AlwaysOnTop", value ? 1 : 0); }
        }

        public static bool StartMinimized
        {
            get { return Convert.ToBoolean(LoadParam("settings:StartMinimized", 0)); }
            set { SaveParam("settings:StartMinimized", value ? 1 : 0); }
        }

        public static int Transparency
        {
            get { return (int)LoadParam("settings:Transparency", 0); }
            set { SaveParam("settings:Transparency", value); }
        }

        #endregion

        #region Account

        public static string DisplayName
        {
            get { return (string)LoadParam("general:DisplayName", ""); }
            set { SaveParam("general:DisplayName", value); }
        }

        public static bool IsPasswordValid
        {
            get
            {
                // Only the length is checked: a decrypted password of 40 or more characters is
                // rejected, so 39 characters passes and 40 fails. Each call reads and decrypts the
                // stored value afresh through Password.
                if (Password.Length >= 40)
                {
                    return false;
                }
                return true;
            }
        }

        public static string Password
        {
            get
            {
                // Locks on the type object so that reads and writes of the password cannot
                // interleave within the process.
                lock (typeof(SoftphoneSettings))
                {
                    try
                    {
                        // A missing value defaults to an empty byte array, which LoadParam also
                        // writes to the registry.
                        byte[] buffer = (byte[])LoadParam("general:PasswordEx", new byte[0]);
                        // Undoes the setter step by step: bytes to text with Hashing's encoding,
                        // unscramble, back to bytes, decrypt with LicenseCipher, then bytes to
                        // text again. Every step uses the same encoding as the setter, so the
                        // round trip returns the original text.
                        string scrambled = Hashing.GetEncoding().GetString(buffer);
                        string encrypted = Hashing.Unscramble(scrambled);
                        byte[] encryptedBytes = Hashing.GetEncoding().GetBytes(encrypted);
                        byte[] plainBytes = LicenseCipher.Decrypt(encryptedBytes);

                        string password = Hashing.GetEncoding().GetString(plainBytes);

                        return password;
                    }
                    catch (Exception exc)
                    {
                        // Any failure in the chain is logged, and the getter returns an empty
                        // string instead of throwing.
                        Hashing.WriteLog(component + ":GetPassword", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
                    }
                    return "";
                }
            }
            set
            {
                lock (typeof(SoftphoneSettings))
                {
                    try
                    {
                        // Reverses the getter's order: encode, encrypt, turn the cipher bytes into
                        // text, scramble, encode again, and store the result as a binary value.
                        byte[] plainBytes = Hashing.GetEncoding().GetBytes(value);
                        byte[] encryptedBytes = LicenseCipher.Encrypt(plainBytes);
                        string encrypted = Hashing.GetEncoding().GetString(encryptedBytes);
                        string scrambled = Hashing.Scramble(encrypted);
                        byte[] buffer = Hashing.GetEncoding().GetBytes(scrambled);

                        SaveParam("general:PasswordEx", buffer);

                        // Also records the first ten characters, or the whole value if shorter, in
                        // LastRunHash, using the same cut as ShortPassword. This runs only if none
                        // of the encoding, encryption and scrambling steps threw.
                        if (value.Length <= 10)
                            LastRunHash = value;
                        else
                            LastRunHash = value.Substring(0, 10);
                    }
                    catch (Exception exc)
                    {
                        Hashing.WriteLog(component + ":SetPassword", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
                    }
                }
            }
        }

        public static string Hash
        {
            get { return (string)LoadParam("general:Hash", ""); }
            set { SaveParam("general:Hash", value); }
        }

        public static string ShortPassword
        {
            get
            {
                // Decrypts the full stored password on every call and returns its first ten
                // characters; a 14-character password yields 10 characters, and a failed
                // decryption yields an empty string.
                string key = Password;
                if (key.Length <= 10)
                    return key;
                else
                    return key.Substring(0, 10);
            }
        }

        public static string AuthorizationUsername
        {
            get { return (string)LoadParam("general:AuthorizationUsernameEx", ""); }
            set { SaveParam("general:AuthorizationUsernameEx", value); }
        }

        public static string UserName
        {
            get { return (string)LoadParam("general:UserName", ""); }
            set { SaveParam("general:UserName", value); }
        }

        public static string Domain
        {
            get { return (string)LoadParam("general:DomainEx", ""); }
            set { SaveParam("general:DomainEx", value); }
        }

        public static string ForwardTo
        {
            get { return (string)LoadParam("general:ForwardTo", ""); }
            set { SaveParam("general:ForwardTo", value); }
        }

        public static bool ProxyServerEnabled
        {
            // Defaults to enabled, stored as 1 on first read.
            get { return Convert.ToBoolean(LoadParam("general:ProxyServerEnabled", 1)); }
            set { SaveParam("general:ProxyServerEnabled", value ? 1 : 0); }
        }

        public static string ProxyServer
        {
            get { return (string)LoadParam("general:ProxyServer", ""); }
            set { SaveParam("general:ProxyServer", value); }
        }

        public static string OutboundSipProxy
        {
            get { return (string)LoadParam("general:OutboundSIPProxy", ""); }
            set { SaveParam("general:OutboundSIPProxy", value); }
        }

        public static string ProxyMode
        {
            // The default is a tagged string stored as text rather than a number.
            get { return (string)LoadParam("general:ProxyMode", "proxy_mode:Normal"); }
            set { SaveParam("general:ProxyMode", value); }
        }

        public static bool UseInternalIp
        {
            get { return Convert.ToBoolean(LoadParam("general:UseInternalIP", 0)); }
            set { SaveParam("general:UseInternalIP", value ? 1 : 0); }
        }

        public static bool UseVoicemail
        {
            get { return Convert.ToBoolean(LoadParam("general:UseVoicemail", 0)); }
            set { SaveParam("general:UseVoicemail", value ? 1 : 0); }
        }

        public static string VoiceMailServer
        {
            get { return (string)LoadParam("general:VoiceMailServer", ""); }
            set { SaveParam("general:VoiceMailServer", value); }
        }

        #endregion

        #region Call handling

        public static bool AutoAnswerEnabled
        {
            get { return Convert.ToBoolean(LoadParam("settings:AutoAnswerEnabled", 0)); }
            set
            {
                // Unlike the account setters, which only store values, these setters apply the
                // value to AudioEngine first and then persist it. If storing fails, the engine
                // keeps the new value and the failure is only logged.
                AudioEngine.SetAutoAnswer(value);
                SaveParam("settings:AutoAnswerEnabled", value ? 1 : 0);
            }
        }

        public static bool G711uEnabled
        {
            // Each codec defaults to enabled and is switched on the engine by its id before the
            // flag is saved.
            get { return Convert.ToBoolean(LoadParam("g711u:Enabled", 1)); }
            set
            {
                AudioEngine.SetCodec(G711uCodecId, value);
                SaveParam("g711u:Enabled", value ? 1 : 0);
            }
        }

        public static bool G711aEnabled
        {
            get { return Convert.ToBoolean(LoadParam("g711a:Enabled", 1)); }
            set
            {
                AudioEngine.SetCodec(G711aCodecId, value);
                SaveParam("g711a:Enabled", value ? 1 : 0);
            }
        }

        public static bool G729Enabled
        {
            get { return Convert.ToBoolean(LoadParam("g729:Enabled", 1)); }
            set
            {
                AudioEngine.SetCodec(G729CodecId, value);
                SaveParam("g729:Enabled", value ? 1 : 0);
            }
        }

        public static bool DndEnabled
        {
            get { return Convert.ToBoolean(LoadParam("settings:DNDEnabled", 0)); }
            set
            {
                AudioEngine.SetDnd(value);
                SaveParam("settings:DNDEnabled", value ? 1 : 0);
            }
        }

        #endregion

        #region Audio

        public static int MicrophoneLevel
        {
            // Levels default to 100 and are applied to AudioEngine before being stored.
            get { return (int)LoadParam("settings:MicrophoneLevel", 100); }
            set
            {
                AudioEngine.SetMicrophoneLevel(value);
                SaveParam("settings:MicrophoneLevel", value);
            }
        }

        public static int SpeakerLevel
        {
            get { return (int)LoadParam("settings:SpeakerLevel", 100); }
            set
            {
                AudioEngine.SetSpeakerLevel(value);
                SaveParam("settings:SpeakerLevel", value);
            }
        }

        public static int SilenceDetectionLevel
        {
            // Shares its registry value with MicrophoneSilenceDetectionLevel. Whichever getter
            // first finds the value missing stores its own default, 100 here or 75 there, and both
            // return that stored number afterwards.
            get { return (int)LoadParam("settings:SilenceDetectionLevel", 100); }
            set { SaveParam("settings:SilenceDetectionLevel", value); }
        }

        public static int HoldInJitterBufferInMilliseconds
        {
            // The jitter buffer and playback thresholds from here on are only stored; none of
            // their setters notifies AudioEngine.
            get { return (int)LoadParam("settings:HoldInJitterBufferInMilliseconds", 100); }
            set { SaveParam("settings:HoldInJitterBufferInMilliseconds", value); }
        }

        public static int PlayPanicShortenWhenAudioOkayFor
        {
            get { return (int)LoadParam("settings:PlayPanicShortenWhenAudioOkayFor", 15000); }
            set { SaveParam("settings:PlayPanicShortenWhenAudioOkayFor", value); }
        }

        public static int PlayIncreasePanicWhenSamplesBelow
        {
            get { return (int)LoadParam("settings:PlayIncreasePanicWhenSamplesBelow", 90); }
            set { SaveParam("settings:PlayIncreasePanicWhenSamplesBelow", value); }
        }

        public static int PlayPanicFillWhenBufferSamplesBelow
        {
            get { return (int)LoadParam("settings:PlayPanicFillWhenBufferSamplesBelow", 250); }
            set { SaveParam("settings:PlayPanicFillWhenBufferSamplesBelow", value); }
        }

        public static int PlayIdealBufferSamplesFill
        {
            get { return (int)LoadParam("settings:PlayIdealBufferSamplesFill", 400); }
            set { SaveParam("settings:PlayIdealBufferSamplesFill", value); }
        }

        public static bool TransmitSilence
        {
            get { return Convert.ToBoolean(LoadParam("settings:TransmitSilence", 0)); }
            set { SaveParam("settings:TransmitSilence", value ? 1 : 0); }
        }

        public static int MicrophoneSilenceDetectionLevel
        {
            // Reads the same registry value as SilenceDetectionLevel, but this setter also passes
            // the threshold to AudioEngine.SetSilenceThreshold.
            get { return (int)LoadParam("settings:SilenceDetectionLevel", 75); }
            set
            {
                AudioEngine.SetSilenceThreshold(value);
                SaveParam("settings:SilenceDetectionLevel", value);
            }
        }

        public static int SpeakerSilenceDetectionLevel
        {
            get { return (int)LoadParam("settings:SpeakerSilenceDetectionLevel", 75); }
            set { SaveParam("settings:SpeakerSilenceDetectionLevel", value); }
        }

        public static int SilenceUntilStopTransmitting
        {
            // The registry value name carries a Threshold prefix that the property name drops.
            get { return (int)LoadParam("settings:ThresholdSilenceUntilStopTransmitting", 750); }
            set { SaveParam("settings:ThresholdSilenceUntilStopTransmitting", value); }
        }

        public static bool UseSpeakerAgc
        {
            get { return Convert.ToBoolean(LoadParam("settings:UseSpeakerAGC", 0)); }
            set { SaveParam("settings:UseSpeakerAGC", value ? 1 : 0); }
        }

        public static bool UseMicrophoneAgc
        {
            get { return Convert.ToBoolean(LoadParam("settings:UseMicrophoneAGC", 0)); }
            set { SaveParam("settings:UseMicrophoneAGC", value ? 1 : 0); }
        }

        public static double SpeakerAgcLevel
        {
            get { return Convert.ToDouble(LoadParam("settings:SpeakerAGCLevel", (0.8).ToString())); }
            set { SaveParam("settings:SpeakerAGCLevel", value.ToString()); }
        }

        public static double MicrophoneAgcLevel
        {
            get { return Convert.ToDouble(LoadParam("settings:MicrophoneAGCLevel", (0.8).ToString())); }
            set { SaveParam("settings:MicrophoneAGCLevel", value.ToString()); }
        }

        public static int SpeakerAudioDeviceId
        {
            // A default of -1 triggers the special case in LoadParam: -1 is returned and nothing
            // is written, so an unset device stays absent from the registry.
            get { return (int)LoadParam("settings:SpeakerAudioDeviceID", -1); }
            set
            {
                // Setting -1 deletes the stored value instead of writing it, matching how the
                // getter treats -1.
                if (value != -1)
                {
                    SaveParam("settings:SpeakerAudioDeviceID", value);
                }
                else
                {
                    DeleteParam("settings:SpeakerAudioDeviceID");
                }
            }
        }

        public static int MicrophoneAudioDeviceId
        {
            get { return (int)LoadParam("settings:MicrophoneAudioDeviceID", -1); }
            set
            {
                if (value != -1)
                {
                    SaveParam("settings:MicrophoneAudioDeviceID", value);
                }
                else
                {
                    DeleteParam("settings:MicrophoneAudioDeviceID");
                }
            }
        }

        public static int RingAudioDeviceId
        {
            // The default is -3 rather than -1, so LoadParam's shortcut does not apply. A missing
            // value makes the getter write -3, even though the setter deletes the value when given
            // -3.
            get { return (int)LoadParam("settings:RingAudioDeviceID", -3); }
            set
            {
                if (value != -3)
                {
                    SaveParam("settings:RingAudioDeviceID", value);
                }
                else
                {
                    DeleteParam("settings:RingAudioDeviceID");
                }
            }
        }

        public static string RingTonePath
        {
            get { return (string)LoadParam("settings:RingTonePath", ""); }
            set
            {
                // Empty or whitespace-only paths remove the value, after which the next read
                // writes an empty string back. Any other path is stored untrimmed.
                if (value.Trim().Length != 0)
                {
                    SaveParam("settings:RingTonePath", value);
                }
                else
                {
                    DeleteParam("settings:RingTonePath");
                }
            }
        }

        #endregion

        #region Registry access

        private static object LoadParam(string param, object defaultValue)
        {
            // This short form always writes a missing value's default back.
            return LoadParam(param, defaultValue, true);
        }

        private static object LoadParam(string param, object defaultValue, bool writeIfMissing)
        {
            // Starts as null, so a failure before any read makes the method return null.
            object result = null;
            // Opened writable because a missing value may be written or deleted during this read.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            }
            try
            {
                // A value named with a trailing underscore takes priority over the plain one and
                // is returned as stored, skipping the bool conversion below. For example, if both
                // settings:AlwaysOnTop_ and settings:AlwaysOnTop exist, the first one wins.
                result = key.GetValue(param + "_", null);
                if (result != null)
                {
                    return result;
                }

                result = key.GetValue(param, null);

                // An int default of -1 means "not set". The absent plain value is deleted, which
                // is a no-op because of the false argument, and -1 is returned without writing a
                // default.
                if (result == null && defaultValue is int && ((int)defaultValue) == -1)
                {
                    key.DeleteValue(param, false);
                    return -1;
                }
                if (result == null)
                {
                    // Writes the default through SaveParam, which opens its own key handle, then
                    // reads it back through this handle. If that write failed, GetValue still
                    // returns defaultValue.
                    if (writeIfMissing)
                        SaveParam(param, defaultValue);

                    result = key.GetValue(param, defaultValue);
                }
                // When the default is a bool, the result is forced to bool, turning stored text
                // such as True, or a 0 or 1 DWORD, into a bool.
                if (defaultValue != null && defaultValue.GetType() == typeof(bool))
                {
                    result = Convert.ToBoolean(result);
                }
                key.Close();
            }
            catch (Exception exc)
            {
                // Errors are logged, and whatever result held at that moment is returned.
                Hashing.WriteLog(component + ":LoadParam", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
            }
            finally
            {
                key.Close();
            }
            return result;
        }

        private static void SaveParam(string param, object value)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            }
            try
            {
                // SetValue picks the registry type from the value: an int becomes a DWORD, a
                // string becomes text, a byte array becomes binary, and other types are stored as
                // their ToString text.
                key.SetValue(param, value);
                key.Close();
            }
            catch (Exception exc)
            {
                // Write failures are only logged, so callers cannot tell that a value was not
                // stored.
                Hashing.WriteLog(component + ":SaveParam", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
            }
        }

        private static void DeleteParam(string param)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            }
            try
            {
                // Passing false makes a missing value not an error, so deleting an absent setting
                // does nothing.
                key.DeleteValue(param, false);
                key.Close();
            }
            catch (Exception exc)
            {
                Hashing.WriteLog(component + ":DeleteParam", exc.Message + "\r\n" + exc.Source + "\r\n" + exc.StackTrace, true);
            }
        }

        #endregion
    }
}
