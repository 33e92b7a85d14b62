namespace ELTENOR.Model
{
    // NOTE:
    // This settings must be unique in complete system
    // because they are stored in database as 'tinyint'

    public enum AttributeScope : byte
    {
        /// <summary>
        /// Values are stored as a tinyint, so existing numbers must not be reused; Athlete is 1 and
        /// Test is 2 by implicit numbering.
        /// </summary>
        None = 0,

        // For person entity (i.e. Athlete)
        Athlete,

        // For test or recording entity
        Test
    }
}
