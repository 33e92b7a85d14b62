namespace Prirarel.ForceDevice.Core
{
	/// <summary>
	/// Represents a IMU sample
	/// </summary>
	public interface IIMUSample : ISample
	{
		/// <summary>
		/// Quaternion
		/// </summary>
		IMUQuaternion Quaternion { get; set; }
	}
}
