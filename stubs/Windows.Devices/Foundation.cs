// Stand-in for the WinRT async plumbing (Windows.Foundation) and the .NET bridge extensions
// (System.Runtime.WindowsRuntime) that Prirarel.ForceDevice.Sdk calls; only those members.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    /// <summary>An operation that is already complete with its result.</summary>
    public interface IAsyncOperation<TResult>
    {
        TResult GetResults();
    }

    internal sealed class CompletedOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly TResult result;
        public CompletedOperation(TResult result) { this.result = result; }
        public TResult GetResults() => result;
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => AsTask(source, CancellationToken.None);

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Returns an already finished task at once, where the real bridge waits for the
            // operation to complete.
            return Task.FromResult(source.GetResults());
        }
    }

    public static class WindowsRuntimeBufferExtensions
    {
        /// <summary>
        /// Accepts only this stub's Buffer and throws on any other IBuffer, unlike the real
        /// extension, which copies any IBuffer.
        /// </summary>
        public static byte[] ToArray(this IBuffer source) => (byte[])((global::Windows.Storage.Streams.Buffer)source).Bytes.Clone();
    }
}
