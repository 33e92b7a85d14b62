using ELTENOR.Model;


namespace ELTENOR.Client
{
    /// <summary>
    /// Client problem instance extension methods
    /// </summary>
    public static class ClientProblemExtensions
    {

        /// <summary>
        /// problem is matchable, e.g. can match to another problem
        /// </summary>
        public static bool IsMatchable(this IClientProblem self)
        {
            return self != null &&
                    self.IsIndividual &&
                   (self.LocalId != null || self.MasterId != null);
        }

        /// <summary>
        /// problem matches another problem
        /// </summary>
        public static bool IsMatch(this IClientProblem self, IClientProblem other)
        {
            if (self == null || !self.IsIndividual)
                return false;

            if (other == null || !other.IsIndividual)
                return false;

            // Matching either id is enough; a null id on self never matches, even when other's id
            // is also null.
            if ((self.LocalId != null) &&
                (self.LocalId == other.LocalId))
                return true;

            if ((self.MasterId != null) &&
                (self.MasterId == other.MasterId))
                return true;

            return false;
        }
    }
}
