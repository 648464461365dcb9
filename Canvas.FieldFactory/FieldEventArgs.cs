using System;
using System.Collections;
using System.Windows;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// A field's request to download the images the server holds for a response. The callback gets
    /// the downloaded images as a table of image index to base64 data.
    /// </summary>
    public class ImageDownloadEventArgs : RoutedEventArgs
    {
        public ImageDownloadEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        /// <summary>
        /// The server's value ID of the response whose images are requested.
        /// </summary>
        public long ImageID { get; set; }

        /// <summary>
        /// The image indexes to download, comma separated; empty for all.
        /// </summary>
        public string ImageIndexes { get; set; }

        public Action<Hashtable> ImageDownloadCallBack { get; set; }

        /// <summary>
        /// The key response of the list row the image belongs to, so the row can be refreshed.
        /// </summary>
        public ResponseDataViewModel KeyResponseDataViewModel { get; set; }
    }

    /// <summary>
    /// The result of a loop screen: its key response, whether the key was kept and whether it was
    /// deleted.
    /// </summary>
    public class LoopResponseArgs : EventArgs
    {
        public LoopResponseArgs(ResponseDataViewModel keyResponseData, bool isKeyAdded, bool isKeyDelete)
        {
            KeyResponseData = keyResponseData;
            IsKeyAdded = isKeyAdded;
            IsKeyDelete = isKeyDelete;
        }

        public ResponseDataViewModel KeyResponseData { get; private set; }

        public bool IsKeyAdded { get; private set; }

        public bool IsKeyDelete { get; private set; }
    }
}
