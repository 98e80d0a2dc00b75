// Stand-in for the Windows Runtime async bridge: Windows.Foundation's IAsyncOperation and
// TypedEventHandler, and System.WindowsRuntimeSystemExtensions (AsTask, await), over plain tasks.
namespace Windows.Foundation
{
    using System.Threading.Tasks;

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        internal AsyncOperation(Task<TResult> task)
        {
            Task = task;
        }

        internal Task<TResult> Task { get; }
    }
}

namespace System
{
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Windows.Foundation;

    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            // Only this stub's AsyncOperation converts; other implementations fail the cast,
            // whereas the system extension accepts any Windows Runtime operation.
            return ((AsyncOperation<TResult>)source).Task;
        }

        /// <summary>
        /// The task is cancelled when the token is, even while the operation still runs.
        /// </summary>
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            var result = new TaskCompletionSource<TResult>();
            // Unlike the system extension, this stub never calls the operation's Cancel.
            cancellationToken.Register(() => result.TrySetCanceled());
            source.AsTask().ContinueWith(task =>
            {
                if (task.IsFaulted)
                    result.TrySetException(task.Exception.InnerExceptions);
                else
                    result.TrySetResult(task.Result);
            });
            return result.Task;
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask().GetAwaiter();
        }
    }
}
