using System.Windows;

namespace Canvas.Extensions
{
    public class SyncEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Sets RoutedEvent and the result together, so handlers always receive both.
        /// </summary>
        public SyncEventArgs(RoutedEvent rEvent,bool success)
        {
            this.RoutedEvent = rEvent;
            this.IsSyncSuccess = success;
        }

        /// <summary>
        /// Gets or sets whether the sync succeeded.
        /// </summary>
        public bool IsSyncSuccess { get; set; }

    }
}
