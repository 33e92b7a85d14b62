/*
 * Describes "LCMJ", a counter-movement jump that keeps every CMJ setting it doesn't override: it
 * requires body weight, turns auto weight off, names BAR_MASS as its jump parameter and adds
 * EFFECTIVE_BAR_MASS to CMJ's results.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
	public class JumpTypeLCMJ : JumpTypeCMJ
	{
		new public const string	TYPE_ID = "LCMJ";

		public JumpTypeLCMJ() : base()
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_LCMJ;	}
		}

		public override Result JumpParamType
		{
			get { return Result.BAR_MASS; }
		}

		public override bool RequiresBodyWeight
		{
			get { return true; }
		}

		public override bool SupportsAutoWeight
		{
			get { return false; }
		}

		public override bool SupportsAutoDetect
		{
			get { return true; }
		}
		
        public override IEnumerable<Result> SupportedResults
		{
			get { return LCMJ_SUPPORTED_RESULTS;                 }
		}

		/// <summary>
		/// Concat is lazy, so CMJ's array is read on each enumeration and EFFECTIVE_BAR_MASS always
		/// comes last.
		/// </summary>
		private readonly static IEnumerable<Result> LCMJ_SUPPORTED_RESULTS =
			JumpTypeCMJ.SUPPORTED_RESULTS.Concat(new Result[] { Result.EFFECTIVE_BAR_MASS });
	}
}
