using System;
using System.Collections.Generic;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Used for pooling the same asynchronous requests and completeing all of the matching asynchronous results.
    /// </summary>
    /// <typeparam name="TKey">Type of the request key.</typeparam>
    /// <typeparam name="TResult">Type of the result.</typeparam>
    public class RequestPool<TKey, TResult>
    {
        /// <summary>
        /// Dictionary of requests waiting for result.
        /// </summary>
        private Dictionary<TKey, OutstandingRequest> outstandingRequests = new Dictionary<TKey, OutstandingRequest>();

        /// <summary>
        /// Works with request from a client.
        /// </summary>
        /// <param name="key">Request key.</param>
        /// <param name="asyncResult">Async result associated with the requesting client.</param>
        /// <param name="beginRequestAction">Action to start the request if it is not being requested.</param>
        public void BeginRequest(TKey key, AsyncResult<TResult> asyncResult, Func<object> beginRequestAction)
        {
            // Only the first caller for a key starts a service request. Later callers with an
            // equal key are attached to it and completed with the same result. Keys are matched by
            // the dictionary's default equality.
            if (beginRequestAction == null)
            {
                throw new ArgumentNullException("beginRequestAction");
            }

            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }

            // Add the asynchronous result to the request collection.
            bool requestPlaced = false;
            OutstandingRequest request;
            lock (this.outstandingRequests)
            {
                // See if a record for the request already exists.
                if (this.outstandingRequests.TryGetValue(key, out request))
                {
                    // Add the async result to the callback list.
                    request.Callbacks.Add(asyncResult);
                }
                else
                {
                    // Register the async result as a callback.
                    request = new OutstandingRequest();
                    request.Callbacks.Add(asyncResult);
                    this.outstandingRequests.Add(key, request);
                    requestPlaced = true;
                }
            }

            // The begin action runs outside the lock, so a slow or reentrant service call does not
            // block other clients. Its return value is kept as State for cancellation.
            if (requestPlaced)
            {
                // Notify the service to start the request.
                request.State = beginRequestAction();
            }
        }

        /// <summary>
        /// Works with result from a service.
        /// </summary>
        /// <param name="key">Key associated with the result.</param>
        /// <param name="result">Result from a service.</param>
        public void EndRequest(TKey key, TResult result)
        {
            // Find the async results to complete.
            OutstandingRequest request;
            // The record is removed before completing. A BeginRequest for the same key from now on
            // starts a new service request instead of joining this finished one.
            lock (this.outstandingRequests)
            {
                // See if the record exists.
                this.outstandingRequests.TryGetValue(key, out request);

                // Remove the record.
                this.outstandingRequests.Remove(key);
            }

            // A request that its last waiter cancelled has no record left: its late result has no
            // one to reach.
            if (request == null)
            {
                return;
            }

            // Callbacks run outside the lock, so a completion callback may call back into the
            // pool. Every waiter receives the same result instance.
            foreach (AsyncResult<TResult> asyncResult in request.Callbacks)
            {
                asyncResult.Result = result;
                asyncResult.SetCompleted(false);
            }
        }

        /// <summary>
        /// Cancel the request to the service.
        /// </summary>
        /// <param name="key">Key associated with the request to be canceled.</param>
        /// <param name="asyncResult">Async resutl associated with the async request to be canceled.</param>
        /// <param name="cancelAction">Action to cancel the service request.</param>
        public void CancelRequest(TKey key, AsyncResult<TResult> asyncResult, Action<object> cancelAction)
        {
            bool noCallerLeft = false;
            OutstandingRequest request = null;
            lock (this.outstandingRequests)
            {
                // A null asyncResult removes no waiter and only tests whether any remain.
                if (this.outstandingRequests.TryGetValue(key, out request))
                {
                    if (asyncResult != null)
                    {
                        // Forget an existing async result.
                        request.Callbacks.Remove(asyncResult);
                    }

                    // No one needs the result: the record goes, so a later BeginRequest starts a new
                    // request.
                    noCallerLeft = request.Callbacks.Count == 0;
                    if (noCallerLeft)
                    {
                        this.outstandingRequests.Remove(key);
                    }
                }
            }

            // cancel the request.
            if (noCallerLeft && cancelAction != null)
            {
                // Reached only when no waiter still wants the result. Runs outside the lock and
                // receives the State returned by the begin action.
                cancelAction(request.State);
            }
        }

        /// <summary>
        /// Provides request states.
        /// </summary>
        private class OutstandingRequest
        {
            /// <summary>
            /// Async results waiting for the result.
            /// </summary>
            private Collection<AsyncResult<TResult>> callbacks = new Collection<AsyncResult<TResult>>();

            /// <summary>
            /// Gets the async result collection.
            /// </summary>
            public Collection<AsyncResult<TResult>> Callbacks
            {
                get
                {
                    return this.callbacks;
                }
            }

            /// <summary>
            /// Gets or sets the data associated with the request.
            /// </summary>
            public object State
            {
                get;
                set;
            }
        }
    }
}
