/*
 * Holds one row of submission history for binding, together with search settings shared by every
 * instance. Most instance properties raise a change notification through
 * BaseNotifyPropertyChanged. CanView and CanEdit are plain and raise none. The static members for
 * dates, search text, app names, page, app ID and the all-users flag form one search state per
 * process, and clearSearchSettings resets it. CanAddNew mixes instance and shared state: editing
 * rights of the row, the application-wide HIPAA flag and the static AllUsers.
 */
using System;
using System.Windows.Media;

using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.Extensions;

namespace Canvas.ViewModel
{
	public class VMSubmissionHistory : BaseNotifyPropertyChanged
	{
		#region variables
		private string _guid = string.Empty;
		/// <summary>
		/// Starts at int.MinValue widened to long until a constructor or the setter assigns a form
		/// ID. ImageID starts the same way.
		/// </summary>
		private long _formId = int.MinValue;
		private string _formName = string.Empty;
		private string _num = string.Empty;
		private int _version;
		private string _name = string.Empty;
		private string _date;
		private long _imageID = int.MinValue;
		bool _canView;
		bool _canEdit;
		string _submAppName = string.Empty;
		string _submDisplayNum;
		string _submAppVersion = string.Empty;
		ImageSource _submImagePath;
		string _submTimeAgo = string.Empty;
		string _submBy = string.Empty;
		static string _appID;
		bool _submIsSumbitted;

		#endregion

		#region Init
		/// <summary>
		/// Fills only the identity, naming and permission fields. The Subm* display fields keep
		/// their initial values.
		/// </summary>
		public VMSubmissionHistory(string GUID, long FormID, string FormName, string Num, string Name, string Date, bool CanView, bool CanEdit)
		{
			_guid = GUID;
			_formId = FormID;
			_formName = FormName;
			_num = Num;
			_name = Name;
			_date = Date;
			_canView = CanView;
			_canEdit = CanEdit;

		}
		public VMSubmissionHistory()
		{

		}
		#endregion

		#region UI-BindingProperties
		public ImageSource SubmImagePath
		{
			get { return _submImagePath; }
			set
			{
				_submImagePath = value;
				OnPropertyChanged("SubmImagePath");
			}
		}
		public string SubmAppName
		{
			get { return _submAppName; }
			set
			{
				_submAppName = value;
				OnPropertyChanged("SubmAppName");
			}
		}
		public string SubmDisplayNum
		{
			get { return _submDisplayNum; }
			set
			{
				_submDisplayNum = value;
				OnPropertyChanged("SubmDisplayNum");
			}
		}
		public string SubmAppVersion
		{
			get { return _submAppVersion; }
			set
			{
				_submAppVersion = value;
				OnPropertyChanged("SubmAppVersion");
			}
		}

		public bool SubmIsSumbitted
		{
			get { return _submIsSumbitted; }
			set
			{
				_submIsSumbitted = value;
				OnPropertyChanged("SubmIsSumbitted");
			}
		}
		public string SubmTimeAgo
		{
			get { return _submTimeAgo; }
			set
			{
				_submTimeAgo = value;
				OnPropertyChanged("SubmTimeAgo");
			}
		}
		public string SubmBy
		{
			get { return _submBy; }
			set
			{
				_submBy = value;
				OnPropertyChanged("SubmBy");
			}
		}
		/// <summary>
		/// Shares _guid with the constructor's GUID parameter, so both paths set the same value.
		/// </summary>
		public string SubmGuid
		{
			get { return _guid; }
			set
			{
				_guid = value;
				OnPropertyChanged("SubmGuid");
			}
		}
		public long FormID
		{
			get { return _formId; }
			set
			{
				_formId = value;
				OnPropertyChanged("FormID");
			}
		}
		public string FormName
		{
			get { return _formName; }
			set
			{
				_formName = value;
				OnPropertyChanged("FormName");
			}
		}
		public string Num
		{
			get { return _num; }
			set
			{
				_num = value;
				OnPropertyChanged("Num");
			}
		}
		public int Version
		{
			get { return _version; }
			set
			{
				_version = value;
				OnPropertyChanged("Version");
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}
		#endregion

		public long ImageID
		{
			get { return _imageID; }
			set
			{
				_imageID = value;
				OnPropertyChanged("ImageID");
			}
		}


		/// <summary>
		/// FromDate, ToDate, SearchText, AppsName and Page are static and raise no notification, so
		/// setting them on any instance changes them for all.
		/// </summary>
		public static string FromDate
		{
			get { return _fromDate; }
			set { _fromDate = value; }
		}
		public static string ToDate
		{
			get { return _toDate; }
			set { _toDate = value; }
		}
		public static string SearchText
		{
			get { return _searchText; }
			set { _searchText = value; }
		}
		public static string AppsName
		{
			get { return _appsName; }
			set { _appsName = value; }
		}
		public static int Page
		{
			get { return _page; }
			set { _page = value; }
		}
		/// <summary>
		/// True only when the row is editable, HIPAA mode is off and AllUsers is false. Computed on
		/// every read, without a notification.
		/// </summary>
		public bool CanAddNew
		{
			get
			{
				return this.CanEdit
				&& !AppEnvironment.HIPAA
				&& !AllUsers;//All user not having write access 
			}
		}
		public bool CanView
		{
			get { return _canView; }
			set { _canView = value; }
		}
		public bool CanEdit
		{
			get { return _canEdit; }
			set { _canEdit = value; }
		}
		#region static-properties
		public static string AppID
		{
			get { return _appID; }
			set { _appID = value; }
		}
		static string _fromDate = null;
		static string _toDate = null;
		static string _searchText = null;
		/// <summary>
		/// Page starts at int.MinValue, and clearSearchSettings restores that same starting value.
		/// </summary>
		static int _page = int.MinValue;
		static string _appsName = null;
		static bool _allUsers = false;
		#endregion

		public static bool AllUsers
		{
			get { return _allUsers; }
			set { _allUsers = value; }
		}

		/// <summary>
		/// Resets every static search field, including AppID and AllUsers, to the values they have
		/// at startup.
		/// </summary>
		public static void clearSearchSettings()
		{
			_fromDate = null;
			_toDate = null;
			_searchText = null;
			_page = int.MinValue;
			_appsName = null;
			_appID = null;
			_allUsers = false;
		}

		/// <summary>
		/// Derived from the submitter text: false for null or empty. The setter discards whatever
		/// is assigned.
		/// </summary>
		public bool HasSubmitter
		{
			get { return !string.IsNullOrEmpty(_submBy); }
			set { }
		}

	}
}
