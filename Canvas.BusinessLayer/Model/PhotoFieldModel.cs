using System.Collections.Generic;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A photo of a response cut into base64 chunks for UPLOAD_CONTENT.
    /// </summary>
    public class PhotoFieldModel
    {
        /// <summary>
        /// GUID of the response the photo belongs to.
        /// </summary>
        public string ResultFormGUID { get; set; }

        public long EntryID { get; set; }

        public string ContentGUID { get; set; }

        public string ImageBase64String { get; set; }

        public List<string> ImageChunks { get; set; } = new List<string>();
    }

    /// <summary>
    /// An extra attached to a response data row (one image of a multi-photo entry).
    /// </summary>
    public class ResponseDataExtraViewModel
    {
        public string RespDataID { get; set; }

        public int RespExtraIndex { get; set; }

        public string RespExtraType { get; set; } = "image";

        public string RespExtraStatus { get; set; }

        public string RespExtraContentGUID { get; set; }

        public string RespExtraResponseGUID { get; set; }
    }
}
