namespace Prirarel.ForceDevice.Core
{
	using System;
	using System.Linq;

	/// <summary>
	/// Sample from PIC32, containing force or IMU sample
	/// </summary>
	public class DeviceSample
	{
		/// <summary>
		/// Count received from device
		/// </summary>
		public uint Counter { get; set; }

		/// <summary>
		/// Sample time
		/// </summary>
		public double Time { get; set; }

		/// <summary>
		/// Force sensor samples
		/// </summary>
		public double[] Force { get; set; }

		/// <summary>
		/// Quaternions from IMU, relative to North and 'up'
		/// </summary>
		public double[] IMUQuaternions9DoF { get; set; }

		/// <summary>
		/// Quaternions from IMU, relative to abritrary starting position
		/// </summary>
		public double[] IMUQuaternions6DoF { get; set; }

		/// <summary>
		/// Gravitational acceleration plus user acceleration, in device coordinates
		/// </summary>
		public double[] IMUAcceleration { get; set; }

		/// <summary>
		/// Linear acceleration only, with gravity removed, in device coordinates
		/// </summary>
		public double[] IMULinearAcceleration { get; set; }

		/// <summary>
		/// Magnetometer data, unknown units
		/// </summary>
		public double[] IMUMagnetometer { get; set; }

		/// <summary>
		/// Gyroscope data, rad/s
		/// </summary>
		public double[] IMUGyro { get; set; }
		
		/// <summary>
		/// Status codes from IMU sensors
		/// </summary>
		public ushort[] IMUAccuracy { get; set; }

		/// <summary>
		/// Flag indicating whether force samples are instantaneous
		/// </summary>
		public bool IsDeltaSample { get; set; }

		/// <summary>
		/// Original packet bytes, if packet was discarded by protocol processor
		/// </summary>
		public byte[] RawData { get; set; }

		/// <summary>
		/// Flag to indicate whether sample has force data
		/// </summary>
		public bool HasForce => Force?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU 9DoF quaternion data
		/// </summary>
		public bool HasIMUQuaternions9DoF => IMUQuaternions9DoF?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU 6DoF quaternion data
		/// </summary>
		public bool HasIMUQuaternions6DoF => IMUQuaternions6DoF?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU acceleration data
		/// </summary>
		public bool HasIMUAcceleration => IMUAcceleration?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU linear acceleration data
		/// </summary>
		public bool HasIMULinearAcceleration => IMULinearAcceleration?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU magnetometer data
		/// </summary>
		public bool HasIMUMagnetometer => IMUMagnetometer?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU gyro data
		/// </summary>
		public bool HasIMUGyro => IMUGyro?.Length > 0;

		/// <summary>
		/// Flag to indicate whether sample has IMU accuracy data
		/// </summary>
		public bool HasIMUAccuracy => IMUAccuracy?.Length > 0;

		public DeviceSample()
		{
		}

		public DeviceSample(int forceSensorCount)
		{
			// Every element starts at 0, so HasForce is true even before any component is set.
			Force = new double[forceSensorCount];
		}

		/// <summary>
		/// Grows Force as needed so components can arrive in any order, keeping earlier values; any
		/// gap left by growth stays 0. A negative index still throws.
		/// </summary>
		public void SetForceComponent(double force, int componentIndex)
		{
			if (Force is null || Force.Length == 0)
			{
				// Sized to fit just this index, e.g. index 2 gives length 3 with slots 0 and 1 at
				// 0.
				Force = new double[componentIndex + 1];
			}
			else if (Force.Length <= componentIndex)
			{
				// Length becomes exactly componentIndex + 1, so setting components one at a time
				// reallocates on each new highest index.
				var TempForce = new double[componentIndex + 1];
				Array.Copy(Force, TempForce, Force.Length);
				Force = TempForce;
			}

			Force[componentIndex] = force;
		}

		public override string ToString()
		{
			// Each force is shown with two decimals separated by spaces, e.g. "1.50 2.00"; "~"
			// marks a sample with no force data.
			return (HasForce)
				? String.Join(" ", Force.Select(d => d.ToString("F2")))
				: "~";
		}
	}
}
