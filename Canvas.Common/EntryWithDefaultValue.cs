namespace Canvas.Common
{
    using Canvas.Common.Enumeration;

    /// <summary>
    /// An entry's type with its default value, as TblEntry.FetchFormEntryTypeHash reads them.
    /// </summary>
    public class EntryWithDefaultValue
    {
        public ENTRY_TYPE EntryType { get; set; }

        public string EntryDefaultValue { get; set; }
    }
}
