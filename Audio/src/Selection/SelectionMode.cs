/*
 * Names the integer modes copied between WaveInfo and native device records.
 */
namespace Audio.Selection
{
    public enum SelectionMode
    {
        Mode2 = 2,
        Mode1 = 1,
        Mode0 = 0
    }
}
