/*
 * Reuses every setting of JumpTypeSLISOT under the identifier SLSTICR and its own resource name,
 * and sets auto-detect to false.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
    public class JumpTypeSLSTICR : JumpTypeSLISOT
    {
        public new const string TYPE_ID = "SLSTICR";
        
        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_SLSTICR; } }

       /// <summary>
       /// Set to false here whatever JumpTypeSLISOT returns.
       /// </summary>
       public override bool SupportsAutoDetect => false;

        public JumpTypeSLSTICR()
            : base()
        {
        }
    }
}
