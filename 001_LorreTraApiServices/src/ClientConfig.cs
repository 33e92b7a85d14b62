using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ApiServices
{
	/// <summary>
	/// Flags to use when sending client data to the server
	/// </summary>
	public class ClientConfig : IClientConfig
	{
		/// <summary>
		/// Getter/setter for dropped data config
		/// </summary>
		public bool IsIgnoreDropped { get; set; } = false;
	}
}
