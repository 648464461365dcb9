namespace Canvas.Common.Model
{
    using System.Collections;
    using Canvas.Common.Enumeration;

    /// <summary>
    /// One request of a sync: its type, the parameters rendered into its Data node and the log
    /// files it carries.
    /// </summary>
    public class SyncRequest
    {
        public SyncRequest(REQUEST_TYPE type)
        {
            Type = type;
            Parameters = new ArrayList();
        }

        public REQUEST_TYPE Type { get; set; }

        /// <summary>
        /// The SyncRequestParameter items of the request.
        /// </summary>
        public ArrayList Parameters { get; set; }

        /// <summary>
        /// The files the request uploads, each followed by a comma.
        /// </summary>
        public string FileName { get; set; }
    }
}
