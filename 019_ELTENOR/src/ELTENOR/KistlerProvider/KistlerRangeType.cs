/*
 * Enumerates input ranges with explicit, non-sequential values: the BIP members sit below 100 and
 * the UNI members at 100 and above.
 */
namespace ELTENOR.KistlerProvider
{
    public enum KistlerRangeType
    {
        /// <summary>
        /// There are gaps, so a value such as 5 casts to this type but matches no named member.
        /// </summary>
        rngBIP1PT25VOLTS = 3,
        rngBIP1VOLTS = 4,
        rngBIP10VOLTS = 1,
        rngBIP2PT5VOLTS = 2,
        rngBIP2VOLTS = 14,
        rngBIP5VOLTS = 0,
        rngBIPPT1VOLTS = 7,
        rngBIPPT2VOLTS = 13,
        rngBIPPT5VOLTS = 6,
        rngUNI1PT25VOLTS = 104,
        rngUNI10VOLTS = 100,
        rngUNI2PT5VOLTS = 102,
        rngUNI5VOLTS = 101
    }
}
