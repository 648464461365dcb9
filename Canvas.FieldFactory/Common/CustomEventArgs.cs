using System;
using System.Windows;

namespace Canvas.FieldFactory.Common
{
    /// <summary>
    /// Event data that carries one typed value, e.g. the key field a list raises for a new row.
    /// </summary>
    public class CustomEventArgs<T> : EventArgs
    {
        public CustomEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    /// <summary>
    /// Routed event data that carries one value, e.g. the response ID of the submission to open.
    /// </summary>
    public class RoutedCustomEventArgs : RoutedEventArgs
    {
        public RoutedCustomEventArgs(RoutedEvent routedEvent, object data)
            : base(routedEvent)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }
}
