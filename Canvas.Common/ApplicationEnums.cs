namespace Canvas.Common
{
    /// <summary>
    /// Enums shared by the client and the data layer. A static class, as callers write both
    /// ApplicationEnums.LOG_LEVEL.X and "using static Canvas.Common.ApplicationEnums".
    /// </summary>
    public static class ApplicationEnums
    {
        /// <summary>
        /// Log levels, from the least to the most detail: a message is written when its level is
        /// at most the set level, and nothing is written at OFF.
        /// One level under several names: OFF = ALWAYS; ERROR = Error; WARN = WARNING; INFO =
        /// INFORMATION = LEVEL3.
        /// </summary>
        public enum LOG_LEVEL
        {
            OFF = 0,
            ALWAYS = OFF,
            ERROR = 1,
            Error = ERROR,
            WARN = 2,
            WARNING = WARN,
            INFO = 3,
            INFORMATION = INFO,
            LEVEL3 = INFO,
            DEBUG = 4,
            TRACE = 5,
            VERBOSE = 6,
            Diagnostic = 7,
            ALL = 8,
        }

        /// <summary>
        /// An entry of the app list. One kind under two names: APP = App, FOLDER = Folder.
        /// </summary>
        public enum ItemType
        {
            APP = 0,
            App = APP,
            FOLDER = 1,
            Folder = FOLDER,
        }

        /// <summary>
        /// How the open submission was started.
        /// </summary>
        public enum SubmissionTypes
        {
            None = 0,
            NA = 1,
            New = 2,
            Edit = 3,
            Single = 4,
            Closed = 5,
            NewWebFormSubmission = 6,
        }

        /// <summary>
        /// The kinds of existing submissions listed for an app.
        /// </summary>
        public enum SubmissionDetailType
        {
            Saved = 0,
            Dispatched = 1,
            HandOff = 2,
        }

        /// <summary>
        /// Which buttons the form toolbar shows.
        /// One mode under two names: None (what UpdateToolBar sets for a form's sheets) = Edit
        /// (what SetTabBarButtonVisibility shows the form buttons for).
        /// </summary>
        public enum ToolBarButtonsVisibility
        {
            None = 0,
            Edit = None,
            Review = 2,
            New = 3,
            ReadOnly = 4,
            NextButton = 5,
            IMAGETAB = 6,
            FORMTAB_IMAGE = 7,
        }

        /// <summary>
        /// The toolbar tab that is selected.
        /// </summary>
        public enum ToolBarTabType
        {
            None = 0,
            Remember = 1,
            Recall = 2,
            Responses = 3,
            Close = 4,
        }

        /// <summary>
        /// A sheet's layout style (Sheet@Style); the values are the form definition's numbers.
        /// </summary>
        public enum LayoutStyle
        {
        }
    }
}
