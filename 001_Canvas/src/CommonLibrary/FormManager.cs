/*
 * Holds the state of the form being filled in as static fields and drives its sheets. It builds
 * field controls for a sheet from the current response, validates and saves their responses, steps
 * between standard sections and queues sync requests. GetAppViewer is the entry point: it loads
 * the form, ties it to ResponseManager's current response and workflow through SetCurrentFormData,
 * and only then builds the viewer. The control-loading and saving methods read
 * ResponseManager.CurrentResponse, and section navigation reads UserForm, so both must be set
 * first. Image downloads keep their callback in static fields until the sync completion event
 * returns the images.
 */
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using static Canvas.Common.ApplicationEnums;
using Canvas.Common.Enumeration;
using Canvas.Extensions;
using Canvas.FieldFactory;
using Canvas.FieldFactory.Common;
using Canvas.MessageServices;
using Canvas.UserControls;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using static Canvas.CommonLibrary.AppFunctions;
using System.Windows.Input;

namespace Canvas.CommonLibrary
{
    public class FormManager
    {
        #region - PUBLIC STATIC PROPERTIES-    

        private static long _formID = 0;
        public static long FormID
        {
            get { return FormManager._formID; }
            set { FormManager._formID = value; }
        }

        private static VMForm _vmForm = null;
        public static VMForm UserForm
        {
            get { return FormManager._vmForm; }
            set { FormManager._vmForm = value; }
        }

        /// <summary>
        /// GetProgressCount sets this to the number of sheets in standard sections;
        /// SetCurrentFormData then sets it to that count plus one.
        /// </summary>
        private static int _totcount = 0;
        public static int TotSheetCount
        {
            get { return FormManager._totcount; }
            set { FormManager._totcount = value; }
        }

        /// <summary>
        /// Passed as the last argument to Save in the whole-response SaveResponse.
        /// </summary>
        private static bool _syncSubmit = true;
        public static bool IsSyncSubmission
        {
            get { return FormManager._syncSubmit; }
            set { FormManager._syncSubmit = value; }
        }
        private static bool _isEmailCopy = true;
        public static bool IsEmailCopy
        {
            get { return FormManager._isEmailCopy; }
            set { FormManager._isEmailCopy = value; }
        }

        public static string _subdefaultname = null;
        private static bool _isShowPDF = true;
        public static bool IsShowPDF
        {
            get { return FormManager._isShowPDF; }
            set { FormManager._isShowPDF = value; }
        }

        /// <summary>
        /// Extra addresses that the whole-response SaveResponse appends to the response's email
        /// address; SetCurrentFormData clears the list when a form is set up.
        /// </summary>
        private static ArrayList _emailList = new ArrayList();
        public static ArrayList EmailList
        {
            get { return FormManager._emailList; }
            set { FormManager._emailList = value; }
        }

        private static Dictionary<String, VMSheet> _sheetList = new Dictionary<String, VMSheet>();

        private static bool isHandoffSubmissionScreen = false;

        /// <summary>
        /// gets handoffsubmssionscreen value
        /// </summary>
        public static bool IsHandoffSubmissionScreen
        {
            get { return FormManager.isHandoffSubmissionScreen; }
            set { FormManager.isHandoffSubmissionScreen = value; }
        }
        #endregion - PUBLIC METHODS -

        #region - PUBLIC STATIC METHODS -

        /// <summary>
        /// Loads UI controls for a specific sheet
        /// </summary>
        /// <param name="sheet">Sheet</param>
        /// <param name="parentResponse">Parent response</param>
        /// <returns>List of Canvas Field Base</returns>
        public static List<CanvasFieldBase> LoadControlCollection(VMSheet sheet, Canvas.BusinessLayer.Model.ResponseDataViewModel parentResponse)
        {
            List<CanvasFieldBase> controlCollection = new List<CanvasFieldBase>();
            // An exception stops the loop and is logged; the controls built before it are still
            // returned.
            try
            {
                //loop sheet entries - store control that is not null
                CanvasFieldBase control;
                foreach (VMEntry entry in sheet.EntryList)
                {
                    // The sheet's style is cast to LayoutStyle for the factory, and entries that
                    // yield no control are left out.
                    control = LoadControl(sheet, (Canvas.Common.ApplicationEnums.LayoutStyle)sheet.SheetStyle, entry, parentResponse);
                    if (control != null)
                    {
                        controlCollection.Add(control);
                    }
                }//end for loop        

            }
            catch (Exception Ex)
            {
                Logging.LogException("FormManager", "LoadControlCollection", Ex);
            }
            return controlCollection;
        }

        /// <summary>
        /// Used for a sheet whose conditions are not met. For an ordinary sheet, its controls are
        /// built and marked as not displayed before being saved under the parent response. For a
        /// loop sheet nothing is saved; instead, every response of its first entry under the parent
        /// is removed. Loop sheets always return true; other sheets return the save result.
        /// </summary>
        public static bool SaveHiddenSheetResponse(VMForm vmFormloaded, VMSheet sheet, Canvas.BusinessLayer.Model.ResponseDataViewModel parentResponseData)
        {
            List<CanvasFieldBase> controlCollection = LoadControlCollection(sheet, parentResponseData);
            bool result = true;
            controlCollection.ForEach(c => c.Displayed = false);
            if (sheet.Type != SHEET_TYPE.LOOP)
            {
                result = SaveResponse(vmFormloaded, controlCollection, BusinessLayer.Services.ResponseManager.CurrentResponse, parentResponseData);
            }
            else
            {
                // A loop sheet must have at least one entry, because the first entry is the one
                // whose responses are removed.
                VMEntry entry = sheet.EntryList[0];
                var responseValue = "";
                var responseID = "";

                // Without a parent, the lookup uses empty strings for both the value and the ID.
                if (parentResponseData != null)
                {
                    responseValue = parentResponseData.RespDataValue;
                    responseID = parentResponseData.RespDataID;
                }
                var keyResponses = BusinessLayer.Services.ResponseManager.CurrentResponse.GetFieldKeyAllResponses(entry.ID, responseValue, responseID);
                foreach (var resp in keyResponses)
                {
                    BusinessLayer.Services.ResponseManager.CurrentResponse.RemoveResponseData(resp);
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the responses of the given controls
        /// </summary>
        /// <param name="form">Form</param>
        /// <param name="ControlList">Controls</param>
        /// <param name="CurrentResponse">Response</param>
        /// <param name="keyResponse">Key response</param>
        /// <returns>bool</returns>
        public static bool SaveResponse(VMForm form, List<CanvasFieldBase> ControlList, ResponseViewModel CurrentResponse, Canvas.BusinessLayer.Model.ResponseDataViewModel keyResponse)
        {
            Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "Save start", Common.ApplicationEnums.LOG_LEVEL.DEBUG);
            // Starts as true, so a null control list counts as saved with nothing written. Any
            // exception turns the result to false.
            bool isSaved = true;
            try
            {
                //save response
                if (ControlList != null)
                {
                    // The key response goes first, followed by each control's response except
                    // images. SaveResponses must return 1 for the batch to count as saved.
                    List<Canvas.BusinessLayer.Model.ResponseDataViewModel> responses = new List<Canvas.BusinessLayer.Model.ResponseDataViewModel>();
                    if (keyResponse != null)
                    {
                        responses.Add(keyResponse);
                    }
                    foreach (CanvasFieldBase cfb in ControlList)
                    {
                        if (cfb.ResponseData != null && !cfb.ResponseData.IsImageType()) // Processing on Image is already done seperately for some time
                        {
                            responses.Add(cfb.ResponseData);
                        }
                    }
                    isSaved = Canvas.BusinessLayer.Model.ResponseDataViewModel.SaveResponses(responses) == 1;
                    if (isSaved)
                    {
                        // Section and sheet progress on the response is updated only after a
                        // successful save.
                        CurrentResponse.UpdateSectionAndSheet();
                    }
                    if (isSaved)
                    {
                        // Recall values are stored only after the save succeeds; a failed save
                        // never reaches SaveRecallValue.
                        foreach (CanvasFieldBase cfb in ControlList)
                        {
                            ControlList.ForEach(c => c.SaveRecallValue());
                        }
                    }
                }
            }
            catch (Exception)
            {
                isSaved = false;
            }
            Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "Save end", Common.ApplicationEnums.LOG_LEVEL.DEBUG);
            return isSaved;
        }

        /// <summary>
        /// Saves entire Response to database.
        /// </summary>
        /// <param name="CompletedForm">VMForm Object</param>
        /// <param name="currentResponse">ResponseViewModel Object</param>
        /// <returns>bool</returns>
        public static bool SaveResponse(VMForm CompletedForm, ResponseViewModel currentResponse)
        {
            bool isSaved = true;
            try
            {
                //add email to client

                foreach (String email in EmailList)
                {
                    // Addresses are joined with commas. An empty address plus a@x and b@y gives
                    // "a@x,b@y"; an existing "c@z" gives "c@z,a@x,b@y". EmailList is not cleared
                    // here, so calling this again appends the same addresses a second time. A null
                    // address throws here, and the catch returns false.
                    if (currentResponse.ResponseEmailAddress.Length > 0)
                    {
                        currentResponse.ResponseEmailAddress += ",";
                    }
                    currentResponse.ResponseEmailAddress += email;
                }

                // Save returns a negative number on failure. The fourth argument is true only for
                // closed submissions, and the last carries IsSyncSubmission. A successful save
                // clears the auto-saved marker.
                isSaved = currentResponse.Save(true, true, true, AppEnvironment.SubmissionType == Common.ApplicationEnums.SubmissionTypes.Closed, IsSyncSubmission) < 0 ? false : true;
                if (isSaved)
                    AppEnvironment.AutoSaved = string.Empty;
            }
            catch (Exception)
            {
                isSaved = false;
            }
            return isSaved;
        }

        /// <summary>
        /// Gets the next page section after the given section index
        /// </summary>
        /// <param name="currentSectionIndex">Current section index</param>
        /// <returns>VMSection</returns>
        public static VMSection GetNextSection(int currentSectionIndex)
        {
            // Scans forward from the next index and returns the first STANDARD section, or null if
            // there is none. For example, index 0 in a list typed STANDARD, other, STANDARD
            // returns the section at index 2. At the last index the scan is skipped and null is
            // returned.
            VMSection section = null;
            if (currentSectionIndex < UserForm.SectionList.Count - 1)
            {
                for (int index = currentSectionIndex + 1; index < UserForm.SectionList.Count; index++)
                {
                    if (UserForm.SectionList[index].SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                    {
                        section = UserForm.SectionList[index];
                        break;
                    }
                }
            }
            return section;
        }

        /// <summary>
        /// Gets the previous page section before the given section index
        /// </summary>
        /// <param name="currentSectionIndex">Current section index</param>
        /// <returns>VMSection</returns>
        public static VMSection GetPreviousSection(int currentSectionIndex)
        {
            // Mirrors GetNextSection: scans backward and returns the nearest earlier STANDARD
            // section. An index of 0 or below returns null without scanning.
            VMSection section = null;
            if (currentSectionIndex > 0)
            {
                for (int index = currentSectionIndex - 1; index >= 0; index--)
                {
                    if (UserForm.SectionList[index].SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                    {
                        section = UserForm.SectionList[index];
                        break;
                    }
                }
            }
            return section;
        }

        /// <summary>
        /// Checks each displayed control and returns false if any is invalid. The first invalid
        /// control that is visible gets focus and is scrolled into view. Invalid controls that are
        /// not visible are listed by label and error text in a single message instead.
        /// </summary>
        public static bool ValidateControls(List<CanvasFieldBase> controlList, VMSheet sheet)
        {
            bool validated = true;
            CanvasFieldBase firstInvalidField = null;
            //check invalid controls
            StringBuilder sbInvalid = new StringBuilder();
            // A null or empty list skips all checks and returns true.
            if (controlList != null && controlList.Count > 0)
            {
                bool isvalid;
                foreach (CanvasFieldBase control in controlList)
                {
                    if (control != null && control.Displayed == true)
                    {
                        isvalid = control.IsValid(false, false);
                        // Once validated is false it stays false; while it is true it takes each
                        // control's result.
                        validated = validated != false ? isvalid : validated;
                        if (isvalid == false && control.IsVisible && firstInvalidField == null)
                        {
                            firstInvalidField = control;
                        }
                        // Validated is already false whenever this control is invalid, so this
                        // test amounts to an invalid control that is not visible.
                        if (validated == false && !control.IsVisible && !isvalid)
                        {
                            sbInvalid.AppendLine(control.Entry.DisplayLabel + " - " + control.ErrorLabel.Content.ToString());
                        }
                    }
                }

                if (firstInvalidField != null)
                {
                    firstInvalidField.SetFocus();
                    firstInvalidField.BringIntoView();
                }

                if (sbInvalid.ToString().Length > 0)
                {
                    MessageService.ShowMessage("Invalid Input", sbInvalid.ToString(), ExMsgStyling.AddCancel, null, MessageBoxSize.Large);
                }
            }
            return validated;
        }

        /// <summary>
        /// Returns false at the first displayed control whose validation failed for a reason other
        /// than a missing required value. Controls that fail only because a required value is empty
        /// count as valid, and a null or empty list returns true.
        /// </summary>
        public static bool ValidateSheetControlForTOC(List<CanvasFieldBase> controlList)
        {
            bool validated = true;
            if (controlList != null && controlList.Count > 0)
            {
                bool isvalid;
                foreach (CanvasFieldBase control in controlList)
                {
                    if (control != null && control.Displayed == true)
                    {
                        isvalid = control.IsValid(false, true);
                        if (!isvalid) //We need this check
                        {
                            if (control.IsValidationFailedButNOTDueRequiredField)
                            {
                                validated = false;
                                break;
                            }
                            else
                            {
                                isvalid = true;
                            }
                        }
                        validated = validated != false ? isvalid : validated;
                    }
                }
            }
            return validated;
        }

        /// <summary>
        /// UPLOAD AND RETRIEVE RESPONSES
        /// </summary>
        /// <param name="ucSync">ucSynchronizeProgress</param>
        /// <returns>boolean</returns>
        public static bool UploadResponses(ucSynchronizeProgress ucSync, bool quickSync  =false)
        {
            try
            {
                // Requests are queued in this order and the whole list goes to
                // SyncUploadSubmission, whose result is returned. A quick sync stops after the
                // client and limited device info; a full sync also queues DOWNLOAD through
                // UPDATE_CLIENT_INFO.
                ucSync.SyncRequests = new ArrayList();
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SUBMISSION, null));
                // The photo content follows its submission, as in the full sync.
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.UPLOAD_CONTENT, null));

                // The SYNC_FILES request is queued only when Logging reports upload files waiting.
                if (Logging.UploadFilesExist())
                {
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SYNC_FILES, null));
                }
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SEND_CLIENT_INFO, null));
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SEND_LIMITED_DEVICE_INFO, null));
                if (!quickSync)
                {
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.DOWNLOAD, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SIMPLELIST_DATA, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.LOOKUP_DATA, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.IMAGE_DATA, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.ACTIVITY_SEARCH_API, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.USER_PROFILE, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.USER_ROLES, null));
                    ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.UPDATE_CLIENT_INFO, null));
                }
                return AppFunctions.Sync.SyncUploadSubmission(ucSync);
            }
            catch (Exception exc)
            {
                // Any exception while building or running the queue is logged and reported as
                // false.
                Logging.LogMessage("FormManager", "UploadResponse", exc.Message, LOG_LEVEL.ERROR);
            }
            return false;
        }

        #endregion - PUBLIC METHODS -

        #region - PRIVATE STATIC METHODS -

        /// <summary>
        /// Builds one field control. The response for the entry under the parent's response ID (an
        /// empty string without a parent) is reused if it exists; otherwise ResponseManager
        /// initializes a new one. The factory then receives the sheet style, the entry, the
        /// response and the sheet's editable flag.
        /// </summary>
        private static CanvasFieldBase LoadControl(VMSheet sheet, Canvas.Common.ApplicationEnums.LayoutStyle sheetStyle, VMEntry itemEntry, Canvas.BusinessLayer.Model.ResponseDataViewModel parentResponseData)
        {
            string parentResponseID = parentResponseData != null ? parentResponseData.RespDataID : string.Empty;
            //fetch response for user entry
            ResponseDataViewModel response = BusinessLayer.Services.ResponseManager.CurrentResponse.GetTreeResponseForEntryID(itemEntry.ID, parentResponseID);

            if (response == null)
            {
                response = BusinessLayer.Services.ResponseManager.InitializeResponseData(itemEntry, parentResponseData);
            }
            bool isEditable = BusinessLayer.Services.ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID);
            return CanvasFieldFactory.GetControl(sheetStyle, itemEntry, response, isEditable);
        }

        /// <summary>
        /// Gets specific section by ID
        /// </summary>
        /// <param name="form">VMForm</param>
        /// <param name="secID">Section ID</param>
        /// <returns>VMSection</returns>
        public static VMSection GetSectionByID(VMForm form, long secID)
        {
            // A linear search that returns the first section with the given ID, or null when the
            // form is null or no section matches.
            VMSection section = null;
            if (form != null)
            {
                foreach (VMSection vmSec in form.SectionList)
                {
                    if (vmSec.ID == secID)
                    {
                        section = vmSec;
                        break;
                    }
                }
            }
            return section;
        }

        public static int GetProgressCount(List<VMSection> sections)
        {
            // Resets the shared TotSheetCount and counts only the sheets of STANDARD sections. For
            // a STANDARD section with 3 sheets, another type with 2 and a STANDARD section with 1,
            // the result is 4. A null list gives 0.
            TotSheetCount = 0;
            if (sections != null)
            {
                foreach (VMSection section in sections)
                {
                    if (section.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                    {
                        foreach (VMSheet sheet in section.SheetList)
                        {
                            TotSheetCount++;
                        }
                    }
                }
            }
            return TotSheetCount;
        }

        internal static void ImageDownloadRequest(ImageDownloadEventArgs args, RoutedEventHandler imageDownloadRequestCallBack)
        {
            try
            {
                // The callback and arguments are kept in static fields for the completion handler,
                // so a second request made before the first completes replaces them.
                _imageDownloadRequestRoutedEvent = imageDownloadRequestCallBack;
                _imageArgs = args;
                // A failed download hands the callback no images, not those of the last one.
                AppEnvironment.TempImagesBase64 = null;

                ucSynchronizeProgress ucSync = new ucSynchronizeProgress();

                ucSync.SyncRequests = new ArrayList();

                // The pending submission is queued ahead of the image download.
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.SUBMISSION, null));
                ucSync.SyncRequests.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.DOWNLOAD_IMAGES, null));
                AppFunctions.Sync.SyncUploadSubmission(ucSync);
                // Completion is handled by oucSynchronizeProgress_SyncProgressCompleted, which
                // reads the fields set above.
                ucSync.SyncProgressCompleted += new RoutedEventHandler(oucSynchronizeProgress_SyncProgressCompleted);
            }
            catch (Exception ex)
            {
                // As after a failed download: progress ends and the callback gets no images.
                Logging.LogException("FormManager", "ImageDownloadRequest", ex);
                AppEnvironment.GetMainWindow.IsShowProgress(false);
                if (args != null && args.ImageDownloadCallBack != null)
                    args.ImageDownloadCallBack(null);
            }
        }

        #region Properties
        /// <summary>
        /// These fields are shared by ImageDownloadRequest and its completion handler, and they
        /// hold only the most recent request.
        /// </summary>
        private static RoutedEventHandler _imageDownloadRequestRoutedEvent = null;
        private static ImageDownloadEventArgs _imageArgs = null;

        #endregion Properties

        private static void oucSynchronizeProgress_SyncProgressCompleted(object sender, RoutedEventArgs e)
        {
            // Progress is hidden asynchronously on the UI thread through the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AppEnvironment.GetMainWindow.IsShowProgress(false);
            }), null);
            // The event args must be SyncEventArgs; otherwise the cast gives null and reading the
            // property throws. A sync that failed because of the freemium limit reopens the
            // freemium UI with the saved callback and args. Any other outcome, including other
            // failures, calls back with whatever TempImagesBase64 holds, which is null when no
            // images were stored.
            if (((e as SyncEventArgs).IsSyncSuccess == false) && (AppEnvironment.IsSyncFailedDueToFreemium == true))
            {
                AppEnvironment.GetMainWindow.OpenFreemiumUI(_imageDownloadRequestRoutedEvent, _imageArgs);
            }
            else
            {
                if (_imageArgs != null && _imageArgs.ImageDownloadCallBack != null)
                {
                     _imageArgs.ImageDownloadCallBack(AppEnvironment.TempImagesBase64);
                    // After the callback, the simple list for the key response is refreshed.
                    if (_imageArgs.KeyResponseDataViewModel != null)
                    {
                        ucSimpleListControl.RefreshListAction(_imageArgs.KeyResponseDataViewModel, false);
                    }

                }
            }
        }

        /// <summary>
        /// Gets the first loop sheet whose conditions are met; hidden sheets before it are saved
        /// </summary>
        /// <param name="vmFormloaded">VMForm</param>
        /// <param name="vMSection">VMSection</param>
        /// <param name="parentResponseData">Parent response</param>
        /// <returns>VMSheet</returns>
        internal static VMSheet FindValidLoopSheet(VMForm vmFormloaded, VMSection vMSection,
                                                Canvas.BusinessLayer.Model.ResponseDataViewModel parentResponseData)
        {
            // Walks the section's sheets in order; each sheet whose conditions are not met for the
            // parent response goes through SaveHiddenSheetResponse. With sheets A (not met), B
            // (met) and C, A is handled as hidden, B is returned and C is never examined. If no
            // sheet is met, all are handled as hidden and null is returned.
            VMSheet sheet = null;
            for (int index = 0; index < vMSection.SheetList.Count; index++)
            {
                sheet = vMSection.SheetList[index];
                bool isMet = BusinessLayer.Services.FormUtility.IsConditionsMet(sheet.ConditionList, parentResponseData);
                if (isMet)
                {
                    break;
                }
                else
                {
                    SaveHiddenSheetResponse(vmFormloaded, sheet, parentResponseData);
                    sheet = null;
                }
            }
            return sheet;
        }
        #endregion - PRIVATE METHODS -

        #region AppViewer

        public static ucCanvasAppViewer GetAppViewer(long formID)
        {
            ucCanvasAppViewer oUCCanvasAppViewer = null;
            // Reference list IDs are cleared before the form loads; SetCurrentFormData later
            // passes the set to SetFormReferenceLists.
            Canvas.BusinessLayer.Model.VMForm.RefListIDs.Clear();

            VMForm form = VMForm.GetFormData(formID); 
            // A form with a null or empty section list shows an empty-form message and returns
            // null.
            if (form.SectionList != null && form.SectionList.Count > 0)
            {
                // Runs before the response check so that UserForm, the workflow and the progress
                // count are in place. At this point, only an already existing current response can
                // supply the workflow ID.
                SetCurrentFormData(form);

                // When there is no current response, a new one is created and saved at once, and
                // its name is recorded as the auto-saved response.
                if (ResponseManager.CurrentResponse == null)
                {
                    ResponseManager.InitializeCurrentResponse(form, true);
                    AppEnvironment.AutoSaved = ResponseManager.CurrentResponse.ResponseName;
                    ResponseManager.CurrentResponse.Save(false, false, false, false, true);
                }

                // The viewer opens for an admin edit, or when the handoff checks out and the
                // workflow is either unused (ID 0 or below) or loaded on the form or the response.
                // Otherwise the user is told to sync, the current response is deleted and null is
                // returned.
                if (Helper.IsAdminEdit() || (ExistValidHandOff(form) && 
                    (form.WorkFlowID <= 0 || form.Workflow != null || ResponseManager.CurrentResponse.WorkFlow != null)))
                {
                    // The viewer is a WPF control, so it is created on the UI thread through a
                    // blocking Dispatcher.Invoke.
                    Application.Current.Dispatcher.Invoke(new Action(delegate {
                        oUCCanvasAppViewer = new ucCanvasAppViewer(form, null, 0, 0, false, 0);
                    }));
                }
                else
                {
                    MessageService.ShowMessage("Workflow Data Error", "Workflow data is incomplete, please sync.");
                    if (ResponseManager.CurrentResponse != null)
                    {
                        ResponseManager.Delete(ResponseManager.CurrentResponse.ResponseID);
                    }
                }
            }
            else
            {
                MessageService.ShowMessage("Empty Form", "The selected form has no contents.");
            }
            return oUCCanvasAppViewer;
        }

        private static bool ExistValidHandOff(VMForm form)
        {
            // With no handoff ID the response is valid. For a handoff that has not started (saved
            // section index below zero) and a loaded workflow, a missing handoff clears the ID and
            // still counts as valid. Otherwise, in that branch, the saved position is reset to 0/0
            // and moved to the first sheet in a PAGE section whose ID exceeds the start sheet, and
            // the result is true. In every other case the response is valid only when the form's
            // workflow is loaded.
            bool isValid = true;
            if (ResponseManager.CurrentResponse.ResponseHandOffID != 0)
            {
                bool exist = false;
                if (form.Workflow != null && ResponseManager.CurrentResponse.ResponseSavedSectionIndex < 0)
                {
                    VMHandOff handoff = form.Workflow.GetHandoff(ResponseManager.CurrentResponse.ResponseHandOffID);
                    if (handoff == null)
                    {
                        ResponseManager.CurrentResponse.ResponseHandOffID = 0;
                        return true;
                    }
                    // A start sheet ID of zero or below becomes 0, so the search then takes the
                    // first sheet with a positive ID.
                    Int64 startSheetID = handoff.StartSheetID > 0 ? handoff.StartSheetID : 0;
                    ResponseManager.CurrentResponse.ResponseSavedSectionIndex = 0;
                    ResponseManager.CurrentResponse.ResponseSavedSheetIndex = 0;
                    if (form.SectionList != null)
                    {
                        foreach (VMSection vmSec in form.SectionList)
                        {
                            if (vmSec.Type == SECTION_TYPE.PAGE)
                            {
                                foreach (VMSheet vmSheet in vmSec.SheetList)
                                {
                                    if (vmSheet.SheetID > startSheetID)
                                    {
                                        bool isMet = BusinessLayer.Services.FormUtility.IsConditionsMet(vmSheet.ConditionList, null);
                                        // A sheet whose conditions fail ends the search in this
                                        // section only; later PAGE sections are still searched,
                                        // and if nothing matches the position stays at 0/0.
                                        if (!isMet)
                                        {
                                            break;
                                        }
                                        ResponseManager.CurrentResponse.ResponseSavedSectionIndex = vmSec.SecIndex;
                                        ResponseManager.CurrentResponse.ResponseSavedSheetIndex = vmSheet.SheetIndex;
                                        exist = true;
                                        break;
                                    }
                                }
                                if (exist)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    isValid = form.Workflow != null;
                }
            }
            return isValid;
        }

        

        private static void SetCurrentFormData(VMForm form)
        {
            // An existing current response overrides the form's workflow ID, even when its own ID
            // is 0; without a current response the form keeps its own ID.
            form.WorkFlowID = ResponseManager.CurrentResponse != null? ResponseManager.CurrentResponse.ResponseWorkFlowID :form.WorkFlowID;
            if (form.WorkFlowID > 0)
            {
                if (ResponseManager.CurrentResponse != null && ResponseManager.CurrentResponse.ResponseWorkFlowID > 0)
                {
                    form.WorkFlowID = ResponseManager.CurrentResponse.ResponseWorkFlowID;
                }
                // The workflow is fetched only for a positive ID; otherwise Workflow keeps
                // whatever value it already had.
                form.Workflow = VMWorkFlow.FetchWorkFlow(form.WorkFlowID);
            }
            BusinessLayer.Services.ReferenceDataManager.SetFormReferenceLists(Canvas.BusinessLayer.Model.VMForm.RefListIDs);
          
            EmailList.Clear();
            UserForm = form;
            // One more than the standard sheet count; for 4 such sheets this is 5.
            TotSheetCount = GetProgressCount(form.SectionList) + 1;
            ResponseManager.CurrentForm = form;
        }
        #endregion
    }
}
