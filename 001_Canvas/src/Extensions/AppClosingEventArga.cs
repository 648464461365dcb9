using System.Windows;

namespace Canvas.Extensions
{
    /// <summary>
    /// The event argument for <see cref="ucAppList.AppClosingEvent"/>
    /// </summary>
    public class AppClosingEventArga : RoutedEventArgs
    {
        /// <summary>
        /// Sets RoutedEvent so the args can be passed straight to RaiseEvent. Both flags default to
        /// false.
        /// </summary>
        public AppClosingEventArga(RoutedEvent rEvent)
        {
            this.RoutedEvent = rEvent;
        }

        /// <summary>
        /// Gets or Sets value,
        /// Indicates to Discard changes made to form.
        /// </summary>
        public bool IsDiscardResponse { get; set; }

        /// <summary>
        /// Gets or Sets value,
        /// Indicates whether to save unsaved changes.
        /// </summary>
        public bool IsFinalSubmission { get; set; }
    }
}
