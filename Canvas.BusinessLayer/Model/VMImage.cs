using System.Data;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A form or logo image as the server sends it: id, version and the image as a base64 string
    /// (one Images row).
    /// </summary>
    public class VMImage
    {
        public VMImage()
        {
        }

        public VMImage(long imageID, int imageVersion, string imageString)
        {
            ImageID = imageID;
            ImageVersion = imageVersion;
            ImageString = imageString;
        }

        public long ImageID { get; set; }

        public int ImageVersion { get; set; }

        public string ImageString { get; set; }

        /// <summary>
        /// Stores the image, replacing a stored image with the same id.
        /// </summary>
        public int Save(long imageID, int imageVersion, string imageString)
        {
            return TblImages.Save(imageID, imageVersion, imageString);
        }

        /// <summary>
        /// Every stored image (columns ImageID, ImageVersion, ImageString).
        /// </summary>
        public DataTable Fetch()
        {
            return TblImages.Fetch(null);
        }
    }
}
