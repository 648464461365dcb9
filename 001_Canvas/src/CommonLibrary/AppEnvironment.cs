using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Canvas.BusinessLayer.Model;
using Canvas.Common;
using Canvas.Common.Enumeration;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.Providers;
using Canvas.UserControls;
using Canvas.ViewModel;
using Canvas.Views;

namespace Canvas.CommonLibrary
{
    /// <summary>
    /// This class will contain various Property that will be Constant
    /// throughtout the application.
    /// Memeber variables can be access directly through AppEnvironment
    /// because all members are static.
    /// </summary>
    public class AppEnvironment
    {
        #region Static event for static properties

        /// <summary>
        /// staic property change event
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        /// <summary>
        /// Notify Static Property Changed
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        private static void NotifyStaticPropertyChanged(string propertyName)
        {
            if (StaticPropertyChanged != null)
            {
                // Sender is null because the changed properties are static. In the code shown,
                // only AppLogoImage raises this event.
                StaticPropertyChanged(null, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each of these static properties holds one value for the whole process, so every window
        /// and control reads and writes the same session state.
        /// </summary>
        public static bool IsSubmUploadedOrCompleted
        {
            get { return isSubmUploadedOrCompleted; }
            set { isSubmUploadedOrCompleted = value; }
        }

        public static bool IsProxyEnabled
        {
            get { return isProxyEnabled; }
            set { isProxyEnabled = value; }
        }

        /// <summary>
        /// Null until assigned, like SubmissionsRemoved; callers must assign a StringBuilder before
        /// appending to it.
        /// </summary>
        public static StringBuilder SubmissionsReceived
        {
            get { return submissionsReceived; }
            set { submissionsReceived = value; }
        }

        public static StringBuilder SubmissionsRemoved
        {
            get { return submissionsRemoved; }
            set { submissionsRemoved = value; }
        }
        public static bool EmailMeOnComplete
        {
            get { return _emailMeOnComplete; }
            set { _emailMeOnComplete = value; }
        }

        public static bool SyncOnComplete
        {
            get { return _syncOnComplete; }
            set { _syncOnComplete = value; }
        }

        public static bool PDFOnComplete
        {
            get
            {
                return _pdfOnComplete;
            }
            set
            {
                _pdfOnComplete = value;
            }
        }

        /// <summary>
        /// Setting this value always persists the user response, even when the new value equals the
        /// old one.
        /// </summary>
        public static string AutoSaved
        {
            get
            {
                return _autoSaved;
            }
            set
            {
                _autoSaved = value;
                // Runs after the field is updated, so SaveUserResponse sees the new value. Assign
                // only when a save is wanted.
                AppConfiguration.SaveUserResponse();
            }
        }

        public static bool IsCameraAccessAllowed
        {
            get
            {
                return _isCameraAccessAllowed;
            }
            set
            {
                _isCameraAccessAllowed = value;
            }
        }
        /// <summary>
        /// The backing field has no initializer, so this is null until something assigns a list.
        /// </summary>
        public static List<BreadCrumbModel> BreadCrumbPath
        {
            get
            {
                return AppEnvironment.breadCrumbPath;
            }
            set
            {
                AppEnvironment.breadCrumbPath = value;
            }
        }

        public static ucAppList AppListScreenInstance { get; set; }

        /// <summary>
        /// Paging starts at 1, so the first page is page 1. The total stays 0 until a list has been
        /// loaded.
        /// </summary>
        public static int SubmissionListCurrentPage
        {
            get { return _submissionListCurrentPage; }
            set { _submissionListCurrentPage = value; }
        }

        public static int SubmissionListTotalPage
        {
            get { return _submissionListTotalPage; }
            set { _submissionListTotalPage = value; }
        }

        /// <summary>
        /// The user directory is empty until login sets it, so every path built from it below is
        /// incomplete before then.
        /// </summary>
        static string _strProgramDirectory = string.Empty;

        static string _strUserDirectory = string.Empty;

        static List<VMForm> _alFormList = new List<VMForm>();

        static string _strDevice = string.Empty;

        static DateTime _dtlastLogin = DateTime.MinValue;

        static ApplicationEnums.LOG_LEVEL _eLogLevel = ApplicationEnums.LOG_LEVEL.INFORMATION;

        static string _strLogDir = AppSettings.APP_LOG_DIRECTORY;

        /// <summary>
        /// Starts from the configured default. The authenticated URL stays empty until it is set.
        /// </summary>
        static string _strWebServicesURL = AppSettings.APP_WEBSERVICE_URL;
        static string _strWebServicesURLAuthenticated = string.Empty;

        static bool _bHIPAA = false;
        static bool _bWorkFlowEnabled = true;
        /// <summary>
        /// Get or set Formscript entry.
        /// default value is false.
        /// This value is set to true during app login
        ///    if form script is entered in settings table
        ///        else it takes the value false for the session.
        /// </summary>
        static bool _bPrompt_Review = false;

        static bool _bDispatch_Enabled = false;
        /// <summary>
        /// Defaults to 24 until login settings replace it.
        /// </summary>
        static int _iLoginHours = 24;
        /// <summary>
        /// This is a string, not a bool, and defaults to the configured value in AppSettings.
        /// </summary>
        static string _strShowImagePrompt = AppSettings.APP_CONFIG_IMAGEPROMPT_DEFAULT;
        static bool _bReStartApp = false;

        static DateTime _dtFormat = DateTime.MinValue;
        static List<VMSubmissionHistory> _alSubmissionList = new List<VMSubmissionHistory>();
        static bool _isCameraAccessAllowed = false;
        /// <summary>
        /// Both StringBuilders are null until assigned.
        /// </summary>
        static StringBuilder submissionsReceived = null;
        static bool isProxyEnabled = false;
        static bool isSubmUploadedOrCompleted = false;
        static StringBuilder submissionsRemoved = null;
        /// <summary>
        /// E-mail and sync on completion default to on, PDF on completion to off.
        /// </summary>
        static bool _emailMeOnComplete = true;
        static bool _syncOnComplete = true;
        static bool _pdfOnComplete = false;
        static string _autoSaved = "";
        static List<BreadCrumbModel> breadCrumbPath;

        /// <summary>
        /// Gets or sets the last login time.
        /// </summary>
        public static DateTime LastLogin
        {
            get { return _dtlastLogin; }
            set { _dtlastLogin = value; }
        }

        /// <summary>
        /// Set UserDirectory
        /// </summary>
        public static string UserDirectory
        {
            get { return _strUserDirectory; }
            set { _strUserDirectory = value; }
        }

        /// <summary>
        /// Gets Temporary file path
        /// </summary>
        /// <summary>
        /// To Store Temporary Xml file at specific location, During Sync.
        /// </summary>
        public static string TemporaryFile
        {
            get
            {
                // Plain concatenation with no separator added, so either UserDirectory or the
                // AppSettings constant must supply the backslash.
                return _strUserDirectory + AppSettings.APP_TEMPORARY_FILE;
            }
        }


        /// <summary>
        /// To Store Temporary Images file, During Sync.
        /// </summary>
        public static string TemporaryImageFile
        {
            get
            {
                return _strUserDirectory + AppSettings.APP_TEMP_IMAGE;
            }
        }


        /// <summary>
        /// To Store Xml file for requests, at specific location.
        /// </summary>
        public static string RequestsDirectory
        {
            get
            {
                return _strUserDirectory + @"\Requests";
            }
        }

        /// <summary>
        /// To Store Xml file at specific location, during Sync.
        /// </summary>
        public static string ResultsDirectory
        {
            get { return _strUserDirectory + @"\Results"; }
        }

        /// <summary>
        /// Gets or sets the Form's data.
        /// </summary>
        public static List<VMForm> FormList
        {
            get { return _alFormList; }
            set { _alFormList = value; }
        }

        /// <summary>
        /// Starts as a DataTable with no columns; readers must handle it being empty.
        /// </summary>
        private static DataTable _dtImages = new DataTable();
        /// <summary>
        /// Gets or sets the form's images.
        /// </summary>
        public static DataTable Images
        {
            get { return _dtImages; }
            set { _dtImages = value; }
        }

        private static List<VMImage> _alImgList = new List<VMImage>();
        /// <summary>
        /// Gets or sets the forms images.
        /// </summary>
        public static List<VMImage> ImageList
        {
            get { return _alImgList; }
            set { _alImgList = value; }
        }

        /// <summary>
        /// Gets device
        /// </summary>
        public static string Device
        {
            get { return _strDevice; }
            set { _strDevice = value; }
        }

        /// <summary>
        /// Gets or sets the DB log level.
        /// </summary>
        public static ApplicationEnums.LOG_LEVEL LogLevel
        {
            get { return _eLogLevel; }
            set { _eLogLevel = value; }
        }

        /// <summary>
        /// Kept separately from LogLevel. Setting one never updates the other, so callers that
        /// change the level must set both.
        /// </summary>
        private static string _strLogLevel = "Information";
        /// <summary>
        /// Gets or sets the DB log level.
        /// </summary>
        public static string LogLevelstr
        {
            get { return _strLogLevel; }
            set
            {
                _strLogLevel = value;
            }
        }
        /// <summary>
        /// Gets Log Directory
        /// </summary>
        public static string LogDirectory
        {
            get
            {
                // Built from UserDirectory on every read, so it follows any later change to
                // UserDirectory.
                return _strUserDirectory + AppSettings.APP_LOG_DIRECTORY;
            }
        }

        /// <summary>
        /// Gets or sets the webservices URL.
        /// </summary>
        public static string WebServicesURL
        {
            get { return _strWebServicesURL; }
            set { _strWebServicesURL = value; }
        }

        public static string WebServicesURLAuthenticated
        {
            get { return _strWebServicesURLAuthenticated; }
            set { _strWebServicesURLAuthenticated = value; }
        }

        /// <summary>
        /// Gets or Sets HIPAA setting from WebService
        /// </summary>
        public static bool HIPAA
        {
            get { return _bHIPAA; }
            set { _bHIPAA = value; }
        }

        /// <summary>
        /// Get or Set the WorkFlow functionality 
        /// </summary>
        public static bool WorkFlowEnabled
        {
            get { return _bWorkFlowEnabled; }
            set { _bWorkFlowEnabled = value; }
        }

        /// <summary>
        /// Gets or Sets Formscript entry.
        /// </summary>
        public static bool Prompt_Review
        {
            get { return _bPrompt_Review; }
            set { _bPrompt_Review = value; }
        }

        /// <summary>
        /// Get or Set Dispatch_Enabled 
        /// </summary>
        public static bool Dispatch_Enabled
        {
            get { return _bDispatch_Enabled; }
            set { _bDispatch_Enabled = value; }
        }

        /// <summary>
        /// Gets or Sets the Login Hours.
        /// </summary>
        public static int LoginHours
        {
            get { return _iLoginHours; }
            set { _iLoginHours = value; }
        }

        /// <summary>
        /// Gets or Sets the image prompt for mobile devices only.
        /// default value is true.
        /// This value is set to true during app login
        ///    if image prompt is entered in WebService.
        ///    else it is false.        
        /// </summary>
        public static string ShowImagePrompt
        {
            get { return _strShowImagePrompt; }
            set { _strShowImagePrompt = value; }
        }

        /// <summary>
        /// Indicates to re-start the application.
        /// </summary>
        public static bool ReStartApp
        {
            get { return _bReStartApp; }
            set { _bReStartApp = value; }
        }

        /// <summary>
        /// IsLoggedIn, IsUserLoginValid and IsSyncSuccess are independent flags; no setter here
        /// updates another.
        /// </summary>
        private static bool _bIsLoggedIn = false;
        /// <summary>
        /// Gets or sets the user login status
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return _bIsLoggedIn; }
            set { _bIsLoggedIn = value; }
        }

        private static int _whenFormat = 0;
        public static int WhenFormat
        {
            get { return _whenFormat; }
            set { _whenFormat = value; }
        }

        private static bool _isJustSynced = false;
        public static bool IsJustSynced
        {
            get { return _isJustSynced; }
            set { _isJustSynced = value; }
        }

        #region Settings for Submission List Screen

        /// <summary>
        /// Gets or sets the Submission List.
        /// </summary>
        public static List<VMSubmissionHistory> SubmissionList
        {
            get { return _alSubmissionList; }
            set { _alSubmissionList = value; }
        }
        #endregion

        #region Settings for Contact Support
        private static string _ContactSupportUserComments = string.Empty;

        /// <summary>
        /// Gets or Sets the user email.
        /// </summary>
        public static string ContactSupportEmail
        {
            get { return _ContactSupportEmail; }
            set { _ContactSupportEmail = value; }
        }


        private static string _ContactSupportEmail = string.Empty;
        /// <summary>
        /// Gets or Sets the user comments.
        /// </summary>
        public static string ContactSupportUserComments
        {
            get { return _ContactSupportUserComments; }
            set { _ContactSupportUserComments = value; }
        }

        #endregion

        private static string _lastSubmissionGUID = string.Empty;

        /// <summary>
        /// Null until a list is cached, like UnassignedSubmissions; check for null before use.
        /// </summary>
        private static ObservableCollection<UI_AppListModel> _appListCached;
        public static ObservableCollection<UI_AppListModel> AppListCached
        {
            get { return _appListCached; }
            set { _appListCached = value; }
        }

        private static string _searchValueForAppScreen = string.Empty;

        private static int _submissionListCurrentPage = 1;
        private static int _submissionListTotalPage = 0;

        public static string SearchValueForAppScreen
        {
            get { return _searchValueForAppScreen; }
            set { _searchValueForAppScreen = value; }
        }

       
        private static List<ResponseViewModel> _unassignedSubmissions;
        public static List<ResponseViewModel> UnassignedSubmissions
        {
            get { return _unassignedSubmissions; }
            set { _unassignedSubmissions = value; }
        }

        private static bool isUserLoginValid = false;


        /// <summary>
        /// To identify the current session login status.
        /// </summary>
        public static bool IsUserLoginValid
        {
            get { return isUserLoginValid; }
            set { isUserLoginValid = value; }
        }

       

        

        public static ImageSource AppDefaultIconSource { get; set; }

        public static ImageSource FolderDefaultIconSource { get; set; }

        /// <summary>
        /// Returns null when there is no main window, or when the main window is not a
        /// CanvasWindow. Application.Current must exist when this is read.
        /// </summary>
        public static CanvasWindow GetMainWindow
        {
            get
            {
                if (Application.Current.MainWindow != null)
                {
                    return Application.Current.MainWindow as CanvasWindow;
                }
                return null;
            }
        }

        #region Settings for edit Submission

        /// <summary>
        /// Gets and Sets the Submission GUID
        /// </summary>
        public static string SubmissionGUID
        {
            // The edit-submission values below are auto-properties: null, 0 or false until set.
            // They keep the last value until someone resets them.
            get;
            set;
        }


        /// <summary>
        /// Gets and Sets the Form ID of Submission that is to be edited.
        /// </summary>
        public static long EditSubmissionFormID
        {
            get;
            set;
        }


        /// <summary>
        /// Gets and Sets the Submission ID of submission that is to be edited.
        /// </summary>
        public static string EditSubmissionSubmID
        {
            get;
            set;
        }


        /// <summary>
        /// Gets and Sets Create/Edit Submission
        /// </summary>
        public static ApplicationEnums.SubmissionTypes SubmissionType
        {
            get;
            set;
        }


        /// <summary>
        /// Gets and Sets the Image ID of that to be downloaded
        /// </summary>
        public static long ImageIDToDownload
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and Sets the indexes of image that are to be downloaded
        /// </summary>
        public static string ImageIndexesToDownload
        {
            get;
            set;
        }

        /// <summary>
        /// Check to Identify if it's EditSubmission or New Submission.
        /// </summary>
        public static bool IsEditSubmission
        {
            get;
            set;
        }

        /// <summary>
        /// Check to Identify if it's AdminEditSubmission or not.
        /// </summary>
        public static bool IsAdminEditSubmission
        {
            get;
            set;
        }

        #endregion


        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static Hashtable TempImagesBase64
        {
            get;
            set;
        }

        public static Dictionary<long, UI_AppListModel> _allforms;
        public static Dictionary<long, UI_AppListModel> AllForms
        {
            // Never returns null, because the dictionary is created on first read. The public
            // field can still be read directly and is null before that first read.
            get
            {
                if (_allforms == null)
                {
                    _allforms = new Dictionary<long, UI_AppListModel>();
                }
                return _allforms;
            }
        }

        private static bool _isSyncSuccess = true;

        public static bool IsSyncSuccess
        {
            // Defaults to true, so it reads as success before any sync has run.
            get { return _isSyncSuccess; }
            set { _isSyncSuccess = value; }
        }

        private static string syncErrorMessage = string.Empty;

        public static string SyncErrorMessage
        {
            get { return syncErrorMessage; }
            set { syncErrorMessage = value; }
        }

        public static string LastPendingSubmID
        {
            get;
            set;
        }

        #region AllEmailSettings
        public static string UserFeedback
        {
            get;
            set;
        }
        #endregion

        static ImageSource _appLogoImage;
        /// <summary>
        /// Application Logo image. Used to display logo within app if account has custom logo.
        /// </summary>
        public static ImageSource AppLogoImage
        {
            get
            {
                return _appLogoImage;
            }
            set
            {
                // Notifies only when a different ImageSource instance is assigned. Assigning the
                // same instance again raises no event.
                if (value != _appLogoImage)
                {
                    _appLogoImage = value;
                    NotifyStaticPropertyChanged("AppLogoImage");
                }
            }
        }

        public static bool IsSyncFailedDueToFreemium { get; set; }

        public static Freemium_Type Freemium_Type { get; set; }

        public static string LosingFeaturesDetails { get; set; }
        public static string AdminName { get; set; }

        private static bool _isOnboardingScreenShow = false;
        public static bool IsOnboardingScreenShow
        {
            get { return _isOnboardingScreenShow; }
            set
            {
                _isOnboardingScreenShow = value;
                
            }
        }

        public static bool IsCompanyAdminRole { get; set; }

        public static readonly TouchKeyboardProvider TouchKeyboardProviderObj = new TouchKeyboardProvider();
        public static int SendLogType { get; set; }

        /// <summary>
        /// True when SendLogType is 4, or when the support comments, trimmed and lower-cased, equal
        /// "senddb". For example, "  SendDB " matches.
        /// </summary>
        public static bool IsSendDB => SendLogType == 4 || (!string.IsNullOrWhiteSpace(AppEnvironment.ContactSupportUserComments) && AppEnvironment.ContactSupportUserComments.Trim().ToLower() == "senddb");

        /// <summary>
        /// Load application logo image. 
        /// </summary>
        public static void LoadAppLogoImage()
        {
            // The image is looked up even when the ID is 0. The custom logo is used only when the
            // ID is positive and the lookup returned an image.
            ImageSource source = Helper.GetImageSource(User.LogoImageID);
            if (User.LogoImageID > 0 && source != null)
            {
                AppLogoImage = source;
            }
            else
            {
                // Falls back to the built-in logo packed in the Canvas assembly, so AppLogoImage
                // always ends up non-null.
                AppLogoImage = new BitmapImage(new Uri("/Canvas;component/Images/canvas-logo-white.png", UriKind.RelativeOrAbsolute));
            }
        }

        #region SignUp Info Class

        /// <summary>
        /// SignUp Information
        /// </summary>
        public class SignUp
        {
            static string _strPhone = string.Empty;

            public static string PhoneNumber
            {
                get { return _strPhone; }
                set { _strPhone = value; }
            }
        }

        #endregion

        #region User Info Class

        /// <summary>
        /// User Information Class
        /// </summary>
        public class User
        {
            static string _strFirstname;
            static string _strLastName;
            static string _strCompanyName;
            static string _strPassword;

            /// <summary>
            /// An int flag that defaults to 0.
            /// </summary>
            public static int IsAppFolderHidden
            {
                get
                {
                    return isAppFolderHidden;
                }
                set
                {
                    isAppFolderHidden = value;
                }
            }

            /// <summary>
            /// Gets or sets the username to be cached.
            /// </summary>
            public static string Username
            {
                get { return _strUsername; }
                set { _strUsername = value; }
            }

            static string _strUsername = string.Empty;

            /// <summary>
            /// Gets or Sets the user Firstname to be cached
            /// </summary>
            public static string FirstName
            {
                get { return _strFirstname; }
                set
                {
                    _strFirstname = value;
                }
            }

            /// <summary>
            /// Gets or sets the user Lastname
            /// </summary>
            public static string LastName
            {
                get { return _strLastName; }
                set { _strLastName = value; }
            }

            /// <summary>
            /// Gets or sets the Company name to be cached.
            /// </summary>
            public static string CompanyName
            {
                get { return _strCompanyName; }
                set { _strCompanyName = value; }
            }

            /// <summary>
            /// Gets or sets the password to be cached.
            /// </summary>
            public static string Password
            {
                get { return _strPassword; }
                set { _strPassword = value; }
            }

            /// <summary>
            /// Separate from AppEnvironment.LastLogin; it starts at DateTime.MinValue until set.
            /// </summary>
            private static DateTime _dtLastLogin = default(DateTime);
            /// <summary>
            /// Gets or sets the last login time of user. (UTC)
            /// </summary>
            public static DateTime LastLogin
            {
                get { return _dtLastLogin; }
                set { _dtLastLogin = value; }
            }

            /// <summary>
            /// RememberPassword and LoginRemember are separate flags with separate fields.
            /// </summary>
            private static bool _bRememberPassword = false;
            /// <summary>
            /// Gets or sets the Remember password flag.
            /// </summary>
            public static bool RememberPassword
            {
                get { return _bRememberPassword; }
                set { _bRememberPassword = value; }
            }

            private static string _resetEmailID;
            /// <summary>
            /// Gets or sets the Email id in case of reset password.
            /// </summary>
            public static string ResetEmailID
            {
                get { return _resetEmailID; }
                set { _resetEmailID = value; }
            }

            private static bool _bRemember = false;
            /// <summary>
            /// Gets or sets the Remember password flag.
            /// </summary>
            public static bool LoginRemember
            {
                get { return _bRemember; }
                set { _bRemember = value; }
            }

            /// <summary>
            /// DateTime.MinValue until the first sync sets it.
            /// </summary>
            private static DateTime _lastSyncTime;

            public static DateTime LastSyncTime
            {
                get { return _lastSyncTime; }
                set { _lastSyncTime = value; }
            }


            private static int isAppFolderHidden = 0;


            private static string _strCurrentUser = string.Empty;

            public static string CurrentUser
            {
                get { return _strCurrentUser; }
                set { _strCurrentUser = value; }
            }

            private static string _strCurrentPwd = string.Empty;

            public static string CurrentPassword
            {
                get { return _strCurrentPwd; }
                set { _strCurrentPwd = value; }
            }

            private static string _proxyUserName = string.Empty;

            public static string ProxyUserName
            {
                get { return _proxyUserName; }
                set { _proxyUserName = value; }
            }

            private static string _proxyPasword = string.Empty;

            public static string ProxyPasword
            {
                get { return _proxyPasword; }
                set { _proxyPasword = value; }
            }

            private static string _proxyURL = string.Empty;

            public static string ProxyURL
            {
                get { return _proxyURL; }
                set { _proxyURL = value; }
            }

            private static string _proxyPort = string.Empty;

            public static string ProxyPort
            {
                get { return _proxyPort; }
                set { _proxyPort = value; }
            }

            private static string _ID;

            public static string ID
            {
                get { return _ID; }
                set { _ID = value; }
            }

            /// <summary>
            /// 0 makes LoadAppLogoImage use the built-in logo.
            /// </summary>
            static int _logoImageID = 0;
            /// <summary>
            /// Gets or sets the LogoImageID.
            /// </summary>
            public static int LogoImageID
            {
                get { return _logoImageID; }
                set { _logoImageID = value; }
            }

            private static bool _showWorkFlowHistory;
            /// <summary>
            /// Gets or sets IsShowWorkflowHistoryEnable bit
            /// </summary>
            public static bool IsShowWorkflowHistoryEnable
            {
                get { return _showWorkFlowHistory; }
                set
                {
                    if (value != _showWorkFlowHistory)
                    {
                        _showWorkFlowHistory = value;
                    }
                }
            }


            private static bool _allowAdminEdit;
            /// <summary>
            /// Gets or sets AllowAdminEdit bit
            /// </summary>
            public static bool AllowAdminEdit
            {
                get { return _allowAdminEdit; }
                set
                {
                    if (value != _allowAdminEdit)
                    {
                        _allowAdminEdit = value;
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
