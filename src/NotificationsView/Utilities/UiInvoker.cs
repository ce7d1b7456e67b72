using System;
using System.Threading;

namespace NotificationsView.Utilities
{
    /// <summary>
    /// Runs actions on the UI thread
    /// </summary>
    public static class UiInvoker
    {
        private static SynchronizationContext _uiContext;

        /// <summary>
        /// Remembers the calling (UI) thread's synchronization context
        /// </summary>
        public static void RegisterUiThread()
        {
            _uiContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Runs the action on the UI thread, or at once when no UI thread was registered or the caller is on it
        /// </summary>
        /// <param name="action">the action to run</param>
        public static void InvokeOnUi(Action action)
        {
            if (_uiContext == null || _uiContext == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                _uiContext.Send(state => action(), null);
            }
        }
    }
}
