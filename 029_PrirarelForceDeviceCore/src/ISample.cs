namespace Prirarel.ForceDevice.Core
{
	/// <summary>
	/// Represents a single 'generic' timeseries sample
	/// </summary>
	public interface ISample
	{
		/// <summary>
		/// Time when sample was taken
		/// </summary>
		double Time { get; }
	}
}
