/*
 * Builds sync request batches for the submission history and for editing one submission, and turns
 * the cached AppEnvironment.SubmissionList into VMSubmissionHistory rows. GetSubmitHistory and
 * GetSubmissionForEdit only queue requests through Sync.SyncRequest. LoadSubmitHistory reads
 * SubmissionList and SubmissionListCurrentPage, so both must be set before it runs. Compare orders
 * rows by name, then by version magnitude.
 */
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.Common ;
using Canvas.Common.Enumeration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using Canvas.UserControls;
using Canvas.ViewModel;
using System.Collections.ObjectModel ;



namespace Canvas.Extensions
{
    public class UI_SubmissionHistory : Common.BaseNotifyPropertyChanged, IComparer
    {

        /// <summary>
        /// Queues the collection timestamp request ahead of the submission history request in one
        /// batch, then hands both and the progress control to Sync.SyncRequest.
        /// </summary>
        public static void GetSubmitHistory(ucSynchronizeProgress ucSync)
        { 
            ArrayList req = new ArrayList() ;


            req.Add(Sync.CreateReq(REQUEST_TYPE.COLLECTION_TIMESTAMP));
            req.Add(Sync.CreateReq(REQUEST_TYPE.SUBMISSION_HISTORY));

            Sync.SyncRequest(req, false, ucSync);
        }


        /// <summary>
        /// Appends to the collection passed in, or to a new one when it is null, so a caller can
        /// grow an existing bound list rather than replace it.
        /// </summary>
        public static ObservableCollection<VMSubmissionHistory> LoadSubmitHistory(ObservableCollection<VMSubmissionHistory> submissionHistoryData = null )
        {

            if (submissionHistoryData == null)
            {
                submissionHistoryData = new ObservableCollection<VMSubmissionHistory>();
            }
            // The start index assumes 25 items per page, and the loop runs to the end of the list
            // rather than stopping after 25 items. For page 3 it starts at index 50, so a list of
            // 60 items adds the last 10.
            for (int i = ((CommonLibrary.AppEnvironment.SubmissionListCurrentPage - 1) * 25); i < CommonLibrary.AppEnvironment.SubmissionList.Count; i++)
            {
                var item = CommonLibrary.AppEnvironment.SubmissionList[i];

                // When no image is found for the form ID, the application's default icon is used.
                ImageSource AppIcon = Helper.GetAppImage(item.FormID);
                if (AppIcon == null)
                {
                    AppIcon = CommonLibrary.AppEnvironment.AppDefaultIconSource;
                }

                // An empty Name falls back to FormName, and an empty Num falls back to the
                // submission GUID as text.
                string subName = String.IsNullOrEmpty(item.Name) ? item.FormName : item.Name;
                string subNum = String.IsNullOrEmpty(item.Num) ? item.SubmGuid.ToString() : item.Num.ToString();

                submissionHistoryData.Add(new VMSubmissionHistory()
                {
                    SubmDisplayNum = subNum,
                    SubmGuid = item.SubmGuid,
                    FormID = item.FormID,
                    SubmAppName = subName,
                    SubmImagePath = AppIcon,
                    SubmAppVersion = "(version " + item.Version.ToString() + ")",
                    SubmIsSumbitted = true,
                    SubmTimeAgo = item.SubmTimeAgo,
                    CanEdit = item.CanEdit,
                    CanView = item.CanView,
                    SubmBy = item.SubmBy
                });

            }


            return  submissionHistoryData;

        }

        public int Compare(object x, object y)
        {
            // Both arguments must be VMSubmissionHistory, or the cast throws InvalidCastException.
            VMSubmissionHistory n1 = (VMSubmissionHistory)x;
            VMSubmissionHistory n2 = (VMSubmissionHistory)y;

            int retVal = 0;
            // Names are compared ignoring case, and the version decides only when the names tie.
            retVal = new CaseInsensitiveComparer().Compare(n1.Name, n2.Name);

            if (retVal == 0)
            {
                // Versions compare without their sign, so -2 against 1 compares as 2 against 1
                // and returns positive.
                var version1 = Math.Abs(n1.Version.GetInt());
                int version2 = Math.Abs(n2.Version.GetInt());
                retVal = version1.CompareTo(version2);

            }


            return retVal;
        }

    	internal static void GetSubmissionForEdit(ucSynchronizeProgress ucSync)
        {

            ArrayList req = new ArrayList();

            // Queue order is the collection timestamp first, then the app version request when it
            // is needed, then the submission data.
            req.Add(Sync.CreateReq(REQUEST_TYPE.COLLECTION_TIMESTAMP));

            //We need to refresh apps to check if current form is updated
            if (!CommonLibrary.AppEnvironment.AllForms.ContainsKey(CommonLibrary.AppEnvironment.EditSubmissionFormID))
            {
                // Runs only when EditSubmissionFormID is not yet a key of AllForms. The form ID
                // goes as a string under the "FormID" parameter.
                Dictionary<string, string> appParams = new Dictionary<string, string> { { "FormID", CommonLibrary.AppEnvironment.EditSubmissionFormID.ToString() } };
                req.Add(Sync.CreateReq(REQUEST_TYPE.APP_CACHED_VERSION, appParams));
            }

            req.Add(Sync.CreateReq(REQUEST_TYPE.SUBMISSION_DATA));

            Sync.SyncRequest(req, false, ucSync);

        }
    }
}
