using Canvas.Common.Enumeration;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One operator of a calculated entry: the operation, whether it takes a constant value
    /// (Operation) or another entry (Condition), and that entry (an Operator row).
    /// </summary>
    public class VMEntryOperation
    {
        public VMEntryOperation(OPERATIONS operation, ENTRY_OPERATION_TYPE operationType, long entryID, string value)
        {
            Operation = operation;
            OperationType = operationType;
            EntryID = entryID;
            Value = value;
        }

        public OPERATIONS Operation { get; set; }

        public ENTRY_OPERATION_TYPE OperationType { get; set; }

        /// <summary>
        /// The entry the operator works on
        /// </summary>
        public long EntryID { get; set; }

        public string Value { get; set; }
    }
}
