using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Canvas.Common;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One saved, dispatched or hand-off response in the list of an app's existing submissions.
    /// </summary>
    public class SubmissionListModel
    {
        public string AppName { get; set; }

        public string AppVersion { get; set; }

        /// <summary>
        /// Pack path of the icon for the row's kind (saved, dispatch, hand-off, rejected).
        /// </summary>
        public string IconSource { get; set; }

        /// <summary>
        /// False for a dispatch scheduled after today, which cannot be opened yet.
        /// </summary>
        public bool IsTodayDispatch { get; set; } = true;

        public string ScheduleAt { get; set; }

        public DateTime ScheduleDateTime { get; set; }

        public ResponseViewModel SelectedresponseViewModel { get; set; }

        public string WhenSubmitted { get; set; }
    }

    /// <summary>
    /// A group of existing submissions of one kind.
    /// </summary>
    public class SubmissionDetailModel
    {
        public ApplicationEnums.SubmissionDetailType SubmissionType { get; set; }

        public ObservableCollection<SubmissionListModel> SubmissionListItems { get; set; }
    }

    /// <summary>
    /// One completed submission waiting for upload.
    /// </summary>
    public class PendingSubmisisonModel
    {
        /// <summary>
        /// The app's image; held as object so this assembly carries no WPF type.
        /// </summary>
        public object AppIcons { get; set; }

        public string AppName { get; set; }

        public long FormID { get; set; }

        public bool IsEditAllowed { get; set; }

        public string ResponseID { get; set; }

        public string SubmisisonTime { get; set; }

        public string SubmissionName { get; set; }

        public DateTime SubmissionTimeValue { get; set; }
    }

    /// <summary>
    /// One answered field on the review screens.
    /// </summary>
    public class ReviewContentModel
    {
        public string FieldHeading { get; set; }

        public string FieldValue { get; set; }

        public List<ResponseDataViewModel> FieldResponseData { get; set; }
    }

    /// <summary>
    /// One address in the email-others list of the completion screen.
    /// </summary>
    public class EmaiListData
    {
        public EmaiListData(string displayText)
        {
            DisplayText = displayText;
        }

        public string DisplayText { get; set; }

        /// <summary>
        /// The list control shows the item through its text.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
