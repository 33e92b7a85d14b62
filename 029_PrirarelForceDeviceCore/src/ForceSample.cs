namespace Prirarel.ForceDevice.Core
{
	using System;

	/// <summary>
	/// Represents a force sample
	/// </summary>
	public class ForceSample : IForceSample
	{
		/// <summary>
		/// Time when sample was taken
		/// </summary>
		public double Time { get; set; }

		/// <summary>
		/// Force
		/// </summary>
		public double Force { get; set; }

		public ForceSample()
		{
		}

		public ForceSample(DeviceSample sample)
		{
			Time = sample.Time;
			// Time is assigned before the check, but the exception means the object is never
			// returned.
			if (!sample.HasForce)
			{
				throw new ArgumentException("Expected sample containing force data");
			}
			// Only the first force component is kept.
			Force = sample.Force[0];
		}
	}
}
