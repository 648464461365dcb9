using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One answer of a response (a row of ResponseData), with its image extras and, for a photo
    /// still to upload, its chunks.
    /// </summary>
    public class ResponseDataViewModel
    {
        public string RespDataID { get; set; }

        public string RespDataResponseGUID { get; set; }

        public long RespDataEntryID { get; set; }

        /// <summary>
        /// RespDataID of the key (loop row) answer this answer belongs to; empty at top level.
        /// </summary>
        public string RespDataParentDataID { get; set; }

        public string RespDataFilename { get; set; }

        /// <summary>
        /// Value of the parent key answer.
        /// </summary>
        public string RespDataMultiKey { get; set; }

        public string RespDataContentGUID { get; set; }

        public string RespDataContentGUIDTemp { get; set; }

        public string RespDataValue { get; set; } = string.Empty;

        public string RespDataBlob { get; set; }

        /// <summary>
        /// Index of the value in the entry's reference list; -1 when not known.
        /// </summary>
        public int RespDataIndex { get; set; } = -1;

        public long RespDataSysValueID { get; set; }

        public long RespDataSysParentID { get; set; }

        /// <summary>
        /// 1 when the entry was shown, 0 when hidden (hidden values are sent empty).
        /// </summary>
        public int RespDataDisplayed { get; set; } = 1;

        /// <summary>
        /// Type of the entry; not stored, filled from the form.
        /// </summary>
        public ENTRY_TYPE RespDataEntryType { get; set; }

        /// <summary>
        /// Photo chunks saved with the answer, set when a photo arrives from the server.
        /// </summary>
        public PhotoFieldModel RespDataChunkObj { get; set; }

        public List<ResponseDataExtraViewModel> ResponseDataExtras { get; set; } = new List<ResponseDataExtraViewModel>();

        /// <summary>
        /// True for entries whose value is an image kept as content.
        /// </summary>
        public bool IsImageType()
        {
            return RespDataEntryType == ENTRY_TYPE.PHOTO || RespDataEntryType == ENTRY_TYPE.ENHANCED_PHOTO;
        }

        /// <summary>
        /// Whether the value is one the entry accepts: an entry with a value list takes only its
        /// values (each of a comma list for a multiple select), unless it offers "Other" (a typed
        /// value). Key entries and empty values pass.
        /// </summary>
        public bool IsValid(VMEntry entry, bool isMultiEntry)
        {
            if (isMultiEntry || string.IsNullOrEmpty(RespDataValue) || entry.ValueList == null || entry.ValueList.Count == 0 || entry.IsAllowOther())
            {
                return true;
            }
            string[] values = entry.Type == ENTRY_TYPE.MultipleSelect ? RespDataValue.Split(',') : new[] { RespDataValue };
            return values.All(v => entry.ValueList.Any(ev => string.Equals(ev.Value, v.Trim(), StringComparison.Ordinal)));
        }

        /// <summary>
        /// Takes the entry's type; a default (dispatched) value is marked displayed so it is sent.
        /// </summary>
        public void UpdateData(VMEntry entry, bool isDefault)
        {
            RespDataEntryType = entry.Type;
            if (isDefault)
            {
                RespDataDisplayed = 1;
            }
        }

        /// <summary>
        /// For an entry on a reference list, sets RespDataIndex to the value's position in the list.
        /// </summary>
        public void UpdateReferenceData(VMEntry entry)
        {
            if (entry == null || entry.ListID <= 0)
            {
                return;
            }
            ResponseDataViewModel key = ResponseManager.CurrentResponse != null ? ResponseManager.CurrentResponse.GetResponseObject(RespDataParentDataID) : null;
            ReferenceDataManager.IndexedDataValue match = ReferenceDataManager.GetReferenceDataValues(entry, key, false, string.Empty)
                .FirstOrDefault(v => v.Value == RespDataValue);
            RespDataIndex = match != null ? match.Index : -1;
        }

        /// <summary>
        /// Saves the answers with their chunks and extras. Returns 1 on success, -1 when a write
        /// fails (the answers before it stay written).
        /// </summary>
        public static int SaveResponses(List<ResponseDataViewModel> responses)
        {
            try
            {
                foreach (ResponseDataViewModel data in responses)
                {
                    data.SaveData();
                }
                return 1;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("ResponseDataViewModel", "SaveResponses", ex.Message, ApplicationEnums.LOG_LEVEL.ERROR);
                return -1;
            }
        }

        /// <summary>
        /// Writes this answer, its chunks (if any) and its extras.
        /// </summary>
        internal void SaveData()
        {
            TblResponseData.Save(RespDataID, RespDataResponseGUID, RespDataEntryID, RespDataParentDataID, RespDataFilename, RespDataMultiKey,
                RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID, RespDataSysParentID, RespDataDisplayed,
                RespDataContentGUIDTemp);
            if (RespDataChunkObj != null && RespDataChunkObj.ImageChunks.Count > 0)
            {
                TblResponseDataChunk.SaveResponseDataChunks(RespDataResponseGUID, RespDataID, RespDataContentGUID, RespDataContentGUIDTemp,
                    RespDataChunkObj.ImageChunks, 0);
                RespDataChunkObj = null;
            }
            foreach (ResponseDataExtraViewModel extra in ResponseDataExtras)
            {
                TblResponseDataExtra.SaveResponseDataExtra(RespDataResponseGUID, RespDataID, extra.RespExtraIndex, extra.RespExtraStatus,
                    extra.RespExtraContentGUID);
            }
        }

        /// <summary>
        /// Builds an answer from a ResponseData row.
        /// </summary>
        internal static ResponseDataViewModel FromRow(DataRow row)
        {
            return new ResponseDataViewModel
            {
                RespDataID = row["RespDataID"].ToString(),
                RespDataResponseGUID = row["RespDataResponseGUID"].ToString(),
                RespDataEntryID = Convert.ToInt64(row["RespDataEntryID"]),
                RespDataParentDataID = row["RespDataParentDataID"] as string,
                RespDataFilename = row["RespDataFilename"] as string,
                RespDataMultiKey = row["RespDataMultiKey"] as string,
                RespDataContentGUID = row["RespDataContentGUID"] as string,
                RespDataValue = row["RespDataValue"] as string ?? string.Empty,
                RespDataBlob = row["RespDataBlob"] as string,
                RespDataIndex = row["RespDataIndex"] == DBNull.Value ? -1 : Convert.ToInt32(row["RespDataIndex"]),
                RespDataSysValueID = row["RespDataSysValueID"] == DBNull.Value ? 0 : Convert.ToInt64(row["RespDataSysValueID"]),
                RespDataSysParentID = row["RespDataSysParentID"] == DBNull.Value ? 0 : Convert.ToInt64(row["RespDataSysParentID"]),
                RespDataDisplayed = row["RespDataDisplayed"] == DBNull.Value ? 1 : Convert.ToInt32(row["RespDataDisplayed"]),
                RespDataContentGUIDTemp = row["RespDataContentGUIDTemp"] as string,
            };
        }
    }
}
