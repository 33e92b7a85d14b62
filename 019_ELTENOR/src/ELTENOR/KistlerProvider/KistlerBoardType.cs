/*
 * Enumerates board kinds; without explicit values, the members are 0, 1 and 2 in declaration
 * order.
 */
namespace ELTENOR.KistlerProvider
{
    public enum KistlerBoardType
    {
        brdKistler5691A1,
        brdKistler5695A1,
        brdMCC1602_16
    }
}
