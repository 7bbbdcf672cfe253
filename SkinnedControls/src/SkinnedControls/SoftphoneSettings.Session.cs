namespace SkinnedControls
{
    using AllaVik.Skins;

    public partial class SoftphoneSettings
    {
        static string lastRunHash;

        /// <summary>
        /// The program's skin is Quavazo (Quavazo.dll beside the executable).
        /// </summary>
        static SoftphoneSettings()
        {
            skin = SkinType.Quavazo;
        }

        /// <summary>
        /// The first 10 characters of the password last set in this session.
        /// </summary>
        public static string LastRunHash
        {
            get { return lastRunHash; }
            set { lastRunHash = value; }
        }
    }
}
