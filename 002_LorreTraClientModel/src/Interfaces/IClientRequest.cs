/*
 * A runnable request that yields a ClientResult of TResult. It has a description and cancel and
 * progress hooks that callers may assign.
 */
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IClientRequest<TResult>
	{
		string Info { get; }

		ICancel Cancel { get; set; }

		IProgressUpdater Updater { get; set; }

		Task<ClientResult<TResult>> ExecuteAsync();
	}
}
