/*
 * Represents a hidden test type with identifier ERROR, display name "Not Set" and class Other. It
 * allows both limbs as well as left and right, and reports no results.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
    public class JumpTypeUnknown : JumpType
    {
        public new const string TYPE_ID = "ERROR";


        /// <summary>
        /// An empty array rather than null, so callers can enumerate SupportedResults without a
        /// null check.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS = new Result[]
        {
        };

        public JumpTypeUnknown()
            : base(possibleLimbs: PossibleLimbs.BothLeftRight)
        {
        }

        public override string TypeId { get { return TYPE_ID; } }
        
        /// <summary>
        /// A literal string, not a resource lookup, so this name is not localised.
        /// </summary>
        public override string TypeName { get { return "Not Set"; } }

        public override TestClass TestClass => TestClass.Other;

        public override bool IsHidden => true;

        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;
    }
}
