using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;

namespace Canvas.BusinessLayer.Services
{
    /// <summary>
    /// Form rules over the current response: the conditions that show sheets and entries, sheet
    /// validation and the position of a section in the form.
    /// A condition compares the answer to its ConditionEntryID with its Value by its Condition
    /// (numbers compare as numbers, other text without case). Its Operator joins it to the
    /// conditions before it: OR, any other and.
    /// </summary>
    public class FormUtility
    {
        /// <summary>
        /// Whether the conditions hold for the current response (answers under parentData first,
        /// then top-level ones). No conditions hold.
        /// </summary>
        public static bool IsConditionsMet(List<VMCondition> conditions, ResponseDataViewModel parentData = null)
        {
            if (conditions == null || conditions.Count == 0)
            {
                return true;
            }
            bool result = true;
            for (int i = 0; i < conditions.Count; i++)
            {
                bool met = IsConditionMet(conditions[i], parentData);
                result = i == 0 ? met : (conditions[i].Operator == CONDITION_OPERATORS.OR ? result || met : result && met);
            }
            return result;
        }

        private static bool IsConditionMet(VMCondition condition, ResponseDataViewModel parentData)
        {
            string answer = string.Empty;
            ResponseViewModel response = ResponseManager.CurrentResponse;
            if (response != null)
            {
                ResponseDataViewModel data = (parentData != null ? response.GetResponseObjectForEntryID(condition.ConditionEntryID, parentData.RespDataID) : null)
                                             ?? response.GetResponseObjectForEntryID(condition.ConditionEntryID, null);
                if (data != null)
                {
                    answer = data.RespDataValue ?? string.Empty;
                }
            }
            string value = condition.Value ?? string.Empty;
            double answerNumber, valueNumber;
            bool numeric = double.TryParse(answer, NumberStyles.Any, CultureInfo.InvariantCulture, out answerNumber)
                           && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out valueNumber);
            int compare = numeric ? answerNumber.CompareTo(double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture))
                                  : string.Compare(answer, value, StringComparison.OrdinalIgnoreCase);
            switch (condition.Condition)
            {
                case CONDITIONS.EQUAL: return compare == 0;
                case CONDITIONS.NOT_EQUAL: return compare != 0;
                case CONDITIONS.GREATER_THAN: return compare > 0;
                case CONDITIONS.LESS_THAN: return compare < 0;
                case CONDITIONS.CONTAINS: return answer.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case CONDITIONS.EMPTY: return answer.Trim().Length == 0;
                case CONDITIONS.NOT_EMPTY: return answer.Trim().Length > 0;
                default: return true;
            }
        }

        /// <summary>
        /// The section with the given ID (the detail section a multiple sheet opens), or null.
        /// </summary>
        public static VMSection FindDetailSection(long multiSectionID, VMForm form)
        {
            return form.SectionList.FirstOrDefault(s => s.ID == multiSectionID);
        }

        /// <summary>
        /// Number of page sheets in the page sections before the given one: where the progress bar
        /// starts for it.
        /// </summary>
        public static int GetIndexForProgressBar(VMSection section, VMForm form)
        {
            return form.SectionList.Where(s => s.Type == SECTION_TYPE.PAGE && s.SecIndex < section.SecIndex).Sum(s => s.SheetList.Count);
        }

        /// <summary>
        /// The messages for the required, shown entries of the sheet left unanswered; empty when
        /// the sheet is valid. With checkConditions a sheet whose conditions fail is not checked.
        /// </summary>
        public static string ValidateSheet(VMSheet sheet, VMForm form, bool checkConditions)
        {
            StringBuilder messages = new StringBuilder();
            if (ResponseManager.CurrentResponse == null || (checkConditions && !IsConditionsMet(sheet.ConditionList)))
            {
                return string.Empty;
            }
            foreach (VMEntry entry in sheet.EntryList.Where(e => e.Required && e.IsVisible && IsConditionsMet(e.ConditionList)))
            {
                if (ResponseManager.CurrentResponse.GetResponseValueForEntryID(entry.ID, null, true).Trim().Length == 0)
                {
                    messages.AppendLine(entry.DisplayLabel + " is required.");
                }
            }
            return messages.ToString();
        }

        /// <summary>
        /// Checks the page sheets up to and including the given section for the table of contents:
        /// each sheet's IsConditionMet is set and a shown sheet with unanswered required entries is
        /// marked ERROR on the current response. True when every shown sheet is valid. With a
        /// lastSheetID (a hand-off's sheet) the check ends with that sheet: the next user fills the rest.
        /// </summary>
        public static bool BuildResponseForTOC(int sectionIndex, VMForm form, long lastSheetID = 0)
        {
            bool isValid = true;
            foreach (VMSection section in form.SectionList.Where(s => s.Type == SECTION_TYPE.PAGE && s.SecIndex <= sectionIndex))
            {
                foreach (VMSheet sheet in section.SheetList)
                {
                    sheet.IsConditionMet = IsConditionsMet(sheet.ConditionList);
                    if (sheet.IsConditionMet && ValidateSheet(sheet, form, false).Length > 0)
                    {
                        sheet.SetState(ValidationState.ERROR, ResponseManager.CurrentResponse);
                        isValid = false;
                    }
                    if (sheet.SheetID == lastSheetID)
                    {
                        return isValid;
                    }
                }
            }
            return isValid;
        }
    }
}
