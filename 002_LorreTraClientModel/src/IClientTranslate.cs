/*
 * Pairs a translation kind with the action context it belongs to.
 */
namespace LorreTra.ClientModel
{
	public interface IClientTranslate
	{
		ClientTranslateType Type { get; }

		IClientActionContext Context { get; }
	}
}
