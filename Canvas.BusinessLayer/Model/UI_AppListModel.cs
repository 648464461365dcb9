using Canvas.Common;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One tile of the app list: a form (ItemType App) or a folder (ItemType Folder, ItemID being
    /// the folder id and AppName its name). Built from the rows of the TblForm listing queries.
    /// </summary>
    public class UI_AppListModel
    {
        public long ItemID { get; set; }

        public ApplicationEnums.ItemType ItemType { get; set; }

        /// <summary>
        /// Position of the item in the list it was read into
        /// </summary>
        public int ItemIndex { get; set; }

        public string AppName { get; set; }

        public int AppVersion { get; set; }

        /// <summary>
        /// The tile image. The client sets an image source here; the type stays object so this
        /// assembly carries no WPF type, and the XAML binding takes it as it is.
        /// </summary>
        public object AppImage { get; set; }

        public long ImageID { get; set; }

        public string Status { get; set; }

        public int AllowEmail { get; set; }

        public int ShowMenu { get; set; }

        public int RemRecall { get; set; }

        public string Editable { get; set; }

        public long ParentFormID { get; set; }

        public long WorkflowID { get; set; }

        public string CompressionQuality { get; set; }

        public string CompressionDimension { get; set; }

        public long FolderID { get; set; }

        public string FolderName { get; set; }

        public bool IsSelected { get; set; }

        public bool IsEditingCompletedSubmission { get; set; }
    }
}
