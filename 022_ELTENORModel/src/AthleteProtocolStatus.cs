/*
 * Three completion states, implicitly numbered from Empty as zero to Complete as two.
 */
namespace ELTENOR.Model
{
    public enum AthleteProtocolStatus
    {
        Empty,
        Incomplete,
        Complete
    }
}
