using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	/// <summary>
	/// Represents (counter) repetitive hopping jump test {JT_HJ}.
	/// </summary>
	public class JumpTypeHJ : JumpType
	{
		#region Constructor

		/// <summary>
		/// Creator.
		/// </summary>
		public JumpTypeHJ ()
			: base ( PossibleLimbs.Both )
		{
		}

		#endregion // Constructor

		#region Implementation of Interface

		/// <summary>{JT_HJ}</summary>
		public new const string TYPE_ID = "HJ";

		/// <summary>{JT_HJ}</summary>
		public override string TypeId { get { return TYPE_ID; } }

		/// <summary>JUMP_TYPE_HJ</summary>
		public override string TypeName { get { return Properties.Resources.JUMP_TYPE_HJ; } }
		

		/// <summary>{JUMP} Jump Test</summary>
		public override TestClass TestClass { get { return TestClass.Jump; } }

		/// <summary>Type of results.</summary>
		public override Result JumpParamType { get { return Result.REPEAT_TOP_N; } }

		/// <summary>Normal default parameter value.</summary>
		public override double? JumpParamDefaultValue { get { return 5; } }

		/// <summary>
		/// Body mass can be derived automatically for this type; the auto body mass start and end
		/// results below belong to this.
		/// </summary>
		public override bool SupportsAutoWeight { get { return true; } }

		/// <summary>
		/// Whether jump type supports automatic detection.
		/// </summary>
		public override bool SupportsAutoDetect { get { return true; } }

		/// <summary>
		/// Whether result(s) produced are for a jump test, as per jump parameters.
		/// </summary>
		public override bool IsJumpTest { get { return true; } }

		/// <summary>
		/// Whether result(s) produced are for a repetitive test, as per repeat parameters.
		/// </summary>
		public override bool IsRepeatTest { get { return true; } }

		/// <summary>
		/// Array of supported result IDs.
		/// N.B. This is overriding any specification in the Results_ResultType.xml file.
		/// </summary>
		public override IEnumerable<Result> SupportedResults { get { return SUPPORTED_RESULTS; } }
		/// <summary>
		/// This fixed list replaces the result set for this type. A result left out here is not
		/// reported for hopping tests, even if it is defined in the result files.
		/// </summary>
		private static readonly Result[] SUPPORTED_RESULTS =
			{
				// Enumerate ALL the results we want to know about
				Result.BODY_MASS,
				Result.AUTO_BODY_MASS_START,
				Result.AUTO_BODY_MASS_END,
				Result.CORRECTED_BODY_MASS,
				Result.START_OF_MOVEMENT,
				Result.START_OF_MOVEMENT_THRESHOLD,
				Result.REPEAT_COUNT,
				Result.REPEAT_START,
				Result.HOP_REPEAT_TAKEOFF,
				Result.REPEAT_END,
				Result.REPEAT_DURATION,
				Result.REPEAT_NUMBER_ORDER,
				Result.REPEAT_FATIGUE_WINDOW,
				Result.HOP_BEST_LANDING,
				Result.HOP_BEST_AVERAGE_FORCE,
				Result.HOP_BEST_LANDING_RFD,
				Result.HOP_BEST_TIME_TO_PEAK_FORCE,
				Result.HOP_BEST_CONTACT_TIME,
				Result.HOP_BEST_FLIGHT_TIME,
				Result.HOP_BEST_JUMP_HEIGHT,
				Result.HOP_BEST_IMPULSE,
				Result.HOP_BEST_PEAK_FORCE,
				Result.HOP_BEST_RSI,
				Result.HOP_BEST_RSI_JH,
				Result.HOP_BEST_STIFFNESS,
				Result.HOP_BEST_PEAK_POWER,
				Result.HOP_BEST_AVERAGE_POWER,
				Result.HOP_MEAN_AVERAGE_FORCE,
				Result.HOP_MEAN_LANDING_RFD,
				Result.HOP_MEAN_TIME_TO_PEAK_FORCE,
				Result.HOP_MEAN_CONTACT_TIME,
				Result.HOP_MEAN_FLIGHT_TIME,
				Result.HOP_MEAN_JUMP_HEIGHT,
				Result.HOP_MEAN_IMPULSE,
				Result.HOP_MEAN_PEAK_FORCE,
				Result.HOP_MEAN_RSI,
				Result.HOP_MEAN_RSI_JH,
				Result.HOP_MEAN_STIFFNESS,
				Result.HOP_MEAN_PEAK_POWER,
				Result.HOP_MEAN_AVERAGE_POWER,
				Result.HOP_FATIGUE_AVERAGE_FORCE,
				Result.HOP_FATIGUE_LANDING_RFD,
				Result.HOP_FATIGUE_TIME_TO_PEAK_FORCE,
				Result.HOP_FATIGUE_CONTACT_TIME,
				Result.HOP_FATIGUE_FLIGHT_TIME,
				Result.HOP_FATIGUE_JUMP_HEIGHT,
				Result.HOP_FATIGUE_IMPULSE,
				Result.HOP_FATIGUE_PEAK_FORCE,
				Result.HOP_FATIGUE_RSI,
				Result.HOP_FATIGUE_RSI_JH,
				Result.HOP_FATIGUE_STIFFNESS,
				Result.HOP_FATIGUE_PEAK_POWER,
				Result.HOP_FATIGUE_AVERAGE_POWER,
				Result.HOP_AVERAGE_FORCE,
				Result.HOP_LANDING_RFD,
				Result.HOP_TIME_TO_PEAK_FORCE,
				Result.HOP_CONTACT_TIME,
				Result.HOP_FLIGHT_TIME,
				Result.HOP_JUMP_HEIGHT,
				Result.HOP_IMPULSE,
				Result.HOP_PEAK_FORCE,
				Result.HOP_RSI,
				Result.HOP_RSI_JH,
				Result.HOP_STIFFNESS,
				Result.HOP_PEAK_POWER,
				Result.HOP_AVERAGE_POWER,
			};
		#endregion // Implementation of Interface
	}
}
