namespace SkinnedControls
{
    public partial class SoftphoneSettings
    {
        static string lastRunHash;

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
