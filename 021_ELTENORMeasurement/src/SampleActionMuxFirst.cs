/*
 * Two sample actions, named MuxFirst and MuxLast, that take only a time and mark themselves
 * through IsFirst and IsLast respectively; everything else comes from BaseSampleAction.
 */
using ELTENOR.Platform;

namespace ELTENOR.Measurement
{
	public class SampleActionMuxFirst : BaseSampleAction
	{
		public override string Name
		{
			get { return "MuxFirst"; }
		}

		public override bool IsFirst
		{
			get { return true; }
		}

		public SampleActionMuxFirst( double time ) : base( time )
		{
		}
	}

	public class SampleActionMuxLast : BaseSampleAction
	{
		public override string Name
		{
			get { return "MuxLast"; }
		}

		public override bool IsLast
		{
			get { return true; }
		}

		public SampleActionMuxLast( double time ) : base( time )
		{
		}
	}
}
