using System;
using System.Collections.Generic;
using System.Data;
using Canvas.Common;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One field of a sheet with its values, conditions and operators (an Entry row with its
    /// EntryValue, EntryCondition and Operator rows).
    /// </summary>
    public class VMEntry
    {
        /// <summary>
        /// Value that marks the drop-down choice letting the user type a value of his own
        /// </summary>
        private const string OTHER_VALUE = "Other";

        public string _strDefault;

        public VMEntry(long id, string label, ENTRY_TYPE type, string defaultValue, string minimum, string maximum, int length,
                       bool required, string receiptLabel, string mask)
        {
            ID = id;
            Label = label;
            Type = type;
            _strDefault = defaultValue;
            Minimum = minimum;
            Maximum = maximum;
            Length = length;
            Required = required;
            ReceiptLabel = receiptLabel;
            Mask = mask;
            ValueList = new List<VMEntryValue>();
            ConditionList = new List<VMCondition>();
            OperationList = new List<VMEntryOperation>();
        }

        public long ID { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// The label shown for the entry on screens and in messages
        /// </summary>
        public string DisplayLabel
        {
            get { return Label; }
        }

        public ENTRY_TYPE Type { get; set; }

        /// <summary>
        /// Whether the entry's value is typed or chosen, so that it can be remembered and recalled
        /// </summary>
        public bool IsRemRecallSupported
        {
            get
            {
                switch (Type)
                {
                    case ENTRY_TYPE.TEXT:
                    case ENTRY_TYPE.NUMERIC:
                    case ENTRY_TYPE.DATE:
                    case ENTRY_TYPE.TIME:
                    case ENTRY_TYPE.DROP_DOWN:
                    case ENTRY_TYPE.SingleSelect:
                    case ENTRY_TYPE.MultipleSelect:
                    case ENTRY_TYPE.LIST:
                    case ENTRY_TYPE.Barcode:
                    case ENTRY_TYPE.SWITCH:
                    case ENTRY_TYPE.EMAIL:
                    case ENTRY_TYPE.HTML_SELECT:
                    case ENTRY_TYPE.City:
                    case ENTRY_TYPE.State:
                    case ENTRY_TYPE.ZipCode:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Key under which the entry's remembered value is kept (ResponseMisc)
        /// </summary>
        public string RemRecallKey
        {
            get { return ID.ToString(); }
        }

        /// <summary>
        /// The default value as the form defines it
        /// </summary>
        public string DefaultValue
        {
            get { return _strDefault; }
            set { _strDefault = value; }
        }

        public string Minimum { get; set; }

        public string Maximum { get; set; }

        public int Length { get; set; }

        public bool Required { get; set; }

        public string ReceiptLabel { get; set; }

        public string Mask { get; set; }

        /// <summary>
        /// Position of the entry on its sheet
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The reference list the entry takes its values from, and the column of it
        /// </summary>
        public long ListID { get; set; }

        public string ListColumn { get; set; }

        /// <summary>
        /// The entry whose value selects the rows of the reference list
        /// </summary>
        public long ParentEntryID { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsVisible { get; set; }

        public int Style { get; set; }

        /// <summary>
        /// The entry a summation, if-then or GPS distance entry is calculated from
        /// </summary>
        public long SummationSourceEntryID { get; set; }

        public int GPSAccuracy { get; set; }

        public int GPSTimeout { get; set; }

        public bool GPSReq { get; set; }

        public bool IsCityCalculatedType { get; set; }

        public bool IsStateCalculatedType { get; set; }

        public bool IsZipCodeCalculatedType { get; set; }

        /// <summary>
        /// The group (an address) the entry belongs to, see EntryGroup
        /// </summary>
        public long GroupID { get; set; }

        public GroupType GroupType { get; set; }

        public AddressEntryType AddressEntryType { get; set; }

        public List<VMEntryValue> ValueList { get; set; }

        public List<VMCondition> ConditionList { get; set; }

        public List<VMEntryOperation> OperationList { get; set; }

        /// <summary>
        /// Whether the entry's mask carries the keyword (e.g. NO_DELETE) with which a form definition
        /// switches a behaviour off for the entry
        /// </summary>
        public bool HasBackdoor(string keyword)
        {
            return !string.IsNullOrEmpty(Mask) && Array.IndexOf(Mask.Split(',', ';', ' '), keyword) >= 0;
        }

        /// <summary>
        /// True when the drop-down offers the choice to type another value.
        /// </summary>
        public bool IsAllowOther()
        {
            return ValueList.Exists(v => string.Equals(v.Value, OTHER_VALUE, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the entry with its values, conditions and operators.
        /// </summary>
        public int Save(long entryID, long formID, long sheetID, int typeID, string label, int index, string minimum, string maximum,
                        int length, string mask, int readOnly, string defaultValue, int required, string style, string receiptLabel,
                        int visible, long sourceEntryID, long listID, string listColumn, long parentEntryID, int gpsRequired,
                        int gpsAccuracy, int gpsTimeout, long groupID, GroupType groupType, AddressEntryType addressEntryType,
                        List<VMEntryValue> values, List<VMCondition> conditions, List<VMEntryOperation> operations)
        {
            int result = TblEntry.Save(entryID, formID, sheetID, typeID, label, index, minimum, maximum, length, mask, readOnly,
                defaultValue, required, style, receiptLabel, visible, sourceEntryID, listID, listColumn, parentEntryID,
                gpsRequired, gpsAccuracy, gpsTimeout, groupID, groupType, addressEntryType);

            for (int i = 0; i < values.Count; i++)
            {
                TblEntryValue.SaveEntryValue(entryID, formID, i, values[i].Value);
            }
            foreach (VMCondition condition in conditions)
            {
                TblEntryCondition.SaveEntryCondition((long)condition.Condition, formID, entryID, condition.ConditionEntryID,
                    condition.Value, condition.CondIndex, (int)condition.Operator);
            }
            for (int i = 0; i < operations.Count; i++)
            {
                VMEntryOperation operation = operations[i];
                TblOperator.Save((long)operation.Operation, formID, operation.EntryID, i, (int)operation.Operation,
                    operation.Value, (int)operation.OperationType, entryID);
            }
            return result;
        }

        /// <summary>
        /// Removes the entry with its values, conditions and operators.
        /// </summary>
        internal static void Delete(long entryID)
        {
            TblEntryValue.DeleteEntryValue(entryID);
            TblEntryCondition.DeleteEntryCondition(entryID);
            TblOperator.Delete(entryID);
            TblEntry.Delete(entryID);
        }

        /// <summary>
        /// Reads one entry with its values, conditions and operators; null when it is not stored.
        /// </summary>
        public static VMEntry GetEntryByID(long entryID)
        {
            DataTable entries = TblEntry.Fetch(entryID);
            return entries.Rows.Count == 0 ? null : FromRow(entries.Rows[0]);
        }

        /// <summary>
        /// The type and default value of every entry of a form, keyed by entry id.
        /// </summary>
        public static Dictionary<long, EntryWithDefaultValue> GetFormEntryTypeHash(long formID)
        {
            return TblEntry.FetchFormEntryTypeHash(formID);
        }

        /// <summary>
        /// The entries of a sheet in sheet order.
        /// </summary>
        internal static List<VMEntry> FetchSheetEntries(long sheetID)
        {
            List<VMEntry> entries = new List<VMEntry>();
            foreach (DataRow row in TblEntry.FetchSheetEntries(sheetID).Rows)
            {
                entries.Add(FromRow(row));
            }
            return entries;
        }

        private static VMEntry FromRow(DataRow row)
        {
            VMEntry entry = new VMEntry(RowValue.Long(row, "EntryID"), RowValue.Str(row, "EntryLabel"), (ENTRY_TYPE)RowValue.Int(row, "EntryTypeID"),
                RowValue.Str(row, "EntryDefault"), RowValue.Str(row, "EntryMin"), RowValue.Str(row, "EntryMax"), RowValue.Int(row, "EntryLength"),
                RowValue.Int(row, "EntryRequired") != 0, RowValue.Str(row, "EntryReceiptLabel"), RowValue.Str(row, "EntryMask"));
            entry.Index = RowValue.Int(row, "EntryIndex");
            entry.ListID = RowValue.Long(row, "EntryRefListID");
            entry.ListColumn = RowValue.Str(row, "EntryRefColumn");
            entry.ParentEntryID = RowValue.Long(row, "EntryRefEntryID");
            entry.IsReadOnly = RowValue.Int(row, "EntryReadOnly") != 0;
            entry.IsVisible = RowValue.Int(row, "EntryVisible") != 0;
            int style;
            int.TryParse(RowValue.Str(row, "EntryStyle"), out style);
            entry.Style = style;
            entry.SummationSourceEntryID = RowValue.Long(row, "EntrySourceID");
            entry.GPSReq = RowValue.Int(row, "EntryGPSRequired") != 0;
            entry.GPSAccuracy = RowValue.Int(row, "EntryGPSAccuracy");
            entry.GPSTimeout = RowValue.Int(row, "EntryGPSTimeout");
            entry.GroupID = RowValue.Long(row, "GroupID");
            entry.GroupType = (GroupType)RowValue.Int(row, "GroupType");
            entry.AddressEntryType = (AddressEntryType)RowValue.Int(row, "GroupEntryType");
            entry.IsCityCalculatedType = entry.Type == ENTRY_TYPE.City;
            entry.IsStateCalculatedType = entry.Type == ENTRY_TYPE.State;
            entry.IsZipCodeCalculatedType = entry.Type == ENTRY_TYPE.ZipCode;

            foreach (DataRow valueRow in TblEntryValue.FetchEntryValues(entry.ID).Select("", "ValueIndex"))
            {
                VMEntryValue value = new VMEntryValue(RowValue.Str(valueRow, "ValueValue"));
                value.ValueEntryID = entry.ID;
                entry.ValueList.Add(value);
            }
            foreach (DataRow conditionRow in TblEntryCondition.FetchEntryConditions(entry.ID).Select("", "EntryCondIndex"))
            {
                VMCondition condition = new VMCondition((CONDITIONS)RowValue.Long(conditionRow, "EntryCondID"),
                    (CONDITION_OPERATORS)RowValue.Int(conditionRow, "EntryCondOperator"),
                    RowValue.Long(conditionRow, "EntryCondConditionEntryID"), RowValue.Str(conditionRow, "EntryCondValue"));
                condition.CondIndex = RowValue.Int(conditionRow, "EntryCondIndex");
                condition.CondFormId = RowValue.Long(conditionRow, "EntryCondFormID");
                condition.EntryID = entry.ID;
                entry.ConditionList.Add(condition);
            }
            foreach (DataRow operatorRow in TblOperator.Fetch(entry.ID).Select("", "OpIndex"))
            {
                entry.OperationList.Add(new VMEntryOperation((OPERATIONS)RowValue.Int(operatorRow, "OpTypeID"),
                    (ENTRY_OPERATION_TYPE)RowValue.Int(operatorRow, "OpOperationTypeID"),
                    RowValue.Long(operatorRow, "OpEntryID"), RowValue.Str(operatorRow, "OpOperationValue")));
            }
            return entry;
        }
    }
}
