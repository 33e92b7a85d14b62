/*
 * Accepts only the four recognised Gender values (NotKnown, Male, Female and NotApplicable);
 * anything else, such as a cast integer, fails.
 */
using System;

namespace ELTENOR.Model
{
    public static class GenderExtensions
    {
        public static Boolean IsValidGender(this Gender gender)
        {
            return gender == Gender.NotKnown
                || gender == Gender.Male
                || gender == Gender.Female
                || gender == Gender.NotApplicable;
        }

    }
}
