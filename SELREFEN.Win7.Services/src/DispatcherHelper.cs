using System;
using System.Windows.Threading;

namespace SELREFEN.Win7.Services
{
    /// <summary>
    /// This caches the UI dispatcher. The first Init call must run on the UI thread, otherwise a
    /// worker thread's dispatcher is cached.
    /// </summary>
    public class DispatcherHelper
    {
        #region Fields

        private static Dispatcher uiDispatcher;

        #endregion

        #region Public Methods and Operators

        #region Public Methods

        /// <summary>
        ///   Initializes the DispatcherHelper.
        /// </summary>
        /// <remarks>
        ///   This method must be called from UI thread. The current Dispatcher reference will be cached and used each time the <see
        ///    cref="InvokeAsync" />
        ///    method is called.
        /// </remarks>
        public static void Init()
        {
            // Dispatcher.CurrentDispatcher creates a new dispatcher for a thread that has none.
            // That dispatcher is not the UI one, and it never processes queued work unless that
            // thread runs a message loop.
            uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        ///   Executes an action on the UI thread. If this method is called from the UI thread, the action is executed
        ///    immediately. If the method is called from another thread, the action will be enqueued on the UI thread's
        ///    dispatcher and executed asynchronously.
        /// </summary>
        /// <param name="callback"> The action that will be executed on the UI thread. </param>
        /// <example>
        ///   DispatcherHelper.Invoke(() => MyProperty = "Executing on UI thread!")
        /// </example>
        public static void Invoke(Action callback)
        {
            // The first call here captures the dispatcher of the calling thread, so that thread
            // should be the UI thread.
            if (uiDispatcher == null)
            {
                Init();
            }
            if (uiDispatcher != null)
            {
                uiDispatcher.Invoke(DispatcherPriority.Send, callback);
            }
        }

        /// <summary>
        /// The value returned by func is discarded. Callers get no result.
        /// </summary>
        public static void Invoke<T>(Func<T> func)
        {
            if (uiDispatcher == null)
            {
                Init();
            }
            if (uiDispatcher != null)
            {
                uiDispatcher.Invoke(DispatcherPriority.Send, func);
            }
        }

        /// <summary>
        ///   Executes an action on the UI thread. The method will return immediately, while the action is executed
        ///    asynchronously on the UI thread.
        ///    Since the method does not return anything, it should never be used to set properties that are supposed to be
        ///    used later on the UI thread (for example ViewModel properties used for bindings that may be frequently
        ///    updated).
        ///    These properties should preferably be set with the <see cref="Invoke(System.Action)" />
        ///    method instead, which waits for the UI thread
        ///    to execute the action in most cases (there may be situations where the method returns before the action has
        ///    been executed).
        /// </summary>
        /// <param name="callback"> The action that will be executed on the UI thread. </param>
        /// <example>
        ///   DispatcherHelper.InvokeAsync(() => MyProperty = "Executing on UI thread!")
        /// </example>
        public static void InvokeAsync(Action callback)
        {
            if (uiDispatcher == null)
            {
                Init();
            }
            if (uiDispatcher != null)
            {
                // BeginInvoke queues the callback and returns without waiting for it.
                uiDispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        public static void InvokeAsync(Action callback, DispatcherPriority priority)
        {
            if (uiDispatcher == null)
            {
                Init();
            }
            if (uiDispatcher != null)
            {
                uiDispatcher.BeginInvoke(priority, callback);
            }
        }

        public static void InvokeAsync<T>(Func<T> func)
        {
            if (uiDispatcher == null)
            {
                Init();
            }
            if (uiDispatcher != null)
            {
                // The value returned by func is discarded, and the call does not wait for it.
                uiDispatcher.BeginInvoke(DispatcherPriority.Normal, func);
            }
        }

        #endregion

        #endregion
    }
}
