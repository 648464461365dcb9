using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One sheet (screen) of a section with its entries and the conditions that show it (a Sheet
    /// row with its Condition rows).
    /// </summary>
    public class VMSheet
    {
        public VMSheet(long sheetID, long formID, long sectionID, long multiSectionID, int sheetIndex, SHEET_TYPE type,
                       int allowDuplicates, string name)
        {
            SheetID = sheetID;
            FormID = formID;
            SectionID = sectionID;
            MultiSectionID = multiSectionID;
            SheetIndex = sheetIndex;
            Type = type;
            AllowDuplicates = allowDuplicates != 0;
            Name = name;
            EntryList = new List<VMEntry>();
            ConditionList = new List<VMCondition>();
            IsConditionMet = true;
        }

        public long SheetID { get; set; }

        public long FormID { get; set; }

        public long SectionID { get; set; }

        /// <summary>
        /// The detail section a collection sheet opens, and that section once linked
        /// </summary>
        public long MultiSectionID { get; set; }

        public VMSection MultiSection { get; set; }

        public int SheetIndex { get; set; }

        public SHEET_TYPE Type { get; set; }

        public string Name { get; set; }

        public bool AllowDuplicates { get; set; }

        /// <summary>
        /// The entry whose value names a row of a collection sheet
        /// </summary>
        public long DisplayEntryID { get; set; }

        public int SheetStyle { get; set; }

        /// <summary>
        /// Index and type of the section holding the sheet
        /// </summary>
        public int SectionIndex { get; set; }

        public SECTION_TYPE SectionType { get; set; }

        /// <summary>
        /// Whether the sheet's conditions were met when last checked
        /// </summary>
        public bool IsConditionMet { get; set; }

        public List<VMEntry> EntryList { get; set; }

        public List<VMCondition> ConditionList { get; set; }

        /// <summary>
        /// Records the sheet's validation state in the response's sheet statuses, kept as
        /// "sheetID:state" pairs joined by commas.
        /// </summary>
        public void SetState(ValidationState state, ResponseViewModel response)
        {
            List<string> states = response.ResponseSheetStatuses.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => !s.StartsWith(SheetID + ":")).ToList();
            states.Add(SheetID + ":" + (int)state);
            response.ResponseSheetStatuses = string.Join(",", states);
        }

        /// <summary>
        /// Writes the sheet and its conditions.
        /// </summary>
        public int Save()
        {
            int result = TblSheet.Save(SheetID, FormID, SectionID, MultiSectionID, SheetIndex, (int)Type, AllowDuplicates ? 1 : 0, Name,
                SheetStyle, DisplayEntryID);
            foreach (VMCondition condition in ConditionList)
            {
                TblCondition.SaveCondition((long)condition.Condition, FormID, SheetID, condition.ConditionEntryID, condition.Value,
                    condition.CondIndex, (int)condition.Operator);
            }
            return result;
        }

        /// <summary>
        /// Removes the sheet with its entries; sheet conditions are keyed by condition id alone
        /// in the Condition table and are left to be replaced by the next download.
        /// </summary>
        internal void Delete()
        {
            foreach (VMEntry entry in EntryList)
            {
                VMEntry.Delete(entry.ID);
            }
            TblSheet.Delete(SheetID);
        }

        /// <summary>
        /// The sheets of a section in section order, with their entries and conditions.
        /// </summary>
        internal static List<VMSheet> FetchSectionSheets(VMSection section)
        {
            List<VMSheet> sheets = new List<VMSheet>();
            foreach (DataRow row in TblSheet.Fetch(section.ID).Select("", "SheetIndex"))
            {
                VMSheet sheet = new VMSheet(RowValue.Long(row, "SheetID"), RowValue.Long(row, "SheetFormID"), section.ID,
                    RowValue.Long(row, "SheetMultiSecID"), RowValue.Int(row, "SheetIndex"), (SHEET_TYPE)RowValue.Int(row, "SheetTypeID"),
                    RowValue.Int(row, "SheetAllowDuplicates"), RowValue.Str(row, "SheetName"));
                sheet.SheetStyle = RowValue.Int(row, "SheetStyle");
                sheet.DisplayEntryID = RowValue.Long(row, "DisplayEntryID");
                sheet.SectionIndex = section.SecIndex;
                sheet.SectionType = section.Type;
                sheet.EntryList = VMEntry.FetchSheetEntries(sheet.SheetID);
                foreach (DataRow conditionRow in TblCondition.FetchSheetCondition(sheet.SheetID).Rows)
                {
                    VMCondition condition = new VMCondition((CONDITIONS)RowValue.Long(conditionRow, "CondID"),
                        (CONDITION_OPERATORS)RowValue.Int(conditionRow, "CondOperator"),
                        RowValue.Long(conditionRow, "CondEntryID"), RowValue.Str(conditionRow, "CondValue"));
                    condition.CondIndex = RowValue.Int(conditionRow, "CondIndex");
                    condition.CondFormId = RowValue.Long(conditionRow, "CondFormID");
                    condition.SheetID = sheet.SheetID;
                    sheet.ConditionList.Add(condition);
                }
                sheets.Add(sheet);
            }
            return sheets;
        }
    }
}
