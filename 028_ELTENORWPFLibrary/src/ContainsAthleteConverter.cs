/*
 * Specialises ContainsGenericConverter for Athlete items, adding nothing of its own.
 */
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    public class ContainsAthleteConverter : ContainsGenericConverter<Athlete>
    {
    }
}
