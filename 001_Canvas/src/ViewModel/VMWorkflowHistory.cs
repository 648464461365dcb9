/*
 * Holds one workflow history entry for the Workflow tab list and the show-the-flow view. Nearly
 * all properties are plain or auto properties. Only IsShowTheFlowCompletedData raises a change
 * notification, so changes to the others after binding do not reach the view. IsWorkflowRequired
 * is computed from IsCompleted, GUID and UI_WorkflowHistory's loaded assigned handoffs. The static
 * FilterText holds the current filter for every instance, and ucWorkflow reads it to label the
 * list.
 */
using System;
using System.Windows.Media;

using Canvas.Common;

namespace Canvas.ViewModel
{
	public class VMWorkflowHistory : BaseNotifyPropertyChanged
	{
		#region Init
		public VMWorkflowHistory()
		{

		}
		#endregion

		#region Fast GUI Properties
		ImageSource _applogo;
		public ImageSource Applogo
		{
			get { return _applogo; }
			set { _applogo = value; }
		}
		/// <summary>
		/// Zero until set.
		/// </summary>
		long _formId = default(long);
		public long FormID
		{
			get { return _formId; }
			set { _formId = value; }
		}
		string _appName;
		public string AppName
		{
			get { return _appName; }
			set { _appName = value; }
		}
		string _assignedToORLastWorkflowUserValue;
		public string AssignedToORLastWorkflowUserValue
		{
			get { return _assignedToORLastWorkflowUserValue; }
			set { _assignedToORLastWorkflowUserValue = value; }
		}

		public string AssignedToORFromText
		{
			get;
			set;
		}

		public string RejectedTo
		{
			get;
			set;
		}

		public string RejectedNote
		{
			get;
			set;
		}

		string _handoffName;
		public string HandoffName
		{
			get { return _handoffName; }
			set { _handoffName = value; }
		}

		string _id;
		public string ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public bool IsCompleted
		{
			get;
			set;
		}
		string _completedBy;
		public string CompletedBy
		{
			get { return _completedBy; }
			set { _completedBy = value; }
		}

		public string CompletedDateTime
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		string _num;
		public string Num
		{
			get { return _num; }
			set { _num = value; }
		}
		string _guid;
		public string GUID
		{
			get { return _guid; }
			// Used as the row identity: it is the key checked against the assigned handoffs and
			// the payload sent when a row's flow is shown.
			set { _guid = value; }
		}

		public bool IsRejected
		{
			get;
			set;
		}
		// The user must act only on an open workflow whose GUID is among the loaded assigned
		// handoffs; GetAllAssignedHandoffs fills them. Read when the Workflow tab binds its rows.
		public bool IsWorkflowRequired
		{
			get { return !IsCompleted && Extensions.UI_WorkflowHistory.AllAssignedHandOffs.Contains(GUID); }
		}
		public string Version
		{
			get;
			set;
		}

		public string StartedBy
		{
			get;
			set;
		}

		public string StartedInitial
		{
			get;
			set;
		}

		public string AssignedToInitial
		{
			get;
			set;
		}

		public string AssignedDate
		{
			get;
			set;
		}

		public string SubmittedDate
		{
			get;
			set;
		}

		public bool IsShowTheFlowStartEntry
		{
			get;
			set;
		}

		public bool IsShowTheFlowEndEntry
		{
			get;
			set;
		}

		public bool IsShowTheFlowHandoffData
		{
			get;
			set;
		}

		bool _isShowTheFlowCompletedData;
		/// <summary>
		/// The only property here that notifies, so toggling it after binding updates the view.
		/// </summary>
		public bool IsShowTheFlowCompletedData
		{
			get
			{
				return _isShowTheFlowCompletedData;
			}
			set
			{
				_isShowTheFlowCompletedData = value;
				OnPropertyChanged("IsShowTheFlowCompletedData");
			}
		}

		public bool IsShowTheFlowRejectedData
		{
			get;
			set;
		}

		/// <summary>
		/// One value for the whole process, read by ucWorkflow.SetFilterText and compared against
		/// the filter control's assignment constants.
		/// </summary>
		public static string FilterText
		{
			get;
			set;
		}
		#endregion
	}
}
