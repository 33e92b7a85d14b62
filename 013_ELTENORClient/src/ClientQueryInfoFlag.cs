/*
 * Bit flags choosing which details a client query includes, plus preset masks for input and result
 * queries.
 */
using System;

namespace ELTENOR.Client
{
    [Flags]
    public enum ClientQueryInfoFlag
    {
        None = 0,
        Detail = 1 << 0,
        Capital = 1 << 1,
        Input = 1 << 2,
        Result = 1 << 3,
        Single = 1 << 4,

        InputInfo = Detail,
        /// <summary>
        /// ResultInfo is 1 + 4 + 8 + 16 = 29; AllResult adds Capital for 31, and AllInput is 3.
        /// </summary>
        ResultInfo = Detail | Input | Result | Single,
        AllInput = Detail | Capital,
        AllResult = Detail | Capital | Input | Result | Single
    }

}
