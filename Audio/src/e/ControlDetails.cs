using Audio.Controls;

namespace e
{
    /// <summary>
    /// One control of a mixer line (volume, mute, gain) as Mixer.GetControls and GetSourceControls
    /// return it: the MIXERCONTROL fields dwControlID, szName and the bounds. Flags carries the
    /// component type of the line the control belongs to (ControlFlags' values are the mixer's
    /// MIXERLINE_COMPONENTTYPE_DST_* 0-8 and SRC_* 4096-4106).
    /// </summary>
    public class ControlDetails
    {
        public ControlFlags Flags { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public string Name { get; set; }

        public uint ControlId { get; set; }

        public override string ToString()
        {
            return this.Name ?? "";
        }
    }
}
