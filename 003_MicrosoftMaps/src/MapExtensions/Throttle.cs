using System;
using System.Windows.Threading;

namespace Microsoft.Maps.MapExtensions
{
    /// <summary>
    /// Provides a facility to rate limit the execution of a delegate.
    /// </summary>
    public class Throttle
    {
        /// <summary>
        /// Throttled delegate.
        /// </summary>
        private Action _throttled;

        /// <summary>
        /// Minimum interval for successive executions of the delegate.
        /// </summary>
        private TimeSpan _interval;

        /// <summary>
        /// Uses the timer method to create the rate limit.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Keeps track of the last execution.
        /// </summary>
        private DateTime _lastCall = DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the Throttle class.
        /// </summary>
        /// <param name="interval">Time interval to regulate execution.</param>
        public Throttle(TimeSpan interval)
        {
            // The timer tick re-enters Invoke with the latest pending delegate. By then the wait
            // has elapsed, so it runs at once and records the call time.
            _interval = interval;
            _timer.Tick += (s, e) => Invoke(_throttled);
        }

        /// <summary>
        /// Invokes the specified delegate applying rate limit.
        /// </summary>
        /// <param name="throttled">Delegate to rate limit.</param>
        public void Invoke(Action throttled)
        {
            if (throttled == null)
            {
                throw new ArgumentNullException("throttled");
            }

            // Stopping first cancels any pending run before the timing is decided again.
            _timer.Stop();

            DateTime now = DateTime.Now;
            // This is the remaining wait before the next run is allowed. Example: interval 100 ms
            // and last run 30 ms ago gives 70 ms. The first call always runs because _lastCall
            // starts at MinValue.
            TimeSpan remaining = _interval - (now - _lastCall);

            if (remaining <= TimeSpan.Zero)
            {
                throttled();
                _lastCall = now;
            }
            else
            {
                // A newer delegate replaces any pending one, so only the last call within the
                // interval runs.
                _throttled = throttled;
                _timer.Interval = remaining;
                _timer.Start();
            }
        }
    }
}
