using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Services
{
    /// <summary>
    /// The response being filled in and the reads and writes of stored responses: drafts,
    /// completed submissions, dispatches, hand-offs, upload chunks and remembered values.
    /// </summary>
    public class ResponseManager
    {
        private static Dictionary<string, string> _rememberedResponses = new Dictionary<string, string>();

        private static ResponseViewModel _currentResponse;

        /// <summary>
        /// The response open in the viewer (or being built by the sync engine). A response of
        /// another form makes that form the current form, as the sync engine reads it through
        /// CurrentForm and VMForm.RefListIDs.
        /// </summary>
        public static ResponseViewModel CurrentResponse
        {
            get { return _currentResponse; }
            set
            {
                _currentResponse = value;
                if (value != null && (CurrentForm == null || CurrentForm.ID != value.ResponseFormID))
                {
                    VMForm.RefListIDs.Clear();
                    CurrentForm = VMForm.GetFormData(value.ResponseFormID);
                }
            }
        }

        /// <summary>
        /// The form of the current response.
        /// </summary>
        public static VMForm CurrentForm { get; set; }

        /// <summary>
        /// The response whose ResultForm the UPLOAD_RESPONSE request being built sends.
        /// </summary>
        public static ResponseViewModel ResponseToUpload { get; set; }

        /// <summary>
        /// Values the user chose to remember, by remember/recall key.
        /// </summary>
        public static Dictionary<string, string> RememberedResponses
        {
            get { return _rememberedResponses; }
        }

        /// <summary>
        /// Values that can be recalled into a form: the remembered ones.
        /// </summary>
        public static Dictionary<string, string> RecalledResponses
        {
            get { return _rememberedResponses; }
        }

        #region Current response

        /// <summary>
        /// Starts a new response for the form as the current response; an auto-saved one is named so
        /// until the user names it.
        /// </summary>
        public static void InitializeCurrentResponse(VMForm form, bool isAutoSaved)
        {
            CurrentForm = form;
            CurrentResponse = new ResponseViewModel
            {
                ResponseID = Guid.NewGuid().ToString(),
                ResponseFormID = form.ID,
                ResponseWorkFlowID = form.WorkFlowID,
                ResponseName = isAutoSaved ? "Auto-saved " + form.Name : string.Empty,
            };
            CurrentResponse.UpdateResponseSaveDT();
        }

        /// <summary>
        /// Creates the answer to an entry (under the given key answer) with the entry's initial value,
        /// and adds it to the current response.
        /// </summary>
        public static ResponseDataViewModel InitializeResponseData(VMEntry entry, ResponseDataViewModel parentData)
        {
            ResponseDataViewModel data = new ResponseDataViewModel
            {
                RespDataID = Guid.NewGuid().ToString(),
                RespDataResponseGUID = CurrentResponse.ResponseID,
                RespDataEntryID = entry.ID,
                RespDataEntryType = entry.Type,
                RespDataValue = GetInitialValue(entry, parentData),
            };
            if (parentData != null)
            {
                data.RespDataParentDataID = parentData.RespDataID;
                data.RespDataMultiKey = parentData.RespDataValue;
                data.RespDataSysParentID = parentData.RespDataSysValueID;
            }
            CurrentResponse.AddResponseData(data);
            return data;
        }

        /// <summary>
        /// The value a new answer to the entry starts with: the entry's default.
        /// </summary>
        public static string GetInitialValue(VMEntry entry, ResponseDataViewModel parentData)
        {
            return entry.DefaultValue ?? string.Empty;
        }

        /// <summary>
        /// Carries a key answer's value to the answers under it (their MultiKey).
        /// </summary>
        public static void SetParentValue(ResponseViewModel response, ResponseDataViewModel responseData, VMEntry entry)
        {
            foreach (ResponseDataViewModel child in response.ResponseDataList.Where(d => d.RespDataParentDataID == responseData.RespDataID && !string.IsNullOrEmpty(d.RespDataParentDataID)))
            {
                child.RespDataMultiKey = responseData.RespDataValue;
            }
        }

        /// <summary>
        /// A working copy of a saved response (new ID, same answers), saved as a version of it and
        /// stamped with the given time. The answer objects move to the copy under new IDs, so the
        /// fields on screen that hold them go on writing into the current response. Their photo
        /// chunks are copied under the new IDs, so the copy keeps them when the original is deleted.
        /// </summary>
        public static ResponseViewModel CopyResponse(ResponseViewModel response, string responseDT)
        {
            ResponseViewModel copy = (ResponseViewModel)response.ShallowCopy();
            copy.ResponseID = Guid.NewGuid().ToString();
            copy.ResponseParentGUID = string.IsNullOrEmpty(response.ResponseParentGUID) ? response.ResponseID : response.ResponseParentGUID;
            DateTime dt;
            copy.ResponseDT = DateTime.TryParse(responseDT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                ? dt.ToString(ResponseViewModel.DATE_FORMAT, CultureInfo.InvariantCulture) : response.ResponseDT;
            copy.ResponseDataList = new List<ResponseDataViewModel>();
            Dictionary<string, string> newIDs = response.ResponseDataList.ToDictionary(d => d.RespDataID, d => Guid.NewGuid().ToString());
            foreach (ResponseDataViewModel data in response.ResponseDataList)
            {
                TblResponseDataChunk.CopyByResponseDataID(data.RespDataID, newIDs[data.RespDataID], copy.ResponseID);
                ResponseDataViewModel dataCopy = data;
                dataCopy.RespDataID = newIDs[data.RespDataID];
                dataCopy.RespDataResponseGUID = copy.ResponseID;
                if (!string.IsNullOrEmpty(data.RespDataParentDataID) && newIDs.ContainsKey(data.RespDataParentDataID))
                {
                    dataCopy.RespDataParentDataID = newIDs[data.RespDataParentDataID];
                }
                dataCopy.ResponseDataExtras = data.ResponseDataExtras.Select(x => new ResponseDataExtraViewModel
                {
                    RespDataID = dataCopy.RespDataID,
                    RespExtraIndex = x.RespExtraIndex,
                    RespExtraType = x.RespExtraType,
                    RespExtraStatus = x.RespExtraStatus,
                    RespExtraContentGUID = x.RespExtraContentGUID,
                    RespExtraResponseGUID = copy.ResponseID,
                }).ToList();
                copy.ResponseDataList.Add(dataCopy);
            }
            copy.Save(true, false, false, false, true);
            return copy;
        }

        /// <summary>
        /// Suggested name for saving the current response: the form's name and the time.
        /// </summary>
        public static string GetResponseNameForSave()
        {
            string formName = CurrentForm != null ? CurrentForm.Name : string.Empty;
            return string.Format("{0} {1}", formName, DateTime.Now.ToString("g", CultureInfo.CurrentCulture)).Trim();
        }

        #endregion

        #region Reads

        /// <summary>
        /// Responses of a submission type (optionally of one form), with their answers unless
        /// loadData is false (the pending list reviews the answers of the responses it reads).
        /// </summary>
        public static List<ResponseViewModel> GetResponses(SUBMISSION_TYPE subType, bool loadData = true, long formId = 0, string formName = "")
        {
            return ToResponses(TblResponse.Fetch(subType, formId, formName), loadData);
        }

        /// <summary>
        /// Responses in a status, newest first.
        /// </summary>
        public static List<ResponseViewModel> GetResponses(RESPONSE_STATUS status, bool loadData)
        {
            return ToResponses(TblResponse.Fetch(status), loadData);
        }

        public static int GetResponeseCount(RESPONSE_STATUS status)
        {
            return TblResponse.Count(status);
        }

        /// <summary>
        /// The response with the ID, with its answers (and their types and extras) if loadData;
        /// null when there is none.
        /// </summary>
        public static ResponseViewModel GetResponseByID(string responseID, bool loadData)
        {
            return ToResponses(TblResponse.FetchByID(responseID), loadData).FirstOrDefault();
        }

        /// <summary>
        /// The response made for a dispatch item, or null.
        /// </summary>
        public static ResponseViewModel GetResponseByDispatchID(long dispatchID)
        {
            return ToResponses(TblResponse.FetchByDispatchID(dispatchID), true).FirstOrDefault();
        }

        public static void Delete(string responseID)
        {
            TblResponse.Delete(responseID);
        }

        public static DataTable FetchAllDispatches()
        {
            return TblResponse.FetchAllDispatches();
        }

        public static bool FormHasDispatchCount(long formID)
        {
            return TblResponse.FormHasDispatchCount(formID);
        }

        public static DataTable FetchAllWorkFlowIDs()
        {
            return TblResponse.FetchAllWorkFlowIDs();
        }

        public static DataTable GetAvailableHandoffs()
        {
            return TblResponse.GetAvailableHandoffs();
        }

        public static DataTable GetAllAssignedHandOffs()
        {
            return TblResponse.GetAllAssignedHandOffs();
        }

        /// <summary>
        /// Number of responses and forms that still use the workflow.
        /// </summary>
        public static long GetResponseAndFormCountForWorkFlow(long workflowID)
        {
            return TblResponse.FetchCountForWorkflow(workflowID);
        }

        /// <summary>
        /// The photo chunks waiting for upload, by response ID, one PhotoFieldModel per photo.
        /// </summary>
        public static Dictionary<string, List<PhotoFieldModel>> FetchAllResponseDataChunk()
        {
            Dictionary<string, List<PhotoFieldModel>> photos = new Dictionary<string, List<PhotoFieldModel>>();
            foreach (DataRow row in TblResponseDataChunk.FetchAllPendingChunks().Rows)
            {
                string responseID = row["RespChunkResponseGUID"].ToString();
                string contentGUID = row["RespChunkContentGUID"].ToString();
                if (!photos.ContainsKey(responseID))
                {
                    photos.Add(responseID, new List<PhotoFieldModel>());
                }
                PhotoFieldModel photo = photos[responseID].FirstOrDefault(p => p.ContentGUID == contentGUID);
                if (photo == null)
                {
                    photo = new PhotoFieldModel
                    {
                        ResultFormGUID = responseID,
                        EntryID = Convert.ToInt64(row["RespDataEntryID"]),
                        ContentGUID = contentGUID,
                    };
                    photos[responseID].Add(photo);
                }
                photo.ImageChunks.Add(row["RespChunkData"].ToString());
            }
            return photos;
        }

        private static List<ResponseViewModel> ToResponses(DataTable table, bool loadData)
        {
            List<ResponseViewModel> responses = new List<ResponseViewModel>();
            foreach (DataRow row in table.Rows)
            {
                ResponseViewModel response = ResponseViewModel.FromRow(row);
                if (loadData)
                {
                    LoadResponseData(response);
                }
                responses.Add(response);
            }
            return responses;
        }

        private static void LoadResponseData(ResponseViewModel response)
        {
            Dictionary<long, Canvas.Common.EntryWithDefaultValue> entryTypes = TblEntry.FetchFormEntryTypeHash(response.ResponseFormID);
            DataTable extras = TblResponseDataExtra.FetchResponseExtras(response.ResponseID);
            foreach (DataRow row in TblResponseData.Fetch(response.ResponseID).Rows)
            {
                ResponseDataViewModel data = ResponseDataViewModel.FromRow(row);
                if (entryTypes.ContainsKey(data.RespDataEntryID))
                {
                    data.RespDataEntryType = entryTypes[data.RespDataEntryID].EntryType;
                }
                foreach (DataRow extra in extras.Rows.Cast<DataRow>().Where(x => x["RespDataExtraRespDataID"].ToString() == data.RespDataID))
                {
                    data.ResponseDataExtras.Add(new ResponseDataExtraViewModel
                    {
                        RespDataID = data.RespDataID,
                        RespExtraIndex = Convert.ToInt32(extra["RespDataExtraIndex"]),
                        RespExtraType = extra["RespDataExtraType"].ToString(),
                        RespExtraStatus = extra["RespDataExtraStatus"].ToString(),
                        RespExtraContentGUID = extra["RespDataExtraContentGUID"].ToString(),
                        RespExtraResponseGUID = response.ResponseID,
                    });
                }
                response.ResponseDataList.Add(data);
            }
        }

        #endregion

        #region Remember / recall

        /// <summary>
        /// Loads the remembered values kept in ResponseMisc.
        /// </summary>
        public static void LoadRememberRecallResponse()
        {
            _rememberedResponses = new Dictionary<string, string>();
            foreach (DataRow row in TblResponseMisc.Fetch((int)ResponseDataType.Remember).Rows)
            {
                _rememberedResponses[row["MiscID"].ToString()] = row["MiscResponseText"] as string ?? string.Empty;
            }
        }

        /// <summary>
        /// Keeps the ticked values of the remember list and forgets the unticked ones.
        /// </summary>
        public static void UpdateRememberData(List<KeyValueData> listData)
        {
            foreach (KeyValueData item in listData)
            {
                if (item.IsActive)
                {
                    TblResponseMisc.Save(item.ResponseKey, (int)ResponseDataType.Remember, item.ResponseData);
                    _rememberedResponses[item.ResponseKey] = item.ResponseData;
                }
                else if (_rememberedResponses.Remove(item.ResponseKey))
                {
                    TblResponseMisc.Delete(item.ResponseKey, (int)ResponseDataType.Remember);
                }
            }
        }

        #endregion
    }
}
