using System;
using System.Collections.Generic;
using System.Linq;
using Canvas.BusinessLayer.Model;
using Canvas.Common;

namespace Canvas.BusinessLayer.Services
{
    /// <summary>
    /// Reference (lookup) lists: the lists downloaded during a sync until they are saved, and the
    /// lists of the open form, from which list entries take their values.
    /// </summary>
    public class ReferenceDataManager
    {
        private static Dictionary<long, VMRefDataLists> _formLists = new Dictionary<long, VMRefDataLists>();

        /// <summary>
        /// A value of a reference list with its position; ActualValue is what is stored for it.
        /// </summary>
        public class IndexedDataValue
        {
            public IndexedDataValue(int index, string value)
            {
                Index = index;
                Value = value;
                ActualValue = value;
            }

            public int Index { get; set; }

            public string Value { get; set; }

            public string ActualValue { get; set; }

            /// <summary>
            /// Drop-downs show the item through its text.
            /// </summary>
            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Lists downloaded by DOWNLOAD_REF_LIST, filled column by column, until SaveLists.
        /// </summary>
        public static List<VMRefDataLists> ReferenceDataList { get; set; }

        /// <summary>
        /// Saves every downloaded list with its columns. False when a write fails.
        /// </summary>
        public static bool SaveLists()
        {
            try
            {
                if (ReferenceDataList != null)
                {
                    ReferenceDataList.ForEach(list => list.Save());
                }
                ReferenceDataList = null;
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("ReferenceDataManager", "SaveLists", ex.Message, ApplicationEnums.LOG_LEVEL.ERROR);
                return false;
            }
        }

        /// <summary>
        /// Loads the stored lists the open form uses.
        /// </summary>
        public static void SetFormReferenceLists(List<long> refListIDs)
        {
            _formLists = new Dictionary<long, VMRefDataLists>();
            foreach (long id in refListIDs)
            {
                VMRefDataLists list = VMRefDataLists.Fetch(id);
                if (list != null)
                {
                    _formLists[id] = list;
                }
            }
        }

        /// <summary>
        /// The values of the entry's list column (named, or numbered from 0, by ListColumn; the
        /// first column when it names none), in list order. distinct drops repeated values and a
        /// filter keeps the values that start with it. An entry whose ParentEntryID is an entry on
        /// the same list keeps the rows whose parent column holds that entry's answer (under the key
        /// answer parentData, top level when null) in the current response.
        /// </summary>
        public static List<IndexedDataValue> GetReferenceDataValues(VMEntry entry, ResponseDataViewModel parentData, bool distinct, string filter)
        {
            List<IndexedDataValue> values = new List<IndexedDataValue>();
            VMRefDataLists list;
            if (!_formLists.TryGetValue(entry.ListID, out list))
            {
                list = VMRefDataLists.Fetch(entry.ListID);
                if (list == null)
                {
                    return values;
                }
                _formLists[entry.ListID] = list;
            }
            VMRefDataListsColumn column = GetColumn(list, entry.ListColumn);
            if (column == null || column.Data == null)
            {
                return values;
            }
            string[] parentLines = null;
            ResponseDataViewModel parentAnswer = null;
            VMEntry parentEntry = entry.ParentEntryID > 0 && ResponseManager.CurrentForm != null ? ResponseManager.CurrentForm.GetEntry(entry.ParentEntryID) : null;
            if (parentEntry != null && parentEntry.ListID == entry.ListID && ResponseManager.CurrentResponse != null)
            {
                parentAnswer = ResponseManager.CurrentResponse.GetResponseObjectForEntryID(parentEntry.ID, parentData != null ? parentData.RespDataID : null)
                    ?? ResponseManager.CurrentResponse.GetResponseObjectForEntryID(parentEntry.ID, null);
                parentLines = (GetColumn(list, parentEntry.ListColumn).Data ?? string.Empty).Split('\n');
            }
            string[] lines = column.Data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string value = lines[i].TrimEnd('\r');
                if ((distinct && values.Any(v => v.Value == value)) || (!string.IsNullOrEmpty(filter) && !value.StartsWith(filter, StringComparison.OrdinalIgnoreCase))
                    || (parentLines != null && (parentAnswer == null || i >= parentLines.Length || parentLines[i].TrimEnd('\r') != parentAnswer.RespDataValue)))
                {
                    continue;
                }
                values.Add(new IndexedDataValue(i, value));
            }
            return values;
        }

        /// <summary>
        /// The column a list column name or number (from 0) names; the first column when it names none.
        /// </summary>
        private static VMRefDataListsColumn GetColumn(VMRefDataLists list, string listColumn)
        {
            int columnIndex;
            return int.TryParse(listColumn, out columnIndex) && columnIndex < list.ColumnsNamesAndData.Count
                ? list.ColumnsNamesAndData[columnIndex]
                : list.ColumnsNamesAndData.FirstOrDefault(c => c.Name == listColumn) ?? list.ColumnsNamesAndData.FirstOrDefault();
        }
    }
}
