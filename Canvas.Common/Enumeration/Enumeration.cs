namespace Canvas.Common.Enumeration
{
    public enum RESPONSE_STATUS
    {
        ALL = 0,
        PENDING = 1,
        COMPLETED = 2,
        SENDING = 3,
    }

    public enum SUBMISSION_TYPE
    {
        LOCAL,
        DISPATCH,
        HANDOFF,
        SENT,
        FAILED,
    }

    public enum ENTRY_TYPE
    {
        TEXT = 1,
    }

    public enum GroupType
    {
        None = 0,
    }

    public enum AddressEntryType
    {
        None = 0,
    }
}
