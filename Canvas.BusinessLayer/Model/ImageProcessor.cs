using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// Prepares photos for upload: the JPEG compression settings and the cutting of a base64
    /// photo into the chunks sent one per UPLOAD_CONTENT request.
    /// </summary>
    public static class ImageProcessor
    {
        /// <summary>
        /// Number of base64 characters in one upload chunk.
        /// </summary>
        public const int CHUNK_SIZE = 102400;

        /// <summary>
        /// JPEG encoder settings (full quality) used when a photo is re-encoded.
        /// </summary>
        public static EncoderParameters GetImageCompressObject
        {
            get
            {
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
                return parameters;
            }
        }

        /// <summary>
        /// Cuts a base64 photo into chunks of CHUNK_SIZE characters, in order. An empty value gives
        /// no chunks.
        /// </summary>
        public static List<string> SplitImageToChunks(string imageBase64)
        {
            List<string> chunks = new List<string>();
            if (string.IsNullOrEmpty(imageBase64))
            {
                return chunks;
            }
            for (int start = 0; start < imageBase64.Length; start += CHUNK_SIZE)
            {
                chunks.Add(imageBase64.Substring(start, Math.Min(CHUNK_SIZE, imageBase64.Length - start)));
            }
            return chunks;
        }
    }
}
