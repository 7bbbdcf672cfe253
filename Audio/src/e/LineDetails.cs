namespace e
{
    /// <summary>
    /// One mixer line (a destination such as the speakers, or a source such as the wave output or
    /// the microphone) as Mixer.GetSources, GetDestinations and GetSourceChannels return it. The
    /// fields are those of the multimedia mixer's MIXERLINE: dwLineID, szName, cChannels, cControls.
    /// </summary>
    public class LineDetails
    {
        /// <summary>The line id that Mixer.SetLineVolume, GetLineVolume, SetLineGain and GetLineLevel take.</summary>
        public uint LineId { get; set; }

        public string Name { get; set; }

        public int Channels { get; set; }

        public int ControlCount { get; set; }

        public override string ToString()
        {
            return this.Name ?? "";
        }
    }
}
