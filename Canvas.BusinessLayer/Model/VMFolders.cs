using System;
using System.Collections.Generic;
using System.Data;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A folder a form is filed under (one AppFolder row).
    /// </summary>
    public class VMFolders
    {
        public long FolderID { get; set; }

        public string FolderName { get; set; }

        public long FormID { get; set; }

        /// <summary>
        /// The folders of one form.
        /// </summary>
        public static List<VMFolders> FetchAppFolderByFormID(long formID)
        {
            List<VMFolders> folders = new List<VMFolders>();
            foreach (DataRow row in TblAppFolder.FetchAppFolderByFormID(formID).Rows)
            {
                folders.Add(new VMFolders()
                {
                    FolderID = Convert.ToInt64(row["FolderID"]),
                    FolderName = Convert.ToString(row["FolderName"]),
                    FormID = Convert.ToInt64(row["FormID"])
                });
            }
            return folders;
        }

        /// <summary>
        /// Writes the folder row of this form.
        /// </summary>
        public int Save()
        {
            return TblAppFolder.SaveAppFolder(FormID, FolderID, FolderName);
        }
    }
}
