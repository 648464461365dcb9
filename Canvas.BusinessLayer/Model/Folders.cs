using System.Collections.Generic;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A folder with the apps it holds, as the submission history filter lists them.
    /// </summary>
    public class Folders
    {
        public VMFolders Folder { get; set; }

        public List<UI_AppListModel> FolderAppsList { get; set; }
    }
}
