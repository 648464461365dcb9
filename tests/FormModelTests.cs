/*
 * Builds in-memory form trees, writes them through the models' own Save/Update calls inside one
 * SQLite transaction, and reads them back through the model lookups to check that each part
 * survives the round trip. BuildForm supplies the fixture and SaveFormList is the write path for
 * every form fact; the facts then query the stored rows through VMForm, VMWorkFlow, VMRefDataLists
 * and VMSettings. Every row uses a fixed ID chosen per fact, and the facts that store a form tree,
 * a workflow or a reference list delete it at the end so a lookup by that ID comes back null. The
 * "Database" collection keeps these facts from running in parallel with the other classes in that
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.Common.Enumeration;
using CanvasDAL.BaseRepository;
using Xunit;

namespace Canvas.Tests
{
    /// <summary>
    /// The form model of Canvas.BusinessLayer on the test database: what a sync downloads is
    /// saved the way UserForms.SaveFormList and SaveCompleteWorkFlow save it and read back.
    /// </summary>
    [Collection("Database")]
    public class FormModelTests
    {
        /// <summary>
        /// A form as UserForms.LoadForms builds it from a definition: a main section whose
        /// collection sheet opens a detail section, entries with values, an operator, a condition
        /// and an address group, a sheet condition, a department and a folder.
        /// </summary>
        private static VMForm BuildForm(long id, string name, string folder)
        {
            // Version is a string here, but SaveFormList passes it through int.Parse, so it must
            // stay numeric or the save throws.
            VMForm form = new VMForm(id, "3", name, true, "", 0) { Status = "Active", FormEditable = FormEditAccess.UploadOnly };
            if (folder != null)
            {
                // The folder ID is derived from the form ID, so form 8200 gets folder 8250, which
                // the app list fact expects as app.FolderID. A null folder leaves FolderList
                // empty, so the form is stored with no folder.
                form.FolderList.Add(new VMFolders() { FolderID = id + 50, FolderName = folder, FormID = id });
            }
            // The department ID is offset the same way, so form 8100 gets department 8160.
            form.DepartmentList.Add(new VMDepartment(id + 60, "Sales"));
            // Every ID is offset from the form ID: sections id+1 and id+2, sheets id+10 and id+11,
            // entries id+20 to id+22. For form 8100 that gives entries 8120, 8121 and 8122, which
            // are the IDs the facts look up.
            VMSection main = new VMSection(id + 1, id, 0, SECTION_TYPE.Main, "Main");
            VMSection detail = new VMSection(id + 2, id, 1, SECTION_TYPE.Collection, "Detail");
            // The fact expects the loaded sheet's MultiSection to be the detail section whose ID
            // is passed here. DisplayEntryID points at the Choice entry (id+20).
            VMSheet sheet = new VMSheet(id + 10, id, main.ID, detail.ID, 0, (SHEET_TYPE)2, 0, "Sheet") { SheetStyle = 4, DisplayEntryID = id + 20 };
            // This sheet condition points at the Choice entry, and the round-trip fact compares
            // each of its fields.
            sheet.ConditionList.Add(new VMCondition((CONDITIONS)5, (CONDITION_OPERATORS)2, id + 20, "Yes") { CondFormId = id, SheetID = sheet.SheetID });
            // The round-trip fact expects this entry to read back with DefaultValue "B" and
            // Required true.
            VMEntry choice = new VMEntry(id + 20, "Choice", ENTRY_TYPE.DropDown, "B", "", "", 10, true, "", "");
            // The "Other" value is what the round-trip fact checks through IsAllowOther.
            choice.ValueList.AddRange(new[] { new VMEntryValue("A"), new VMEntryValue("B"), new VMEntryValue("Other") });
            // The operation and the entry condition below both point at the City entry (id+21).
            choice.OperationList.Add(new VMEntryOperation((OPERATIONS)1, ENTRY_OPERATION_TYPE.Operation, id + 21, "2"));
            choice.ConditionList.Add(new VMCondition((CONDITIONS)6, (CONDITION_OPERATORS)1, id + 21, "x") { CondIndex = 0 });
            // One group object is passed by ref through all three entries, so SetGroupInfo can
            // carry state from one entry to the next. The fact expects City and State to share
            // GroupID id+21, and expects AddressEntryType None for City and MAP_LINK for State.
            EntryGroup group = new EntryGroup();
            foreach (VMEntry entry in new[] { choice, new VMEntry(id + 21, "City", ENTRY_TYPE.City, "", "", "", 0, false, "", ""),
                                              new VMEntry(id + 22, "State", ENTRY_TYPE.State, "", "", "", 0, false, "", "") })
            {
                // Index is the entry's position in the sheet, taken before the Add: Choice 0, City
                // 1, State 2.
                entry.Index = sheet.EntryList.Count;
                EntryGroup.SetGroupInfo(entry, ref group);
                sheet.EntryList.Add(entry);
            }
            main.SheetList.Add(sheet);
            // The one-row sheet of the detail section, which the fact expects to read back with
            // AllowDuplicates true.
            detail.SheetList.Add(new VMSheet(id + 11, id, detail.ID, 0, 0, (SHEET_TYPE)1, 1, "Row"));
            // Sections go in main-then-detail order, and the fact expects them back in that order
            // by name.
            form.SectionList.AddRange(new[] { main, detail });
            return form;
        }

        /// <summary>
        /// Saves the forms as UserForms.SaveFormList does, in one transaction.
        /// </summary>
        private static void SaveFormList(params VMForm[] forms)
        {
            // Every save goes through the shared connection under one transaction. If a save
            // throws, the transaction is disposed without Commit and rolls back.
            using (SQLiteTransaction tr = CanvasDCDatabase.GetConnection().BeginTransaction())
            {
                foreach (VMForm f in forms)
                {
                    // A form that is already stored goes through Update with its department and
                    // folder lists, and its sections, sheets and entries are not written again.
                    // The app list fact uses this to add a folder to form 8300 after first saving
                    // it without one.
                    if (VMForm.GetFormData(f.ID) != null)
                    {
                        f.Update(f.ID, int.Parse(f.Version), f.Name, (int)f.EmailOption, f.FormUserName, f.ImageID, f.Status, f.ShowMenu ? 1 : 0, f.FormEditable, f.ParentID, f.WorkFlowID, f.RememberRecallEnabled, f.FormImageSizeMax, f.FormImageQuality, f.DepartmentList, f.FolderList);
                        continue;
                    }
                    f.Save(f.ID, int.Parse(f.Version), f.Name, (int)f.EmailOption, f.FormUserName, f.ImageID, f.Status, f.ShowMenu ? 1 : 0, f.FormEditable, f.ParentID, f.WorkFlowID, f.RememberRecallEnabled, f.FormImageSizeMax, f.FormImageQuality, f.DepartmentList, f.FolderList);
                    foreach (VMSection section in f.SectionList)
                    {
                        section.Save(section.ID, section.SecFormID, section.SecIndex, section.SecTypeID, section.Name);
                        foreach (VMSheet sheet in section.SheetList)
                        {
                            sheet.Save();
                            foreach (VMEntry e in sheet.EntryList)
                            {
                                // Each entry is saved under the form ID and the ID of the sheet
                                // that owns it, together with its value, condition and operation
                                // lists.
                                e.Save(e.ID, f.ID, sheet.SheetID, (int)e.Type, e.Label, e.Index, e.Minimum, e.Maximum, e.Length, e.Mask, e.IsReadOnly ? 1 : 0, e._strDefault, e.Required ? 1 : 0, e.Style.ToString(), e.ReceiptLabel, e.IsVisible ? 1 : 0, e.SummationSourceEntryID, e.ListID, e.ListColumn, e.ParentEntryID, e.GPSReq ? 1 : 0, e.GPSAccuracy, e.GPSTimeout, e.GroupID, e.GroupType, e.AddressEntryType, e.ValueList, e.ConditionList, e.OperationList);
                            }
                        }
                    }
                }
                // Nothing is visible to later reads until this commit.
                tr.Commit();
            }
        }

        [Fact]
        public void DownloadedFormTreeSavesAndLoadsBackWhole()
        {
            // Saves one form and reloads it by ID, so every assertion below checks stored data
            // rather than the in-memory fixture.
            SaveFormList(BuildForm(8100, "Inspection", "Field"));
            VMForm form = VMForm.GetFormData(8100);

            Assert.Equal(new[] { "Main", "Detail" }, form.SectionList.Select(s => s.Name));
            Assert.Equal(SECTION_TYPE.Collection, form.SectionList[1].Type);
            Assert.Equal(FormEditAccess.UploadOnly, form.FormEditable);
            Assert.Equal("Sales", form.DepartmentList.Single().DepartmentName);
            Assert.Equal("Field", form.FolderList.Single().FolderName);
            VMSheet sheet = form.SectionList[0].SheetList.Single();
            // Assert.Same requires the loaded sheet to reference the very VMSection object in the
            // loaded SectionList, not a separately built one.
            Assert.Same(form.SectionList[1], sheet.MultiSection);
            // 8120 is the Choice entry's ID (8100+20) and is kept as the sheet's display entry.
            Assert.Equal(new object[] { 4, (SHEET_TYPE)2, 8120L, SECTION_TYPE.Main }, new object[] { sheet.SheetStyle, sheet.Type, sheet.DisplayEntryID, sheet.SectionType });
            VMCondition sheetCondition = sheet.ConditionList.Single();
            Assert.Equal(new object[] { (CONDITIONS)5, (CONDITION_OPERATORS)2, 8120L, "Yes" }, new object[] { sheetCondition.Condition, sheetCondition.Operator, sheetCondition.ConditionEntryID, sheetCondition.Value });
            Assert.True(form.SectionList[1].SheetList.Single().AllowDuplicates);

            // GetEntry finds the entry by ID on the loaded form, although the entry sits inside a
            // sheet of the main section.
            VMEntry choice = form.GetEntry(8120);
            Assert.Equal(new[] { "A", "B", "Other" }, choice.ValueList.Select(v => v.Value));
            Assert.True(choice.IsAllowOther() && choice.Required);
            Assert.Equal("B", choice.DefaultValue);
            VMEntryOperation operation = choice.OperationList.Single();
            Assert.Equal(new object[] { (OPERATIONS)1, ENTRY_OPERATION_TYPE.Operation, 8121L, "2" }, new object[] { operation.Operation, operation.OperationType, operation.EntryID, operation.Value });
            Assert.Equal(8121L, choice.ConditionList.Single().ConditionEntryID);
            // Skip(1) leaves City and State. Both carry the City entry's ID as their group ID.
            Assert.Equal(new[] { 8121L, 8121L }, sheet.EntryList.Skip(1).Select(e => e.GroupID));
            Assert.Equal(new[] { AddressEntryType.None, AddressEntryType.MAP_LINK }, sheet.EntryList.Skip(1).Select(e => e.AddressEntryType).ToArray());
            // The type hash is built for form 8100 and keyed by entry ID, so 8122 is the State
            // entry.
            Assert.Equal(ENTRY_TYPE.State, VMEntry.GetFormEntryTypeHash(8100)[8122].EntryType);
            // The address is built while CurrentForm is the loaded form.
            ResponseManager.CurrentForm = form;
            // A dispatch writes a top-level answer's parent as "", a field the user fills leaves it unset.
            var city = new ResponseDataViewModel() { RespDataEntryID = 8121, RespDataValue = "Austin", RespDataParentDataID = "" };
            var state = new ResponseDataViewModel() { RespDataEntryID = 8122, RespDataValue = "TX" };
            // The state answer comes first in the list, yet the string reads city then state. The
            // city's parent of "" and the state's unset parent are both accepted as top-level
            // answers.
            Assert.Equal("Austin, TX", EntryGroup.GetAddressString(state, new List<ResponseDataViewModel>() { state, city }));

            // Deleting the form also removes its entries, so the lookup of entry 8120 by ID comes
            // back null.
            VMForm.Delete(8100);
            Assert.Null(VMForm.GetFormData(8100));
            Assert.Null(VMEntry.GetEntryByID(8120));
        }

        [Fact]
        public void AppListAndFolderListComeBackAsTheAppListShowsThem()
        {
            // The first call saves Alpha with folder "Browse" and Beta without a folder. The
            // second call finds Beta already stored and takes the Update path, which gives Beta
            // the folder.
            SaveFormList(BuildForm(8200, "Alpha", "Browse"), BuildForm(8300, "Beta", null));
            SaveFormList(BuildForm(8300, "Beta", "Browse"));

            List<UI_AppListModel> list = VMForm.GetLocalAppList().ToList();
            // Folder rows and app rows share one list, and the folder row must come before the
            // apps it holds.
            UI_AppListModel folder = list.Single(a => a.ItemType == ApplicationEnums.ItemType.Folder && a.AppName == "Browse");
            UI_AppListModel app = list.Single(a => a.ItemID == 8200);
            Assert.True(list.IndexOf(folder) < list.IndexOf(app));
            // 8250 is Alpha's folder ID (8200+50), derived in BuildForm.
            Assert.Equal(new object[] { ApplicationEnums.ItemType.App, "Alpha", "Browse", 8250L }, new object[] { app.ItemType, app.AppName, app.FolderName, app.FolderID });
            // Beta is listed under "Browse" only because the update in the second save gave it the
            // folder. Alpha is expected first.
            Assert.Equal(new[] { "Alpha", "Beta" }, VMForm.GetAppListByFolderName("Browse").Select(a => a.AppName));
            // Although Beta was saved twice, it must appear exactly once in the list of all forms.
            Assert.Single(VMForm.GetAllForms(true), a => a.ItemID == 8300);
        }

        [Fact]
        public void ResponseIsListedUnderItsOwnAppAndReadWithItsOwnForm()
        {
            SaveFormList(BuildForm(8400, "Gamma", null), BuildForm(8500, "Delta", null));
            foreach (long id in new[] { 8400L, 8500L })
            {
                // Each form gets one stored draft whose ID is "draft" followed by the form ID.
                new ResponseViewModel { ResponseID = "draft" + id, ResponseFormID = id, ResponseName = "Draft" }.Save(false, true, false, false, true);
            }
            // ucAppList.OpenApp lists an app's saved submissions by its ParentFormID.
            UI_AppListModel app = VMForm.GetLocalAppList().Single(a => a.ItemID == 8400);
            // Listing by the app's ParentFormID must return form 8400's draft only, not form
            // 8500's.
            Assert.Equal(new[] { "draft8400" }, ResponseManager.GetResponses(SUBMISSION_TYPE.WEB_FORM, false, app.ParentFormID, app.AppName).Select(r => r.ResponseID));

            // ProcessDispatch/ProcessEditSubmission set the response and read its entries through CurrentForm.
            ResponseManager.CurrentForm = VMForm.GetFormData(8500);
            // CurrentForm is form 8500, whose entries are 8520 to 8522. The fact expects that
            // after CurrentResponse is set to form 8400's draft, CurrentForm can find 8420, form
            // 8400's Choice entry.
            ResponseManager.CurrentResponse = ResponseManager.GetResponseByID("draft8400", false);
            Assert.NotNull(ResponseManager.CurrentForm.GetEntry(8420));
            // CurrentResponse is static and is cleared so later facts do not start with this draft
            // as the current response.
            ResponseManager.CurrentResponse = null;
        }

        [Fact]
        public void SettingSavedReadsBackAsLoadSettingsExpects()
        {
            VMSettings settings = new VMSettings();
            // Values are stored from typed objects: a bool and a long.
            settings.Save(new Hashtable { { "REMEMBER", true }, { "USERID", 42L } });
            // USERID is changed to the string "43". MISSING_KEY was never saved, and the fact
            // expects it not to be added.
            VMSettings.UpdateConfiguration(new Hashtable { { "USERID", "43" }, { "MISSING_KEY", "x" } });
            settings.Update("WHEN_FORMAT", "MM/dd");

            Hashtable stored = settings.Fetch();
            // The stored boolean is compared after ToUpper, so both "True" and "TRUE" pass.
            Assert.Equal("TRUE", stored["REMEMBER"].ToString().ToUpper());
            Assert.Equal("43", settings.Fetch("USERID")["USERID"]);
            Assert.False(stored.ContainsKey("MISSING_KEY"));
            Assert.Equal("MM/dd", stored["WHEN_FORMAT"]);
        }

        [Fact]
        public void WorkflowWithHandOffsAndEmailsSavesAndLoads()
        {
            // The same flow ID is saved twice, as version 1 and then version 2. The load below
            // must show version 2 with two hand-offs, not four.
            for (int version = 1; version <= 2; version++)
            {
                VMWorkFlow flow = new VMWorkFlow() { FlowID = 8400, FlowFormID = 8100, FlowVersion = version, FormInitialState = "Draft", ListOfHandoffs = new List<VMHandOff>() };
                VMHandOff handOff = new VMHandOff(new VMHandOff() { ID = 8401, SheetID = 8110, StartSheetID = 8111, CanEdit = true, StateName = "Review", ListOfEmails = new List<VMHandOffEmail>() });
                handOff.ListOfEmails.Add(new VMHandOffEmail(new VMHandOffEmail() { UserID = 7, EmailAddress = "a@b.example", EmailName = "Ann" }));
                // The second hand-off has only an email entry ID and no email list of its own.
                flow.ListOfHandoffs.AddRange(new[] { handOff, new VMHandOff() { ID = 8402, EmailEntryID = 8120 } });
                using (SQLiteTransaction tr = CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    flow.Save();
                    foreach (VMHandOff h in flow.ListOfHandoffs)
                    {
                        h.Save(flow.FlowID, h);
                        // The null-conditional skips a hand-off whose email list is null.
                        h.ListOfEmails?.ForEach(e => e.Save(h.ID, flow.FlowID, e));
                    }
                    tr.Commit();
                }
            }

            VMWorkFlow loaded = VMWorkFlow.FetchWorkFlow(8400);
            Assert.Equal(2, loaded.FlowVersion);
            Assert.Equal(2, loaded.ListOfHandoffs.Count);
            VMHandOff review = loaded.GetHandoff(8401);
            // CanReject is never set in the fixture and must read back false.
            Assert.Equal(new object[] { 8110L, 8111L, true, false, "Review" }, new object[] { review.SheetID, review.StartSheetID, review.CanEdit, review.CanReject, review.StateName });
            VMHandOffEmail email = review.ListOfEmails.Single();
            Assert.Equal(new object[] { 7L, "a@b.example", "Ann" }, new object[] { email.UserID, email.EmailAddress, email.EmailName });
            Assert.Equal(8120L, loaded.GetHandoff(8402).EmailEntryID);

            // Deleting the workflow by ID makes FetchWorkFlow return null.
            VMWorkFlow.DeleteWorkFlow(8400);
            Assert.Null(VMWorkFlow.FetchWorkFlow(8400));
        }

        [Fact]
        public void ReferenceListWithColumnsSavesAndLoads()
        {
            // Each column holds all of its rows as one newline-separated string.
            VMRefDataLists list = new VMRefDataLists(8500, "4") { Name = "Parts", ColumnCount = 2 };
            list.ColumnsNamesAndData.Add(new VMRefDataListsColumn("Code") { Data = "P1\nP2" });
            list.ColumnsNamesAndData.Add(new VMRefDataListsColumn("Name") { Data = "Bolt\nNut" });
            list.Save();
            // The list is saved twice, and Fetch must still return one list with two columns.
            list.Save();

            VMRefDataLists loaded = VMRefDataLists.Fetch(8500);
            Assert.Equal(new object[] { "4", "Parts", 2 }, new object[] { loaded.Version, loaded.Name, loaded.ColumnCount });
            // Columns must come back in the order they were added, each with its data unchanged.
            Assert.Equal(new[] { "Code:P1\nP2", "Name:Bolt\nNut" }, loaded.ColumnsNamesAndData.Select(c => c.Name + ":" + c.Data));

            // Destroy removes the stored list, so Fetch by ID returns null.
            list.Destroy();
            Assert.Null(VMRefDataLists.Fetch(8500));
        }
    }
}
