/*
 * Routed event arguments that carry a submission name and save, discard and closed flags, and the
 * constructor binds them to the given routed event.
 */
using System.Windows;

namespace Canvas.Extensions
{
    public class InputBoxEventArgs : RoutedEventArgs
    {
        public InputBoxEventArgs(RoutedEvent rEvent)
        {
            this.RoutedEvent = rEvent;
        }

        public bool IsSaveChanges { get; set; }

        public bool IsDiscardResponse { get; set; }

        /// <summary>
        /// Gets or sets submission name.
        /// </summary>
        public string SubmissionName { get; set; }

        public bool IsClosed { get; set; }
    }
}
