using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One response (a row of Response) with its answers: a draft, a completed submission waiting
    /// for upload, a dispatch or a hand-off.
    /// </summary>
    public class ResponseViewModel
    {
        /// <summary>
        /// Format of ResponseDT, as CreateXMLResults parses it.
        /// </summary>
        public const string DATE_FORMAT = "MM/dd/yyyy HH:mm:ss";

        private VMWorkFlow _workFlow;

        public string ResponseID { get; set; }

        public string ResponseName { get; set; } = string.Empty;

        public long ResponseFormID { get; set; }

        /// <summary>
        /// A new response is pending (in progress), as the draft, dispatch and hand-off lists select.
        /// </summary>
        public int ResponseStatus { get; set; } = (int)RESPONSE_STATUS.PENDING;

        public string ResponseEmailAddress { get; set; } = string.Empty;

        /// <summary>
        /// Time of the last save, DATE_FORMAT in UTC; empty for a dispatch never opened.
        /// </summary>
        public string ResponseDT { get; set; } = string.Empty;

        public long ResponseDispatchID { get; set; }

        /// <summary>
        /// Section and sheet to resume at; -1 until the response is first saved from the viewer.
        /// </summary>
        public int ResponseSavedSectionIndex { get; set; } = -1;

        public int ResponseSavedSheetIndex { get; set; } = -1;

        public int ResponseType { get; set; }

        public long ResponseWorkFlowID { get; set; }

        public long ResponseHandOffID { get; set; }

        public long ResponseHandOffUserID { get; set; }

        public string ResponseHandOffEmail { get; set; } = string.Empty;

        public int ResponseHandOffRejected { get; set; }

        public string ResponseHandOffRejectNote { get; set; } = string.Empty;

        public string ResponseHandOffRejectName { get; set; } = string.Empty;

        /// <summary>
        /// GUID of the server's submission this response edits or continues; empty for a new one.
        /// </summary>
        public string ResponseMasterGUID { get; set; } = string.Empty;

        /// <summary>
        /// ID of the saved response this one is a working copy of; empty for an original.
        /// </summary>
        public string ResponseParentGUID { get; set; } = string.Empty;

        public long ResponseDeptID { get; set; }

        public long ResponseScheduledAt { get; set; }

        public string ResponseSheetStatuses { get; set; } = string.Empty;

        /// <summary>
        /// Version of the response's form, as the submission lists read it.
        /// </summary>
        public string FormVersion { get; set; } = string.Empty;

        public List<ResponseDataViewModel> ResponseDataList { get; set; } = new List<ResponseDataViewModel>();

        /// <summary>
        /// GUID the server knows the submission by.
        /// </summary>
        public string SubmissionGUID
        {
            get { return string.IsNullOrEmpty(ResponseMasterGUID) ? ResponseID : ResponseMasterGUID; }
        }

        /// <summary>
        /// The workflow the response travels in, or null.
        /// </summary>
        public VMWorkFlow WorkFlow
        {
            get
            {
                if (_workFlow == null && ResponseWorkFlowID > 0)
                {
                    _workFlow = VMWorkFlow.FetchWorkFlow(ResponseWorkFlowID);
                }
                return _workFlow;
            }
        }

        #region Answers

        public void AddResponseData(ResponseDataViewModel responseData)
        {
            if (!ResponseDataList.Contains(responseData))
            {
                ResponseDataList.Add(responseData);
            }
        }

        /// <summary>
        /// Removes an answer and the answers under it, here and in the database.
        /// </summary>
        public void RemoveResponseData(ResponseDataViewModel responseData)
        {
            ResponseDataList.RemoveAll(d => d == responseData || (d.RespDataParentDataID == responseData.RespDataID && !string.IsNullOrEmpty(d.RespDataParentDataID)));
            TblResponseDataExtra.DeleteByResponseDataID(responseData.RespDataID);
            TblResponseDataChunk.DeleteByResponseDataID(responseData.RespDataID);
            TblResponseData.DeleteByID(responseData.RespDataID);
        }

        public ResponseDataViewModel GetResponseObject(string respDataID)
        {
            if (string.IsNullOrEmpty(respDataID))
            {
                return null;
            }
            return ResponseDataList.FirstOrDefault(d => d.RespDataID == respDataID);
        }

        public List<ResponseDataViewModel> GetResponseValuesForEntryID(long entryID)
        {
            return ResponseDataList.Where(d => d.RespDataEntryID == entryID).ToList();
        }

        /// <summary>
        /// The answer to an entry under the given parent answer (none: the top-level answer).
        /// </summary>
        public ResponseDataViewModel GetResponseObjectForEntryID(long entryID, string parentDataID)
        {
            return ResponseDataList.FirstOrDefault(d => d.RespDataEntryID == entryID && IsUnder(d, parentDataID));
        }

        /// <summary>
        /// Same as GetResponseObjectForEntryID; the viewer's name for it.
        /// </summary>
        public ResponseDataViewModel GetTreeResponseForEntryID(long entryID, string parentDataID)
        {
            return GetResponseObjectForEntryID(entryID, parentDataID);
        }

        /// <summary>
        /// The value answered to an entry, or empty; with onlyDisplayed a hidden answer counts as empty.
        /// </summary>
        public string GetResponseValueForEntryID(long entryID, string parentDataID, bool onlyDisplayed)
        {
            ResponseDataViewModel data = GetResponseObjectForEntryID(entryID, parentDataID);
            if (data == null || (onlyDisplayed && data.RespDataDisplayed == 0))
            {
                return string.Empty;
            }
            return data.RespDataValue;
        }

        /// <summary>
        /// All answers (rows of a loop or multiple sheet) to an entry under the given parent answer.
        /// </summary>
        public List<ResponseDataViewModel> GetResponseValuesForEntryKeyValue(long entryID, ResponseDataViewModel parentData = null)
        {
            string parentDataID = parentData != null ? parentData.RespDataID : null;
            return ResponseDataList.Where(d => d.RespDataEntryID == entryID && IsUnder(d, parentDataID)).ToList();
        }

        /// <summary>
        /// The key answers of a loop entry under the parent answer with the given ID and value.
        /// </summary>
        public List<ResponseDataViewModel> GetFieldKeyAllResponses(long entryID, string parentValue, string parentDataID)
        {
            return ResponseDataList.Where(d => d.RespDataEntryID == entryID && IsUnder(d, parentDataID)).ToList();
        }

        private static bool IsUnder(ResponseDataViewModel data, string parentDataID)
        {
            return string.IsNullOrEmpty(parentDataID) ? string.IsNullOrEmpty(data.RespDataParentDataID) : data.RespDataParentDataID == parentDataID;
        }

        #endregion

        #region State

        /// <summary>
        /// Whether the user named the response (an auto-saved one is unnamed).
        /// </summary>
        public bool IsSavedResponse()
        {
            return !string.IsNullOrEmpty(ResponseName) && !ResponseName.Contains("Auto-saved");
        }

        /// <summary>
        /// A hand-off receiver may change the sheets up to the hand-off's resume sheet only when the
        /// hand-off allows editing.
        /// </summary>
        public bool SheetEditable(long sheetID)
        {
            if (ResponseHandOffID <= 0 || WorkFlow == null)
            {
                return true;
            }
            VMHandOff handoff = WorkFlow.GetHandoff(ResponseHandOffID);
            return handoff == null || handoff.CanEdit || sheetID > handoff.StartSheetID;
        }

        /// <summary>
        /// Whether photo chunks of this response are still waiting for upload.
        /// </summary>
        public bool HasContentToUpload()
        {
            return TblResponseDataChunk.FetchResponseChunks(ResponseID).Rows.Count > 0;
        }

        public void UpdateResponseSaveDT()
        {
            ResponseDT = DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Database

        /// <summary>
        /// Writes the response row; with saveData also its answers, with updateDate the save time is
        /// renewed first, with deleteSiblings the other saved versions of it are removed. isClosed and
        /// isSync are how the completion screen left it and change nothing here. Returns the rows
        /// written, -1 on failure.
        /// </summary>
        public int Save(bool saveData, bool updateDate, bool deleteSiblings, bool isClosed, bool isSync)
        {
            if (updateDate)
            {
                UpdateResponseSaveDT();
            }
            int result = TblResponse.Save(ResponseID, ResponseName, ResponseFormID, ResponseStatus, ResponseEmailAddress, ResponseDT,
                ResponseDispatchID, ResponseSavedSectionIndex, ResponseSavedSheetIndex, ResponseType, ResponseWorkFlowID, ResponseHandOffID,
                ResponseHandOffUserID, ResponseHandOffEmail, ResponseHandOffRejected, ResponseHandOffRejectNote, ResponseHandOffRejectName,
                ResponseMasterGUID, ResponseParentGUID, ResponseDeptID, ResponseScheduledAt, ResponseSheetStatuses);
            if (saveData && result > 0)
            {
                result = ResponseDataViewModel.SaveResponses(ResponseDataList);
            }
            if (deleteSiblings && result > 0)
            {
                DeleteSiblings();
            }
            return result;
        }

        /// <summary>
        /// Saves where the user stopped (section, sheet, sheet states), the name and the save time.
        /// </summary>
        public int UpdateSectionAndSheet()
        {
            return TblResponse.UpdateSectionAndSheet(ResponseName, ResponseID, ResponseSavedSectionIndex, ResponseSavedSheetIndex, ResponseDT, ResponseSheetStatuses);
        }

        public int UpdateStatus()
        {
            return TblResponse.Update(ResponseID, ResponseStatus);
        }

        public void UpdateResponseDispatchID(string responseID, long responseDispatchID)
        {
            TblResponse.UpdateResponseDispatchID(responseID, responseDispatchID);
        }

        /// <summary>
        /// Removes the other saved versions of this response (the original and its older copies).
        /// </summary>
        public bool DeleteSiblings()
        {
            return TblResponse.DeleteSiblings(ResponseID, ResponseParentGUID);
        }

        /// <summary>
        /// Deletes the response with its answers. Returns the number of responses deleted.
        /// </summary>
        public int Delete()
        {
            return TblResponse.Delete(ResponseID);
        }

        /// <summary>
        /// Builds a response from a Response row (with the form's version when the row has it).
        /// </summary>
        internal static ResponseViewModel FromRow(DataRow row)
        {
            return new ResponseViewModel
            {
                ResponseID = row["ResponseID"].ToString(),
                ResponseName = row["ResponseName"] as string ?? string.Empty,
                ResponseFormID = ToLong(row["ResponseFormID"]),
                ResponseStatus = (int)ToLong(row["ResponseStatus"]),
                ResponseEmailAddress = row["ResponseEmailAddress"] as string ?? string.Empty,
                ResponseDT = row["ResponseDT"] as string ?? string.Empty,
                ResponseDispatchID = ToLong(row["ResponseDispatchID"]),
                ResponseSavedSectionIndex = (int)ToLong(row["ResponseSavedSectionIndex"]),
                ResponseSavedSheetIndex = (int)ToLong(row["ResponseSavedSheetIndex"]),
                ResponseType = (int)ToLong(row["ResponseType"]),
                ResponseWorkFlowID = ToLong(row["ResponseWorkFlowID"]),
                ResponseHandOffID = ToLong(row["ResponseHandOffID"]),
                ResponseHandOffUserID = ToLong(row["ResponseHandOffUserID"]),
                ResponseHandOffEmail = row["ResponseHandOffEmail"] as string ?? string.Empty,
                ResponseHandOffRejected = (int)ToLong(row["ResponseHandOffRejected"]),
                ResponseHandOffRejectNote = row["ResponseHandOffRejectNote"] as string ?? string.Empty,
                ResponseHandOffRejectName = row["ResponseHandOffRejectName"] as string ?? string.Empty,
                ResponseMasterGUID = row["ResponseMasterGUID"] as string ?? string.Empty,
                ResponseParentGUID = row["ResponseParentGUID"] as string ?? string.Empty,
                ResponseDeptID = ToLong(row["ResponseDeptID"]),
                ResponseScheduledAt = ToLong(row["ResponseScheduledAt"]),
                ResponseSheetStatuses = row["ResponseSheetStatuses"] as string ?? string.Empty,
                FormVersion = row.Table.Columns.Contains("FormVersion") ? row["FormVersion"].ToString() : string.Empty,
            };
        }

        internal object ShallowCopy()
        {
            return MemberwiseClone();
        }

        private static long ToLong(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt64(value);
        }

        #endregion
    }
}
