using System;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// Event data that carries one value, e.g. the text a text field holds after a change.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }
}
