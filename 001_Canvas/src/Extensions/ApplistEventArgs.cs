using System.Windows;

namespace Canvas.Extensions
{
    /// <summary>
    /// Arguments for Applist Events.
    /// </summary>
    public class ApplistEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Sets RoutedEvent so RaiseEvent can use these args directly. AppData is null unless set.
        /// </summary>
        public ApplistEventArgs(RoutedEvent e)
        {
            this.RoutedEvent = e;
        }

        /// <summary>
        /// Gets or Sets AppData to be Updated.
        /// </summary>
        public object AppData
        {
            get;
            set;
        }
    }
}
