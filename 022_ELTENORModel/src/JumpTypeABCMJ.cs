using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
	/// <summary>
	/// A Counter Movement Jump Abrupt Braking (CMJAB) test {JT_ABCMJ}.
	/// </summary>
	public class JumpTypeABCMJ : JumpTypeCMJ
	{
		#region Constructor

		/// <summary>
		/// Only the type identity and the auto-detect flag differ from the countermovement jump;
		/// all other behaviour comes from JumpTypeCMJ.
		/// </summary>
		public JumpTypeABCMJ()
			: base ()
		{
			// Everything is done in the base constructor
		}

		#endregion // Constructor

		#region Implementation of Interface

		/// <summary>{JT_ABCMJ}</summary>
		public new const string TYPE_ID = "ABCMJ";

        /// <summary>{JT_ABCMJ}</summary>
        public override string TypeId { get { return TYPE_ID; } }

        /// <summary>JUMP_TYPE_ABCMJ</summary>
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_ABCMJ; } }

		/// <summary>
		/// Auto-detection is switched off for this type, so it must be chosen explicitly.
		/// </summary>
		public override bool SupportsAutoDetect { get { return false; } }
		#endregion // Implementation of Interface
	}
}
