using System;
using System.IO;
using Canvas.Common.Common;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// The local database as sent to support with a contact-support request. The file is already
    /// encrypted by SQLCipher, so it is sent as is, in base64.
    /// </summary>
    public static class EncryptDB
    {
        /// <summary>
        /// Name the database file is sent under.
        /// </summary>
        public static string SendDatabaseFileName
        {
            get { return Path.GetFileName(AppEnv.DBFilePath); }
        }

        /// <summary>
        /// Reads the database file (while the application keeps it open) and returns it in base64.
        /// </summary>
        public static string GetEncryptedDBForUpload()
        {
            using (FileStream stream = new FileStream(AppEnv.DBFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return Convert.ToBase64String(copy.ToArray());
            }
        }
    }
}
