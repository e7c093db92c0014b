using System;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extension methods for the IAsyncResult type.
    /// </summary>
    public static class IAsyncResultExtensions
    {
        /// <summary>
        /// Gets the result from the asynchronous result.
        /// </summary>
        /// <typeparam name="T">Type of the result.</typeparam>
        /// <param name="ar">Asyncronous result from BeginXxx method call.</param>
        /// <returns>The result</returns>
        /// <remarks>
        /// Use this method if the asynchronous operation is implemented by a class of the BaseAsyncResult family.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static T GetResult<T>(this IAsyncResult ar)
        {
            // T must be the exact type argument the operation was created with. Any other
            // IAsyncResult, or a mismatched T, is rejected.
            AsyncResult<T> asyncResult = ar as AsyncResult<T>;
            if (asyncResult == null)
            {
                throw new ArgumentException("Invalid IAsyncResult");
            }

            if (!asyncResult.IsCompleted)
            {
                throw new InvalidOperationException("Asynchronous operation is not completed yet");
            }

            if (asyncResult.Exception != null)
            {
                // Rethrows the stored exception object, so its stack trace restarts here.
                throw asyncResult.Exception;
            }

            return asyncResult.Result;
        }
    }
}
