using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Base abstract class for a result of an asynchronous operation.
    /// </summary>
    /// <remarks>This class can be used as a base class of another class which supports different result types.</remarks>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class BaseAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Callback to be invoked when the asynchronous operation is completed.
        /// </summary>
        private AsyncCallback callback;

        /// <summary>
        /// User defined data associated with the asynchronous operation.
        /// </summary>
        private object asyncState;

        /// <summary>
        /// Flag indicating if the operation is completed.
        /// </summary>
        private bool isCompleted;

        /// <summary>
        /// Use by other thread waitng for the asynchronous operation to complete.
        /// </summary>
        private ManualResetEvent waitHandle;

        /// <summary>
        /// Initializes a new instance of the BaseAsyncResult class.
        /// </summary>
        /// <param name="callback">Callback to be invoked when the operation is completed.</param>
        /// <param name="asyncState">User defined data.</param>
        public BaseAsyncResult(AsyncCallback callback, object asyncState)
        {
            // Callback and asyncState may both be null. The wait handle starts unsignaled, so
            // waiters block until SetCompleted is called.
            this.callback = callback;
            this.asyncState = asyncState;
            this.waitHandle = new ManualResetEvent(false);
        }

        /// <summary>
        /// Marks the operation as completed.
        /// </summary>
        /// <param name="completedSynchronously">Completed synchronously or not.</param>
        /// <remarks>This method is usually to be called by the implementation.</remarks>
        public virtual void SetCompleted(bool completedSynchronously)
        {
            // IsCompleted is set before the event is signaled, so a thread woken by
            // AsyncWaitHandle already sees the operation as completed and can read the result.
            this.isCompleted = true;
            this.CompletedSynchronously = completedSynchronously;

            // Signal the event and notify the callback.
            this.waitHandle.Set();
            // The callback runs on the thread that calls SetCompleted, after waiters are released.
            // Any exception it throws propagates to that caller.
            if (this.callback != null)
            {
                this.callback(this);
            }
        }

        /// <summary>
        /// Gets the user defined data.
        /// </summary>
        public object AsyncState
        {
            get
            {
                return this.asyncState;
            }
        }

        /// <summary>
        /// Gets a wait handle for another thread to wait for the operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get { return this.waitHandle; }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation completed synchronously.
        /// </summary>
        public bool CompletedSynchronously
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation is completed.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return this.isCompleted;
            }
        }
    }
}
