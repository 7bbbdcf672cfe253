using Xunit;

namespace Softphone.Tests.Audio
{
    /// <summary>
    /// The audio stand-in's devices are shared by the whole process (as a sound card is), so the
    /// tests that use them run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AudioStandInCollection
    {
        public const string Name = "Audio stand-in";
    }
}
