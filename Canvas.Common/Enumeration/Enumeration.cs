namespace Canvas.Common.Enumeration
{
    /// <summary>
    /// A sync request's type. XmlHook writes it on the wire as its number, so the sync service
    /// shares these values.
    /// One request under two names (the screens' name = the sync engine's): USER = VERSION =
    /// VERIFY_USERID; FORM = FORMS = APP_LIST = GET_FORM_LIST; RESET = RESEST_PASSWORD =
    /// FORGOT_PASSWORD; APP_CACHED_VERSION = GET_SINGLE_FORM; SUBMISSION_DATA =
    /// EDIT_ALL_SUBMISSION_DATA; DOWNLOAD_IMAGES = DOWNLOAD_TEMP_IMAGE; SUBMISSION = UPLOAD_RESPONSE;
    /// USERFEEDBACK = SHOW_USER_FEEDBACK; UPLOAD_LOG_FILE = LOGS = SYNC_FILES = DBSendRequest =
    /// REQUEST_CONTACT_SUPPORT (the log upload, which UcSynchronize cleans up after).
    /// </summary>
    public enum REQUEST_TYPE
    {
        VERIFY_USERID = 1,
        USER = VERIFY_USERID,
        VERSION = VERIFY_USERID,
        VERIFY_SSO = 2,
        FORGOT_PASSWORD = 3,
        RESET = FORGOT_PASSWORD,
        RESEST_PASSWORD = FORGOT_PASSWORD,
        GET_FORM_LIST = 4,
        FORM = GET_FORM_LIST,
        FORMS = GET_FORM_LIST,
        APP_LIST = GET_FORM_LIST,
        GET_SINGLE_FORM = 5,
        APP_CACHED_VERSION = GET_SINGLE_FORM,
        DOWNLOAD_IMAGE = 6,
        DOWNLOAD_TEMP_IMAGE = 7,
        DOWNLOAD_IMAGES = DOWNLOAD_TEMP_IMAGE,
        SUBMISSION_HISTORY = 8,
        WORKFLOW_HISTORY = 9,
        EDIT_ALL_SUBMISSION_DATA = 10,
        SUBMISSION_DATA = EDIT_ALL_SUBMISSION_DATA,
        GET_DISPATCH_ITEM = 11,
        GET_WORK_FLOW = 12,
        WORKFLOW_ITEMS = 13,
        WF_ITEMDETAIL = 14,
        DOWNLOAD_REF_LIST = 15,
        DOWNLOAD_REF_LIST_COL = 16,
        UPLOAD_RESPONSE = 17,
        SUBMISSION = UPLOAD_RESPONSE,
        EDIT_UPLOAD_RESPONSE = 18,
        UPLOAD_CONTENT = 19,
        UPDATE_DISPATCH_STATUS = 20,
        SHOW_USER_FEEDBACK = 21,
        USERFEEDBACK = SHOW_USER_FEEDBACK,
        REQUEST_CONTACT_SUPPORT = 22,
        UPLOAD_LOG_FILE = REQUEST_CONTACT_SUPPORT,
        LOGS = REQUEST_CONTACT_SUPPORT,
        SYNC_FILES = REQUEST_CONTACT_SUPPORT,
        DBSendRequest = REQUEST_CONTACT_SUPPORT,
        DOWNLOAD_ALL_LOGS = 23,
        COLLECTION_TIMESTAMP = 24,
        ACCOUNT_INFO = 25,
        SUBSCRIPTION_INFO = 26,
        DEFAULTCLASS = 27,
        GET_USERNAMES = 28,
        GET_SEQUENCEPATTERN = 29,
        USAGE_INFO = 30,
        ACTIVITY_COUNT = 31,
        ALERT = 32,
        DATA_SYNC = 33,
        SEND_CLIENT_INFO = 34,
        SEND_LIMITED_DEVICE_INFO = 35,
        DOWNLOAD = 36,
        SIMPLELIST_DATA = 37,
        LOOKUP_DATA = 38,
        IMAGE_DATA = 39,
        ACTIVITY_SEARCH_API = 40,
        USER_PROFILE = 41,
        USER_ROLES = 42,
        UPDATE_CLIENT_INFO = 43,
        UPDATE_INDIVIDUAL_PLAN = 44,
    }

    /// <summary>
    /// The outcome of a sync.
    /// One status under two names (the screens' name = the sync engine's): _SUCCESS = COMPLETE =
    /// OK; FAIL = ERROR; _RESET_PASSWORD = RESET_PWD; _FAIL_BECAUSE_PAYWALL = FREEMIUM;
    /// _SUCCESS_CLOUD_DOWN = USERNAME_ERROR = CLEAR_APP (the account signs on through SSO).
    /// </summary>
    public enum SYNC_STATUS
    {
        OK = 0,
        _SUCCESS = OK,
        COMPLETE = OK,
        ERROR = 1,
        FAIL = ERROR,
        WARN = 2,
        RESET_PWD = 3,
        _RESET_PASSWORD = RESET_PWD,
        GET_WORKFLOW = 4,
        CLEAR_APP = 5,
        _SUCCESS_CLOUD_DOWN = CLEAR_APP,
        USERNAME_ERROR = CLEAR_APP,
        FREEMIUM = 6,
        _FAIL_BECAUSE_PAYWALL = FREEMIUM,
    }

    /// <summary>
    /// Error codes of the sync service's replies. Codes 5000 to 8999 make a sync a warning, above
    /// 8999 information; 5100 is the freemium code that AppFunctions tests as a literal.
    /// </summary>
    public enum REQUEST_RESULT_CODE
    {
        ERROR_USER_INVALID = 1001,
        INVALID_CREDENTIALS = 1002,
        REQUIRES_FULL_REDOWNLOAD = 1003,
        UPDATE_APP = 1004,
        USER_FREEMIUM = 5100,
    }

    /// <summary>
    /// A response's status (Response.ResponseStatus). 1 is "completed, to be uploaded", the value
    /// the DAL's given SQL names as a literal.
    /// One status under several names: COMPLETED = Complete = NOT_SYNCED = APPROVED (what the
    /// completion screen sets is what the uploader selects); PENDING = NEW (received dispatches
    /// and hand-offs are listed as pending); ALL = MaxResponseId (counts every response).
    /// </summary>
    public enum RESPONSE_STATUS
    {
        ALL = -1,
        MaxResponseId = ALL,
        PENDING = 0,
        NEW = PENDING,
        COMPLETED = 1,
        Complete = COMPLETED,
        NOT_SYNCED = COMPLETED,
        APPROVED = COMPLETED,
        SYNCED = 2,
        SENDING = 3,
        VALIDATION_ERROR = 4,
        DISPATCH = 5,
    }

    /// <summary>
    /// The status a rejected hand-off is saved with, so that the next sync uploads it.
    /// </summary>
    public enum ResponseStatus
    {
        Submitted = (int)RESPONSE_STATUS.APPROVED,
    }

    /// <summary>
    /// Which responses a list shows, and a response's type (Response.ResponseType).
    /// One list under two names: WEB_FORM = SENT (a form's pending responses: saved, dispatched and
    /// handed off, as ucExistingSubmissions groups them); PENDINGUPLOAD =
    /// FAILED (completed responses not yet uploaded).
    /// </summary>
    public enum SUBMISSION_TYPE
    {
        LOCAL = 0,
        WEB_FORM = SENT,
        DISPATCH = 1,
        HANDOFF = 2,
        SENT = 3,
        FAILED = 4,
        PENDINGUPLOAD = FAILED,
        EDITED = 5,
        EDITED_BY_ADMIN = 6,
    }

    /// <summary>
    /// An entry's type, as the form definition's Entry@Type gives it.
    /// One type under two names: Photo = PHOTO, Signature = SIGNATURE, DropDown = DROP_DOWN.
    /// </summary>
    public enum ENTRY_TYPE
    {
        TEXT = 1,
        NUMERIC = 2,
        DATE = 3,
        TIME = 4,
        PHOTO = 5,
        Photo = PHOTO,
        SIGNATURE = 6,
        Signature = SIGNATURE,
        DROP_DOWN = 7,
        DropDown = DROP_DOWN,
        SingleSelect = 8,
        MultipleSelect = 9,
        LIST = 10,
        Barcode = 11,
        GPS = 12,
        GPSDistance = 13,
        Summation = 14,
        IfThen = 15,
        AUDIO = 16,
        Video = 17,
        SWITCH = 18,
        ENHANCED_PHOTO = 19,
        AUTODATE = 20,
        HUBDATE = 21,
        DATE_DISPLAY = 22,
        EMAIL = 23,
        HTML_SELECT = 24,
        City = 25,
        State = 26,
        ZipCode = 27,
    }

    /// <summary>
    /// A section's type (Section@Type, Section.SecTypeID). 0 is the page sections the user walks
    /// through, 1 the detail sections of loop sheets, as FormManager and AppFunctions test them.
    /// One type under several names: Collection = STANDARD = PAGE = DEFAULT.
    /// </summary>
    public enum SECTION_TYPE
    {
        Collection = 0,
        STANDARD = Collection,
        PAGE = Collection,
        DEFAULT = Collection,
        Main = 1,
    }

    /// <summary>
    /// A sheet's type.
    /// One type under several names: Multiple = LOOP = MULTIENTRY = CHILDSHEET = ARRAY (a sheet
    /// keyed by its first entry, each key opening its detail section).
    /// </summary>
    public enum SHEET_TYPE
    {
        NULL = 0,
        Multiple = 1,
        LOOP = Multiple,
        MULTIENTRY = Multiple,
        CHILDSHEET = Multiple,
        ARRAY = Multiple,
        CALCULATION = 4,
        INFORMATION = 5,
        GAUGE = 6,
        IMAGE = 7,
    }

    /// <summary>
    /// What the sync service says an account is losing on the free plan.
    /// One type under two names (ProcessFreemium's = VMFreemium's): No_Users_No_Features =
    /// NotLosingUsersOrFeatures; No_Users_Features = NotLosingUsersLosingFeatures;
    /// Users_No_Features = LosingUsersNotLosingFeaturesAdmin; Users_Features =
    /// LosingUsersAndFeaturesAdmin; Users_No_Features_Submitter = LosingUsersNotLosingFeaturesNonAdmin;
    /// Users_Features_Submitter = LosingUsersAndFeaturesNonAdmin.
    /// </summary>
    public enum Freemium_Type
    {
        Default = 0,
        No_Users_No_Features = 1,
        NotLosingUsersOrFeatures = No_Users_No_Features,
        No_Users_Features = 2,
        NotLosingUsersLosingFeatures = No_Users_Features,
        Users_No_Features = 3,
        LosingUsersNotLosingFeaturesAdmin = Users_No_Features,
        Users_Features = 4,
        LosingUsersAndFeaturesAdmin = Users_Features,
        Users_No_Features_Submitter = 5,
        LosingUsersNotLosingFeaturesNonAdmin = Users_No_Features_Submitter,
        Users_Features_Submitter = 6,
        LosingUsersAndFeaturesNonAdmin = Users_Features_Submitter,
    }

    /// <summary>
    /// A form's e-mail option (Form@AllowEmail).
    /// </summary>
    public enum FOR_EMAIL_OPTIONS
    {
        NO_EMAIL = 0,
        RESPONDENT_EMAIL = 1,
    }

    /// <summary>
    /// Whether an entry's rule is a condition or an operation.
    /// </summary>
    public enum ENTRY_OPERATION_TYPE
    {
        Condition = 0,
        Operation = 1,
    }

    /// <summary>
    /// A condition's id (Condition@ConditionId); the values are the form definition's numbers.
    /// </summary>
    public enum CONDITIONS
    {
        EQUAL = 1,
        NOT_EQUAL = 2,
        GREATER_THAN = 3,
        LESS_THAN = 4,
        CONTAINS = 5,
        EMPTY = 6,
        NOT_EMPTY = 7,
    }

    /// <summary>
    /// A condition's operator (Condition@Operator); the values are the form definition's numbers.
    /// </summary>
    public enum CONDITION_OPERATORS
    {
        AND = 1,
        OR = 2,
    }

    /// <summary>
    /// An operation's id (Operator@OperationId); the values are the form definition's numbers.
    /// </summary>
    public enum OPERATIONS
    {
    }

    /// <summary>
    /// An entry's group type (Entry.GroupType).
    /// </summary>
    public enum GroupType
    {
        None = 0,
        Address = 1,
    }

    /// <summary>
    /// An address entry's part (Entry.GroupEntryType).
    /// </summary>
    public enum AddressEntryType
    {
        None = 0,
        MAP_LINK = 1,
    }

    /// <summary>
    /// A flag as the response tables store it.
    /// </summary>
    public enum BOOL
    {
        YES = 1,
    }

    /// <summary>
    /// A text entry's style (Entry@Style).
    /// </summary>
    public enum TEXT_STYLE
    {
        EMAIL = 1,
    }
}
