using System;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Concrete class for a result of an asynchronous operation.
    /// </summary>
    /// <typeparam name="T">Type of the result.</typeparam>
    public class AsyncResult<T> : BaseAsyncResult
    {
        /// <summary>
        /// Initializes a new instance of the AsyncResult generic class.
        /// </summary>
        /// <param name="callback">Callback delegate.</param>
        /// <param name="asyncState">User defined data.</param>
        public AsyncResult(AsyncCallback callback, object asyncState) : base(callback, asyncState)
        {
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public T Result
        {
            // Set Result before calling SetCompleted; GetResult reads it only once IsCompleted is
            // true.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the exception raised during asynchronous operation execution.
        /// </summary>
        /// <remarks>The property is for convenience only. It must not
        /// be used to distingish the different result type from the other implementations of IAsyncResult.</remarks>
        public Exception Exception
        {
            get;
            set;
        }


        /// <summary>
        /// Marks the operation as completed.
        /// </summary>
        /// <param name="completedSynchronously">Completed synchronously or not.</param>
        /// <param name="exception">Exception raised in the asynchronous operation. Null if none.</param>
        /// <remarks>This method is usually to be called by the implementation.</remarks>
        public void SetCompleted(bool completedSynchronously, Exception exception)
        {
            // The exception is stored before completion is signaled, so a callback or waiter that
            // calls GetResult sees it. Pass null for success. The plain SetCompleted overload
            // leaves Exception unchanged.
            this.Exception = exception;
            base.SetCompleted(completedSynchronously);
        }
    }
}
