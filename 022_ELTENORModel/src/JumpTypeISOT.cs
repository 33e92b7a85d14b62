/*
 * Describes the isometric test type "ISOT": not a jump test, auto-detect on, both limbs together,
 * and a result set built around force, impulse and rate of force development at fixed time points.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
	public class JumpTypeISOT : JumpType
	{
		new public const string	TYPE_ID = "ISOT";

		public JumpTypeISOT() : base (PossibleLimbs.Both)
		{
		}

		public override string TypeId
		{
			get { return TYPE_ID; }
		}

		public override string TypeName
		{
			get { return Properties.Resources.JUMP_TYPE_ISOT;	}
		}

		public override TestClass TestClass
		{
			// TestClass.Isometric, where every jump type in these files returns Jump.
			get { return TestClass.Isometric; }
		}

		public override bool SupportsAutoDetect
		{
			get { return true; }
		}

		/// <summary>
		/// False even though the type supports auto-detect; the two flags are set independently.
		/// </summary>
		public override bool IsJumpTest
		{
			get { return false; }
		}

        public override IEnumerable<Result> SupportedResults
		{
			get { return SUPPORTED_RESULTS;              }
		}

		/// <summary>
		/// Grouped by measure: raw force, net force, body-mass and body-weight relative force,
		/// absolute and net impulse, then rate of force development at single times and over
		/// windows such as 50 to 100 ms. No take-off, flight or landing results appear.
		/// </summary>
		private readonly static Result[] SUPPORTED_RESULTS = new Result[] {
			Result.BASELINE_FORCE,
			Result.FORCE_AT_50MS,
			Result.FORCE_AT_100MS,
			Result.FORCE_AT_150MS,
			Result.FORCE_AT_200MS,
			Result.PEAK_VERTICAL_FORCE,
			Result.NET_FORCE_AT_50MS,
			Result.NET_FORCE_AT_100MS,
			Result.NET_FORCE_AT_150MS,
			Result.NET_FORCE_AT_200MS,
			Result.NET_PEAK_VERTICAL_FORCE,
			Result.ISO_BM_REL_FORCE_50,
			Result.ISO_BM_REL_FORCE_100,
			Result.ISO_BM_REL_FORCE_150,
			Result.ISO_BM_REL_FORCE_200,
			Result.ISO_BM_REL_FORCE_PEAK,
			Result.ISO_BW_REL_FORCE_PEAK,
			Result.ISO_ABS_IMPULSE_50,
			Result.ISO_ABS_IMPULSE_75,
			Result.ISO_ABS_IMPULSE_100,
			Result.ISO_ABS_IMPULSE_150,
			Result.ISO_ABS_IMPULSE_200,
			Result.RFD_AT_30MS,
			Result.RFD_AT_50MS,
			Result.RFD_AT_75MS,
			Result.RFD_AT_100MS,
			Result.RFD_AT_150MS,
			Result.RFD_AT_200MS,
			Result.RFD_AT_250MS,
			Result.RFD_50_100MS,
			Result.RFD_100_150MS,
			Result.RFD_100_200MS,
			Result.RFD_150_200MS,
			Result.START_OF_MOVEMENT,
			Result.START_OF_MOVEMENT_THRESHOLD,
            Result.START_TO_PEAK_FORCE,
            Result.START_TO_80PC_PEAK_FORCE,
			Result.ISO_NET_IMPULSE_50,
			Result.ISO_NET_IMPULSE_75,
			Result.ISO_NET_IMPULSE_100,
			Result.ISO_NET_IMPULSE_150,
			Result.ISO_NET_IMPULSE_200,
			Result.BW_NET_FORCE_AT_50MS,
			Result.BW_NET_FORCE_AT_100MS,
			Result.BW_NET_FORCE_AT_150MS,
			Result.BW_NET_FORCE_AT_200MS,
			Result.BW_NET_FORCE_PEAK
		};
	}
}
