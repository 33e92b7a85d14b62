namespace LorreTra.ClientModel
{
	/// <summary>
	/// Context an action was made in (such as an import); actions only carry and print it.
	/// </summary>
	public interface IClientActionContext
	{
	}
}
