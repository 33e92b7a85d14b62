/*
 * Converts a DeviceSample into a timed unit quaternion, preferring 9DoF data over 6DoF and
 * throwing if neither is present.
 */
namespace Prirarel.ForceDevice.Core
{
	using System;

	/// <summary>
	/// Represents a IMU sample
	/// </summary>
	public class IMUSample : IIMUSample
	{
		/// <summary>
		/// Time when sample was taken
		/// </summary>
		public double Time { get; set; }

		/// <summary>
		/// Quaternion
		/// </summary>
		public IMUQuaternion Quaternion { get; set; }

		public IMUSample(DeviceSample sample)
		{
			Time = sample.Time;

			// Only the first three values are read and R is recomputed by FromNormalised, so a
			// present array must hold at least three values.
			if (sample.HasIMUQuaternions9DoF)
			{
				var x = sample.IMUQuaternions9DoF[0];
				var y = sample.IMUQuaternions9DoF[1];
				var z = sample.IMUQuaternions9DoF[2];

				Quaternion = IMUQuaternion.FromNormalised(x, y, z);
			}
			else if (sample.HasIMUQuaternions6DoF)
			{
				var x = sample.IMUQuaternions6DoF[0];
				var y = sample.IMUQuaternions6DoF[1];
				var z = sample.IMUQuaternions6DoF[2];

				Quaternion = IMUQuaternion.FromNormalised(x, y, z);
			}
			else
			{
				throw new ArgumentException("Expected sample containing quaternion data");
			}
		}
	}
}
