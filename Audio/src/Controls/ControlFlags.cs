/*
 * Gives names to the integers that Mixer casts from each native control's flags into
 * ControlDetails.Flags. Value4096 and Value4096Alias share one value, as do Value0 and
 * Value0Alias.
 */
namespace Audio.Controls
{
    public enum ControlFlags
    {
        Value4106 = 4106,
        Value4105 = 4105,
        Value4104 = 4104,
        Value4103 = 4103,
        Value4102 = 4102,
        Value4101 = 4101,
        Value4100 = 4100,
        Value4099 = 4099,
        Value4098 = 4098,
        Value4097 = 4097,
        Value4096 = 4096,
        /// <summary>
        /// A cast from 4096 compares equal to both names.
        /// </summary>
        Value4096Alias = 4096,
        Value8 = 8,
        Value7 = 7,
        Value6 = 6,
        Value5 = 5,
        Value4 = 4,
        Value3 = 3,
        Value2 = 2,
        Value1 = 1,
        Value0 = 0,
        Value0Alias = 0,
        ValueMinus1 = -1
    }
}
