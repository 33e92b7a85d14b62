using System;
using System.Threading.Tasks;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using ELTENOR.Library;

namespace LorreTra.ApiServices.Requests
{
	/// <summary>
	/// Conversion of some other request to another type
	/// </summary>
	/// <typeparam name="TSource"></typeparam>
	/// <typeparam name="T"></typeparam>
	public class ApiRequestConverter<TSource, T> : IApiRequest<T>
	{
		/// <summary>
		/// Retry count, cancel and updater are all forwarded to the source request, so setting them
		/// here changes the wrapped request.
		/// </summary>
		private IApiRequest<TSource> SourceRequest { get; }
		private Func<TSource, T> Converter { get; }
		
		/// <summary>
		/// Access the retry count
		/// </summary>
		public IApiRequestContext RequestContext => SourceRequest.RequestContext;

		/// <summary>
		/// Access the retry count
		/// </summary>
		public int RetryCount
		{
			get => SourceRequest.RetryCount;
			set => SourceRequest.RetryCount = value;
		}

		/// <summary>
		/// Access the request info
		/// </summary>
		public string Info => SourceRequest.Info;

		/// <summary>
		/// Abstract inheritor for access to request cancellation
		/// </summary>
		public ELTENOR.Library.Interfaces.ICancel Cancel
		{
			get => SourceRequest.Cancel;
			set => SourceRequest.Cancel = value;
		}

		/// <summary>
		/// Access the progress updater
		/// </summary>
		public IProgressUpdater Updater
		{
			get => SourceRequest.Updater;
			set => SourceRequest.Updater = value;
		}
		
		/// <summary>
		/// Initialise the safe request
		/// </summary>
		public ApiRequestConverter(IApiRequest<TSource> sourceRequest, Func<TSource, T> converter) 
		{
			SourceRequest = sourceRequest ?? throw new ArgumentNullException(nameof(sourceRequest));
			Converter = converter ?? throw new ArgumentNullException(nameof(converter));
		}
		
		/// <summary>
		/// Execute or deliver errors
		/// </summary>
		public async Task<ClientResult<T>> ExecuteAsync() 
		{
			var result = await SourceRequest.ExecuteAsync().ConfigureAwait(false);
			// A failed source request is delivered as it is, without converting its missing value.
			return result.Derived(Converter);
		}                                                                                      
	}
}
