/*
 * Matches JumpTypeQSB in every setting, parameter and result; only the identifier TSB and the
 * resource name differ.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    public class JumpTypeTSB : JumpTypeQSB
    {
        public new const string TYPE_ID = "TSB";

        public JumpTypeTSB()
        {
        }

        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_TSB; } }
    }
}
