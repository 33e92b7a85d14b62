/*
 * Selects which aggregate statistic is applied; values are implicit, starting with Max as zero.
 */
namespace ELTENOR.Model
{
    public enum AggregateFunction
    {
        Max,
        Min,
        Mean,
        StdDev,
        CoV,
    }
}
