using System.Runtime.CompilerServices;

namespace ELTENOR.Model
{
    // Enumerator and corresponging values, must not be changed
    // (or at least not reused for another purpose)
    // because their values are stored in the database

    public enum Gender
    {
        /// <summary>
        /// Values are stored in the database; 9 is set apart from 0 to tell not applicable from not
        /// known.
        /// </summary>
        NotKnown = 0,
        Male = 1,
        Female = 2,
        NotApplicable = 9
    }
}
