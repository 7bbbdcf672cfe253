namespace SkinnedControls
{
    public partial class SoftphoneSettings
    {
        /// <summary>
        /// The loopback port on which the engine takes incoming calls.
        /// </summary>
        public static int IncomingCallPort
        {
            get { return (int)LoadParam("general:IncomingCallPort", 5070); }
            set { SaveParam("general:IncomingCallPort", value); }
        }
    }
}
