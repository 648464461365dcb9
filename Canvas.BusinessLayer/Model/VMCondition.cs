using Canvas.Common.Enumeration;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A condition that shows a sheet (Condition row) or an entry (EntryCondition row) when the
    /// value of entry ConditionEntryID compares with Value by Operator.
    /// </summary>
    public class VMCondition
    {
        public VMCondition(CONDITIONS condition, CONDITION_OPERATORS conditionOperator, long conditionEntryID, string value)
        {
            Condition = condition;
            Operator = conditionOperator;
            ConditionEntryID = conditionEntryID;
            Value = value;
        }

        /// <summary>
        /// The condition id the server sends
        /// </summary>
        public CONDITIONS Condition { get; set; }

        public CONDITION_OPERATORS Operator { get; set; }

        /// <summary>
        /// The entry whose value is tested
        /// </summary>
        public long ConditionEntryID { get; set; }

        public string Value { get; set; }

        public int CondIndex { get; set; }

        public long CondFormId { get; set; }

        /// <summary>
        /// The entry the condition belongs to (entry conditions)
        /// </summary>
        public long EntryID { get; set; }

        /// <summary>
        /// The sheet the condition belongs to (sheet conditions)
        /// </summary>
        public long SheetID { get; set; }
    }
}
