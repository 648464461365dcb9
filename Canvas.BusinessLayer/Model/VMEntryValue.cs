namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One of the values an entry offers (drop-down and select entries), an EntryValue row.
    /// </summary>
    public class VMEntryValue
    {
        public VMEntryValue(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        /// <summary>
        /// The entry the value belongs to
        /// </summary>
        public long ValueEntryID { get; set; }
    }
}
