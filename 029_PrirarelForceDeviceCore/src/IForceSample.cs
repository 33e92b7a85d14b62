namespace Prirarel.ForceDevice.Core
{
	/// <summary>
	/// Represents a force sample
	/// </summary>
	public interface IForceSample : ISample
	{
		/// <summary>
		/// Force
		/// </summary>
		double Force { get; set; }
	}
}
