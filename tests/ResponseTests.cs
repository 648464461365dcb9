/*
 * Drives ResponseManager and the related services against the test database along the paths the
 * app uses: drafts, copies, uploads, dispatches, hand-offs, remember/recall, reference lists,
 * conditions and XML parsing. NewForm writes a form and one text entry straight through TblForm
 * and TblEntry under a fresh ID from a static counter. NewResponse then makes a response for that
 * form the current one and gives it a single answer. ResponseManager keeps its state in static
 * members such as CurrentForm, CurrentResponse, ReferenceDataList and RecalledResponses. Facts
 * therefore set that state just before use, and some clear CurrentResponse afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.Common.Enumeration;
using CanvasDAL;
using Xunit;

namespace Canvas.Tests
{
    /// <summary>
    /// The response jobs over the real database: drafts, submit, dispatches, hand-offs,
    /// remember/recall, reference lists, form conditions and the XML the server sends.
    /// </summary>
    [Collection("Database")]
    public class ResponseTests
    {
        /// <summary>
        /// Shared by every fact and never reset, so each NewForm call in a run gets a new ID: the
        /// first is 9001.
        /// </summary>
        private static long _nextID = 9000;

        /// <summary>
        /// A stored form with one text entry, and its model.
        /// </summary>
        private static VMForm NewForm(out VMEntry entry)
        {
            // The same ID is used for the form row and its single entry row, so the entry's ID
            // equals the form's.
            long id = ++_nextID;
            TblForm.Save(id, 1, "Form" + id, 0, "user", 0, "Active", 1, 1, 0, 0, 0, 1024, 80);
            TblEntry.Save(id, id, 1, (int)ENTRY_TYPE.TEXT, "Name", 0, "", "", 50, "", 0, "", 0, "", "", 1, 0, 0, "", 0, 0, 0, 0, 0, GroupType.None, AddressEntryType.None);
            entry = new VMEntry(id, "Name", ENTRY_TYPE.TEXT, "", "", "", 50, false, "", "");
            // The returned model has no sections. The entry model comes back separately through
            // the out parameter and is not attached to the form.
            return new VMForm(id, "1", "Form" + id, false, "user", 0);
        }

        /// <summary>
        /// A response answered "value", built as the sync engine builds received responses.
        /// </summary>
        private static ResponseViewModel NewResponse(VMForm form, VMEntry entry, string value)
        {
            // The response is created for the form and becomes CurrentResponse. The answer object
            // for the entry is then created on it and given the value.
            ResponseManager.InitializeCurrentResponse(form, false);
            ResponseManager.InitializeResponseData(entry, null).RespDataValue = value;
            return ResponseManager.CurrentResponse;
        }

        [Fact]
        public void DraftIsFilledSavedAndListedBack()
        {
            VMEntry entry;
            VMForm form = NewForm(out entry);
            ResponseManager.InitializeCurrentResponse(form, true);
            ResponseViewModel response = ResponseManager.CurrentResponse;
            // The response row is stored before any answer exists. The answer, name and sheet
            // index are added afterwards.
            response.Save(false, false, false, false, true);
            ResponseManager.InitializeResponseData(entry, null).RespDataValue = "Ann";
            response.ResponseName = "Visit";
            response.ResponseSavedSheetIndex = 2;
            // SaveResponses stores the answer list and must report one row for the single answer.
            Assert.Equal(1, ResponseDataViewModel.SaveResponses(response.ResponseDataList));
            response.UpdateSectionAndSheet();

            // The listing for the form is expected to show the name and sheet index that were set
            // after the first Save.
            ResponseViewModel listed = ResponseManager.GetResponses(SUBMISSION_TYPE.WEB_FORM, false, form.ID, form.Name).Single();
            Assert.Equal("Visit", listed.ResponseName);
            Assert.Equal(2, listed.ResponseSavedSheetIndex);
            // Loading by ID with true brings back the answers, from which the entry's value is
            // read.
            Assert.Equal("Ann", ResponseManager.GetResponseByID(response.ResponseID, true).GetResponseValueForEntryID(entry.ID, null, false));
        }

        [Fact]
        public void AnswerOnScreenAfterADraftSaveGoesIntoTheSavedCopy()
        {
            VMEntry entry;
            ResponseViewModel response = NewResponse(NewForm(out entry), entry, "Ann");
            response.Save(true, true, false, false, true);
            // This keeps a reference to the original response's answer object, as the screen
            // would.
            ResponseDataViewModel onScreen = response.ResponseDataList[0];
            ResponseViewModel copy = ResponseManager.CopyResponse(response, DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The edit is made on the original's answer after the copy was taken. The fact expects
            // the copy's stored answer to be "Bob".
            onScreen.RespDataValue = "Bob";
            copy.Save(true, true, true, false, true);
            Assert.Equal("Bob", ResponseManager.GetResponseByID(copy.ResponseID, true).ResponseDataList.Single().RespDataValue);
        }

        [Fact]
        public void CompletedResponseIsSelectedForUploadWithItsPhotoChunks()
        {
            VMEntry entry;
            VMForm form = NewForm(out entry);
            ResponseViewModel response = NewResponse(form, entry, "No Change");
            // The string is 10 characters longer than one chunk, and the fact expects it to split
            // into 2 chunks.
            string photo = new string('A', ImageProcessor.CHUNK_SIZE + 10);
            ResponseDataViewModel data = response.ResponseDataList[0];
            data.RespDataContentGUID = Guid.NewGuid().ToString();
            data.RespDataChunkObj = new PhotoFieldModel { ImageChunks = ImageProcessor.SplitImageToChunks(photo) };
            // Marking the response NOT_SYNCED is what makes it a completed response waiting for
            // upload.
            response.ResponseStatus = (int)RESPONSE_STATUS.NOT_SYNCED;
            Assert.True(response.Save(true, true, true, false, true) > 0);

            // Completed responses are expected in the list read with APPROVED and true.
            Assert.Contains(ResponseManager.GetResponses(RESPONSE_STATUS.APPROVED, true), r => r.ResponseID == response.ResponseID);
            // The pending list (ucPendingSubmisisons) reviews the answers of the responses it reads.
            Assert.Equal("No Change", ResponseManager.GetResponses(SUBMISSION_TYPE.PENDINGUPLOAD).Single(r => r.ResponseID == response.ResponseID).GetResponseValueForEntryID(entry.ID, null, false));
            // Chunks are grouped by response ID. Joined in order, they must rebuild the original
            // photo string.
            PhotoFieldModel upload = ResponseManager.FetchAllResponseDataChunk()[response.ResponseID].Single();
            Assert.Equal(new[] { data.RespDataContentGUID, photo }, new[] { upload.ContentGUID, string.Concat(upload.ImageChunks) });
            Assert.Equal(2, upload.ImageChunks.Count);
            Assert.True(response.HasContentToUpload());
        }

        [Fact]
        public void DraftPhotoIsUploadedWithItsCompletedCopy()
        {
            VMEntry entry;
            ResponseViewModel draft = NewResponse(NewForm(out entry), entry, "Captured");
            draft.ResponseDataList[0].RespDataContentGUID = Guid.NewGuid().ToString();
            // The photo is set on the draft, not on the completed copy made below.
            draft.ResponseDataList[0].RespDataChunkObj = new PhotoFieldModel { ImageChunks = { "AAAA", "BBBB" } };
            draft.Save(true, true, false, false, true);

            ResponseViewModel copy = ResponseManager.CopyResponse(draft, DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            copy.ResponseStatus = (int)RESPONSE_STATUS.NOT_SYNCED;
            copy.Save(true, true, true, false, true);

            Assert.Contains(ResponseManager.GetResponses(RESPONSE_STATUS.APPROVED, true), r => r.ResponseID == copy.ResponseID);
            // The draft's chunks must be found under the copy's response ID.
            Assert.Equal(new[] { "AAAA", "BBBB" }, ResponseManager.FetchAllResponseDataChunk()[copy.ResponseID].Single().ImageChunks);
        }

        [Fact]
        public void DispatchIsListedAndWithdrawn()
        {
            VMEntry entry;
            VMForm form = NewForm(out entry);
            ResponseViewModel response = NewResponse(form, entry, "Site 4");
            // The empty date is expected to be read back as empty, as the later length check
            // shows.
            response.ResponseDT = string.Empty;
            // The form ID serves only as a unique dispatch ID for the lookup below.
            response.ResponseDispatchID = form.ID;
            response.ResponseStatus = (int)RESPONSE_STATUS.DISPATCH;
            response.Save(true, false, false, false, true);
            // The dispatch is read back as received, then moved to NEW through UpdateStatus.
            ResponseViewModel received = ResponseManager.GetResponses(RESPONSE_STATUS.DISPATCH, false).Single(r => r.ResponseID == response.ResponseID);
            received.ResponseStatus = (int)RESPONSE_STATUS.NEW;
            received.UpdateStatus();

            // A NEW dispatch must still be listed both among dispatches and under its app.
            Assert.Contains(ResponseManager.GetResponses(SUBMISSION_TYPE.DISPATCH), r => r.ResponseID == response.ResponseID);
            Assert.Contains(ResponseManager.GetResponses(SUBMISSION_TYPE.WEB_FORM, false, form.ID, form.Name), r => r.ResponseID == response.ResponseID);
            ResponseViewModel withdrawn = ResponseManager.GetResponseByDispatchID(form.ID);
            Assert.Equal(0, withdrawn.ResponseDT.Length);
            // Delete must remove exactly one row, after which the response is gone by ID.
            Assert.Equal(1, withdrawn.Delete());
            Assert.Null(ResponseManager.GetResponseByID(response.ResponseID, false));
        }

        [Fact]
        public void ReceivedHandOffIsListedAsAssigned()
        {
            VMEntry entry;
            VMForm form = NewForm(out entry);
            ResponseViewModel response = new ResponseViewModel { ResponseID = Guid.NewGuid().ToString(), ResponseFormID = form.ID, ResponseHandOffID = 3, ResponseWorkFlowID = 8 };
            // The master GUID equals the response's own ID, and the assigned hand-off table is
            // searched by that GUID.
            response.ResponseMasterGUID = response.ResponseID;
            response.Save(true, false, false, false, true);

            Assert.Contains(ResponseManager.GetAllAssignedHandOffs().Rows.Cast<System.Data.DataRow>(), r => r["ResponseMasterGUID"].ToString() == response.ResponseID);
            Assert.Contains(ResponseManager.GetResponses(SUBMISSION_TYPE.WEB_FORM, false, form.ID, form.Name), r => r.ResponseID == response.ResponseID);
        }

        [Fact]
        public void RememberedValueComesBackOnRecallUntilForgotten()
        {
            // The last argument true stores "site" as remembered, and LoadRememberRecallResponse
            // refills RecalledResponses from storage.
            ResponseManager.UpdateRememberData(new List<KeyValueData> { new KeyValueData("site", "North", ResponseDataType.Remember, true) });
            ResponseManager.LoadRememberRecallResponse();
            Assert.Equal("North", ResponseManager.RecalledResponses["site"]);

            // The same key with false forgets it, so after reloading the key is gone.
            ResponseManager.UpdateRememberData(new List<KeyValueData> { new KeyValueData("site", "North", ResponseDataType.Remember, false) });
            ResponseManager.LoadRememberRecallResponse();
            Assert.False(ResponseManager.RecalledResponses.ContainsKey("site"));
        }

        [Fact]
        public void ReferenceListRoundTrips()
        {
            VMRefDataLists list = new VMRefDataLists(77, "2") { Name = "Colors", ColumnCount = 2 };
            // "Blue" appears twice in the Color column.
            list.ColumnsNamesAndData.Add(new VMRefDataListsColumn("Color") { Data = "Red\nBlue\nBlue" });
            list.ColumnsNamesAndData.Add(new VMRefDataListsColumn("Shade") { Data = "Crimson\nNavy\nSky" });
            // SaveLists writes whatever ReferenceDataManager.ReferenceDataList holds, so the list
            // is placed there first.
            ReferenceDataManager.ReferenceDataList = new List<VMRefDataLists> { list };
            Assert.True(ReferenceDataManager.SaveLists());

            // List 77 is loaded for use, which GetReferenceDataValues reads from.
            ReferenceDataManager.SetFormReferenceLists(new List<long> { 77 });
            VMEntry entry = new VMEntry(1, "Color", ENTRY_TYPE.DROP_DOWN, "", "", "", 0, false, "", "") { ListID = 77, ListColumn = "Color" };
            // The duplicate "Blue" comes back once, keeping first-seen order.
            Assert.Equal(new[] { "Red", "Blue" }, ReferenceDataManager.GetReferenceDataValues(entry, null, true, "").Select(v => v.Value));

            // A cascading entry offers the rows of its parent entry's answer.
            VMEntry shade = new VMEntry(2, "Shade", ENTRY_TYPE.DROP_DOWN, "", "", "", 0, false, "", "") { ListID = 77, ListColumn = "1", ParentEntryID = 1 };
            VMForm form = new VMForm(8877, "1", "Colors", false, "", 0);
            form.SectionList.Add(new VMSection(1, form.ID, 0, SECTION_TYPE.Main, "Main"));
            form.SectionList[0].SheetList.Add(new VMSheet(1, form.ID, 1, 0, 0, SHEET_TYPE.NULL, 0, "Sheet") { EntryList = { entry, shade } });
            // The parent's answer is read from the current response, so a form holding both
            // entries is made current and the parent is answered "Blue".
            ResponseManager.InitializeCurrentResponse(form, false);
            ResponseManager.InitializeResponseData(entry, null).RespDataValue = "Blue";
            // Both rows whose Color is "Blue" give their Shade: Navy and Sky.
            Assert.Equal(new[] { "Navy", "Sky" }, ReferenceDataManager.GetReferenceDataValues(shade, null, true, "").Select(v => v.Value));
        }

        [Fact]
        public void DispatchedValueOfAValueListIsCheckedUnlessItAllowsOther()
        {
            VMEntry entry = new VMEntry(1, "Choice", ENTRY_TYPE.DropDown, "", "", "", 0, false, "", "");
            entry.ValueList.AddRange(new[] { new VMEntryValue("A"), new VMEntryValue("B") });
            ResponseDataViewModel typed = new ResponseDataViewModel { RespDataValue = "Typed" };
            // "Typed" is not in A or B, so a list without "Other" rejects it.
            Assert.False(typed.IsValid(entry, false));
            entry.ValueList.Add(new VMEntryValue("Other"));
            // Once "Other" is in the list, any typed value is accepted.
            Assert.True(typed.IsValid(entry, false));
        }

        [Fact]
        public void SheetConditionDecidesVisibility()
        {
            VMEntry entry;
            VMForm form = NewForm(out entry);
            NewResponse(form, entry, "Yes");
            // The expected value is "yes" while the answer is "Yes", so EQUAL must compare without
            // regard to case.
            List<VMCondition> equalsYes = new List<VMCondition> { new VMCondition(CONDITIONS.EQUAL, 0, entry.ID, "yes") };
            List<VMCondition> equalsNo = new List<VMCondition> { new VMCondition(CONDITIONS.EQUAL, 0, entry.ID, "No") };

            Assert.True(FormUtility.IsConditionsMet(equalsYes));
            // A condition whose value differs from the answer must fail.
            Assert.False(FormUtility.IsConditionsMet(equalsNo));
        }

        [Fact]
        public void HandOffSubmissionChecksTheSheetsUpToTheHandOffOnly()
        {
            // Sample form 1002 of stubs/SyncService: Request is filled and handed off at its sheet,
            // Approval's required Decision is the next user's.
            VMForm form = new VMForm(1002, "1", "Equipment Request", false, "", 0) { ShowMenu = true };
            VMSection section = new VMSection(21, form.ID, 0, SECTION_TYPE.Collection, "Equipment request");
            VMEntry equipment = new VMEntry(2111, "Equipment", ENTRY_TYPE.TEXT, "", "", "", 100, true, "", "") { IsVisible = true };
            VMEntry decision = new VMEntry(2121, "Decision", ENTRY_TYPE.SingleSelect, "", "", "", 0, true, "", "") { IsVisible = true };
            // Request holds the filled entry. Approval's Decision is required and never answered.
            section.SheetList.Add(new VMSheet(211, form.ID, section.ID, 0, 0, SHEET_TYPE.NULL, 0, "Request") { EntryList = { equipment } });
            section.SheetList.Add(new VMSheet(212, form.ID, section.ID, 0, 1, SHEET_TYPE.NULL, 0, "Approval") { EntryList = { decision } });
            form.SectionList.Add(section);
            ResponseManager.InitializeCurrentResponse(form, false);
            ResponseManager.InitializeResponseData(equipment, null).RespDataValue = "Laptop";

            // ucCanvasAppViewer.ProcessSubmit: the hand-off's submission, then a final one.
            Assert.True(FormUtility.BuildResponseForTOC(0, form, 211));
            // Without a hand-off sheet every sheet is checked, and the unanswered required
            // Decision makes it fail.
            Assert.False(FormUtility.BuildResponseForTOC(0, form));
            // CurrentResponse is static and is cleared for later facts.
            ResponseManager.CurrentResponse = null;
        }

        [Fact]
        public void WorkflowHistoryAndFreemiumXmlParse()
        {
            // The attributes are parsed into the model's properties, and the empty CompletedDate
            // must not make the parse fail.
            WorkflowHistory history = Common.Helpers.ConvertXMLToObject<WorkflowHistory>(
                "<WorkflowHistory CurrentPage=\"1\" TotalPages=\"3\"><Workflow GUID=\"g1\" FormID=\"5\" CompletedDate=\"\">" +
                "<Handoffs><Handoff id=\"7\" Name=\"Review\" SubmittedDate=\"1700000000\" Rejected=\"true\"/></Handoffs></Workflow></WorkflowHistory>");
            FreemiumModel freemium = Common.Helpers.ConvertXMLToObject<FreemiumModel>(
                "<Freemium IsAdmin=\"1\" LosingUsers=\"0\" LosingFeatures=\"1\"><Features><Feature Description=\"Workflows\"/></Features></Freemium>");

            Assert.Equal(3, history.TotalPages);
            Handoff handoff = history.ListOfWorkflows.Single().Handoffs.Single();
            // id and Rejected stay strings, while SubmittedDate is read as a double.
            Assert.Equal(new object[] { "7", 1700000000d, "true" }, new object[] { handoff.id, handoff.SubmittedDate, handoff.Rejected });
            // The "1" and "0" attribute values are parsed into integers.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { freemium.IsAdmin, freemium.LosingUsers, freemium.LosingFeatures });
            Assert.Equal("Workflows", freemium.Features.Single().Description);
        }
    }
}
