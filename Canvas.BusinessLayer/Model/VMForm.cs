using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Canvas.Common;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A form (app) with its sections, departments and folders (a Form row with the rows below
    /// it), and the app list read from the Form table.
    /// </summary>
    public class VMForm
    {
        private static List<long> _refListIDs = new List<long>();

        public VMForm()
        {
            SectionList = new List<VMSection>();
            DepartmentList = new List<VMDepartment>();
            FolderList = new List<VMFolders>();
        }

        public VMForm(long id, string version, string name, bool rememberRecall, string userName, long imageID) : this()
        {
            ID = id;
            Version = version;
            Name = name;
            RememberRecallEnabled = rememberRecall;
            FormUserName = userName;
            ImageID = imageID;
        }

        /// <summary>
        /// The reference lists used by the entries of the form read last by GetFormData
        /// </summary>
        public static List<long> RefListIDs
        {
            get { return _refListIDs; }
        }

        public long ID { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string FormUserName { get; set; }

        public long ImageID { get; set; }

        public FOR_EMAIL_OPTIONS EmailOption { get; set; }

        public string Status { get; set; }

        public bool ShowMenu { get; set; }

        /// <summary>
        /// One of the FormEditAccess values
        /// </summary>
        public int FormEditable { get; set; }

        /// <summary>
        /// The first version of the form, shared by its later versions
        /// </summary>
        public long ParentID { get; set; }

        public long WorkFlowID { get; set; }

        public VMWorkFlow Workflow { get; set; }

        public bool RememberRecallEnabled { get; set; }

        public int FormImageSizeMax { get; set; }

        public int FormImageQuality { get; set; }

        public List<VMSection> SectionList { get; set; }

        public List<VMDepartment> DepartmentList { get; set; }

        public List<VMFolders> FolderList { get; set; }

        /// <summary>
        /// Writes a new form with its departments and folders; sections are written by their own
        /// Save.
        /// </summary>
        public int Save(long id, int version, string name, int allowEmail, string userName, long imageID, string status, int showMenu,
                        int editable, long parentID, long workFlowID, bool rememberRecall, int imageSizeMax, int imageQuality,
                        List<VMDepartment> departments, List<VMFolders> folders)
        {
            int result = TblForm.Save(id, version, name, allowEmail, userName, imageID, status, showMenu, editable, parentID, workFlowID,
                rememberRecall ? 1 : 0, imageSizeMax, imageQuality);
            SaveDepartmentsAndFolders(id, departments, folders);
            return result;
        }

        /// <summary>
        /// Rewrites the form row of a stored form and replaces its departments and folders.
        /// </summary>
        public int Update(long id, int version, string name, int allowEmail, string userName, long imageID, string status, int showMenu,
                          int editable, long parentID, long workFlowID, bool rememberRecall, int imageSizeMax, int imageQuality,
                          List<VMDepartment> departments, List<VMFolders> folders)
        {
            int result = TblForm.Update(id, version, name, allowEmail, userName, imageID, status, showMenu, editable, parentID, workFlowID,
                rememberRecall ? 1 : 0, imageSizeMax, imageQuality);
            TblDepartment.DeleteFormDepartments(id);
            TblAppFolder.DeleteAppFolder(id);
            SaveDepartmentsAndFolders(id, departments, folders);
            return result;
        }

        private static void SaveDepartmentsAndFolders(long formID, List<VMDepartment> departments, List<VMFolders> folders)
        {
            if (departments != null)
            {
                foreach (VMDepartment department in departments)
                {
                    department.Save(formID);
                }
            }
            if (folders != null)
            {
                foreach (VMFolders folder in folders)
                {
                    folder.FormID = formID;
                    folder.Save();
                }
            }
        }

        /// <summary>
        /// Removes a form with everything stored below it.
        /// </summary>
        public static int Delete(long formID)
        {
            VMForm form = GetFormData(formID);
            if (form != null)
            {
                foreach (VMSection section in form.SectionList)
                {
                    foreach (VMSheet sheet in section.SheetList)
                    {
                        sheet.Delete();
                    }
                    TblSection.Delete(section.ID);
                }
            }
            TblDepartment.DeleteFormDepartments(formID);
            TblAppFolder.DeleteAppFolder(formID);
            return TblForm.Delete(formID);
        }

        /// <summary>
        /// Reads a stored form with its sections, sheets, entries, departments and folders, and
        /// links collection sheets to their detail sections; null when the form is not stored.
        /// RefListIDs then holds the reference lists its entries use.
        /// </summary>
        public static VMForm GetFormData(long formID)
        {
            DataTable forms = TblForm.Fetch(formID);
            if (forms.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = forms.Rows[0];
            VMForm form = new VMForm(formID, RowValue.Str(row, "FormVersion"), RowValue.Str(row, "FormName"),
                RowValue.Int(row, "FormRemRecall") != 0, RowValue.Str(row, "FormUsername"), RowValue.Long(row, "ImageID"));
            form.EmailOption = (FOR_EMAIL_OPTIONS)RowValue.Int(row, "FormAllowEmail");
            form.Status = RowValue.Str(row, "Status");
            form.ShowMenu = RowValue.Int(row, "FormShowMenu") != 0;
            form.FormEditable = RowValue.Int(row, "FormEditable");
            form.ParentID = RowValue.Long(row, "FormParentID");
            form.WorkFlowID = RowValue.Long(row, "FormWorkFlowID");
            form.FormImageSizeMax = RowValue.Int(row, "FormImageSizeMax");
            form.FormImageQuality = RowValue.Int(row, "FormImageQuality");
            form.DepartmentList = VMDepartment.FetchAll(formID);
            form.FolderList = VMFolders.FetchAppFolderByFormID(formID);
            form.SectionList = VMSection.FetchFormSections(formID);

            foreach (VMSection section in form.SectionList)
            {
                foreach (VMSheet sheet in section.SheetList)
                {
                    if (sheet.MultiSectionID > 0)
                    {
                        sheet.MultiSection = form.SectionList.Find(s => s.ID == sheet.MultiSectionID);
                    }
                    foreach (VMEntry entry in sheet.EntryList)
                    {
                        if (entry.ListID > 0 && !RefListIDs.Contains(entry.ListID))
                        {
                            RefListIDs.Add(entry.ListID);
                        }
                    }
                }
            }
            return form;
        }

        /// <summary>
        /// The entry with the given id anywhere in the form, or null.
        /// </summary>
        public VMEntry GetEntry(long entryID)
        {
            foreach (VMSection section in SectionList)
            {
                foreach (VMSheet sheet in section.SheetList)
                {
                    VMEntry entry = sheet.EntryList.Find(e => e.ID == entryID);
                    if (entry != null)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as GetEntry.
        /// </summary>
        public VMEntry GetEntryDefinition(long entryID)
        {
            return GetEntry(entryID);
        }

        /// <summary>
        /// The stored name of a form, "" when it is not stored.
        /// </summary>
        public static string GetFormNameByFormID(long formID)
        {
            return TblForm.GetFormNameByFormID(formID);
        }

        /// <summary>
        /// Every stored form as an app item, once per form; retired forms only when asked for.
        /// </summary>
        public static List<UI_AppListModel> GetAllForms(bool includeRetired)
        {
            List<UI_AppListModel> apps = new List<UI_AppListModel>();
            foreach (DataRow row in TblForm.Fetch(null).Rows)
            {
                UI_AppListModel app = ToAppItem(row, apps.Count);
                if (!apps.Exists(a => a.ItemID == app.ItemID) &&
                    (includeRetired || !string.Equals(app.Status, "retired", StringComparison.OrdinalIgnoreCase)))
                {
                    apps.Add(app);
                }
            }
            return apps;
        }

        /// <summary>
        /// The app list: one folder item per folder, in the order the folders are first met, then
        /// every form as an app item carrying its folder (forms ordered by name, parent and
        /// version).
        /// </summary>
        public static ObservableCollection<UI_AppListModel> GetLocalAppList()
        {
            DataTable rows = TblForm.GetLocalAppList();
            List<UI_AppListModel> folders = new List<UI_AppListModel>();
            List<UI_AppListModel> apps = new List<UI_AppListModel>();
            foreach (DataRow row in rows.Rows)
            {
                UI_AppListModel app = ToAppItem(row, 0);
                apps.Add(app);
                if (row["FolderID"] != DBNull.Value && !folders.Exists(f => f.FolderName == app.FolderName))
                {
                    folders.Add(new UI_AppListModel()
                    {
                        ItemID = app.FolderID,
                        ItemType = ApplicationEnums.ItemType.Folder,
                        AppName = app.FolderName,
                        FolderID = app.FolderID,
                        FolderName = app.FolderName
                    });
                }
            }
            folders.AddRange(apps);
            for (int i = 0; i < folders.Count; i++)
            {
                folders[i].ItemIndex = i;
            }
            return new ObservableCollection<UI_AppListModel>(folders);
        }

        /// <summary>
        /// The forms filed under the named folder, as app items ordered by name.
        /// </summary>
        public static ObservableCollection<UI_AppListModel> GetAppListByFolderName(string folderName)
        {
            ObservableCollection<UI_AppListModel> apps = new ObservableCollection<UI_AppListModel>();
            foreach (DataRow row in TblForm.GetAppListByFolderName(folderName).Rows)
            {
                apps.Add(ToAppItem(row, apps.Count));
            }
            return apps;
        }

        private static UI_AppListModel ToAppItem(DataRow row, int index)
        {
            return new UI_AppListModel()
            {
                ItemID = RowValue.Long(row, "FormID"),
                ItemType = ApplicationEnums.ItemType.App,
                ItemIndex = index,
                AppName = RowValue.Str(row, "FormName"),
                AppVersion = RowValue.Int(row, "FormVersion"),
                ImageID = RowValue.Long(row, "ImageID"),
                Status = RowValue.Str(row, "Status"),
                AllowEmail = RowValue.Int(row, "FormAllowEmail"),
                ShowMenu = RowValue.Int(row, "FormShowMenu"),
                RemRecall = RowValue.Int(row, "FormRemRecall"),
                Editable = RowValue.Str(row, "FormEditable"),
                // A first version has no parent (0): it heads its own versions.
                ParentFormID = RowValue.Long(row, "FormParentID") > 0 ? RowValue.Long(row, "FormParentID") : RowValue.Long(row, "FormID"),
                WorkflowID = RowValue.Long(row, "FormWorkFlowID"),
                CompressionQuality = RowValue.Str(row, "FormImageQuality"),
                CompressionDimension = RowValue.Str(row, "FormImageSizeMax"),
                FolderID = row.Table.Columns.Contains("FolderID") ? RowValue.Long(row, "FolderID") : 0,
                FolderName = row.Table.Columns.Contains("FolderName") ? RowValue.Str(row, "FolderName") : string.Empty
            };
        }
    }
}
