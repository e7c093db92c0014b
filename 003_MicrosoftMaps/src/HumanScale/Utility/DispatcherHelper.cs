using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Provides helper methods for dispatcher.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Executes the action on the thread associated with the dispatcher.
        /// </summary>
        /// <param name="dispatcher">A Dispatcher.</param>
        /// <param name="action">Action to be executed.</param>
        public static void Invoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // On the dispatcher thread the action runs synchronously before this returns. From any
            // other thread it is queued and this returns at once, so callers must not rely on it
            // having run. Its exceptions then surface on the dispatcher thread.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Executes the delegate on the thread associated with the dispatcher.
        /// </summary>
        /// <param name="dispatcher">A Dispatcher.</param>
        /// <param name="d">Delegate to be invoked.</param>
        /// <param name="args">Optional method arguments.</param>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "d")]
        public static void Invoke(this Dispatcher dispatcher, Delegate d, params object[] args)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            // Same rule as the Action overload. args must match the delegate's parameters. On the
            // direct path, DynamicInvoke wraps exceptions in TargetInvocationException.
            if (dispatcher.CheckAccess())
            {
                d.DynamicInvoke(args);
            }
            else
            {
                dispatcher.BeginInvoke(d, args);
            }
        }
    }
}
