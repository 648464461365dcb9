using System.Xml;
using Canvas.Common;
namespace Canvas.DataTypes
{
    /// <summary>
    /// Holds the sync request currently being built. All state is static, so only one request can
    /// be built at a time. The nodes are null, the counts 0 and SyncID empty until they are set.
    /// </summary>
    public static class XMLWrapper
    {
        static XmlNode _downloadNode = null;
        static XmlNode _uploadNode = null;
        static XmlNode _rootNode = null;
        static int _downloadcount = 0;
        static int _uploadcount = 0;
        static string _syncID = string.Empty;

        /// <summary>
        /// Gets or sets the Download XMLNode.
        /// </summary>
        public static XmlNode DownLoadNode
        {
            get { return _downloadNode; }
            set { _downloadNode = value; }
        }

        /// <summary>
        /// Gets or Sets the UploadNode
        /// </summary>
        public static XmlNode UploadNode
        {
            get { return _uploadNode; }
            set { _uploadNode = value; }
        }

        /// <summary>
        /// Gets or Sets the RootNode
        /// </summary>
        public static XmlNode RootNode
        {
            get { return _rootNode; }
            set { _rootNode = value; }
        }

        /// <summary>
        /// Gets or Sets the Download flags for DWNSCount.
        /// </summary>
        public static int DownloadCount
        {
            get { return _downloadcount; }
            set { _downloadcount = value; }
        }

        /// <summary>
        /// Gets or Sets the Upload flags for UPLDCount.
        /// </summary>
        public static int UploadCount
        {
            get { return _uploadcount; }
            set { _uploadcount = value; }
        }

        /// <summary>
        /// Gets or Sets the syncID for "SyncID" field in request.xml.
        /// </summary>
        public static string SyncID
        {
            get { return _syncID; }
            set { _syncID = value; }
        }
    }
}
