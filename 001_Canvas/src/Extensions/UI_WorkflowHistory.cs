/*
 * Keeps the workflow history in static state and turns server workflow data into VMWorkflowHistory
 * rows. GetWorkflowHistorySyncRequest queues the request batch. ParseWorkFlowResponse then stores
 * the page counters, records each workflow in a GUID dictionary and adds one row per workflow,
 * built from its latest handoff. LoadWorkflowHistory adds rows from the current page onward to an
 * ObservableCollection, and GetWorkflowForGUID finds a stored workflow again by GUID. Parsing only
 * appends, so ClearCollections must run before a fresh load to reset the list, the dictionary and
 * the page counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.Common.Enumeration;
using System.Data;
using Canvas.ViewModel ;
using Canvas.UserControls;

namespace Canvas.Extensions
{
    public class UI_WorkflowHistory
    {
        #region Workflow variables

        /// <summary>
        /// Label prefixes chosen in PrepareWorkflowViewData, depending on whether the handoff is
        /// assigned to the current user.
        /// </summary>
        public const string ASSIGNED_TO = "Assigned to: ";
        public const string FROM = "From: ";

        /// <summary>
        /// handle the paging
        /// </summary>
        private static int _workflowHistoryCurrentPage;

        /// <summary>
        /// handle the paging
        /// </summary>
        private static int _workflowHistoryTotalPages;

        private static WorkflowHistory WorkflowHistoryData = null;
        public static int WorkflowHistoryCurrentPage
        {
            get { return _workflowHistoryCurrentPage; }
            set { _workflowHistoryCurrentPage = value; }
        }
        public static int WorkflowHistoryTotalPages
        {
            get { return _workflowHistoryTotalPages; }
            set { _workflowHistoryTotalPages = value; }
        }

        public static bool IsWorkflowEditClick { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Rows built by ParseWorkFlowResponse, accumulated across parsed pages until
        /// ClearCollections empties them.
        /// </summary>
        public static List<VMWorkflowHistory> WorkflowHistoryList = new List<VMWorkflowHistory>();
        /// <summary>
        /// GUIDs read by GetAllAssignedHandoffs. ClearCollections does not reset this list.
        /// </summary>
        public static List<string> AllAssignedHandOffs = new List<string>();
        /// <summary>
        /// Keyed by workflow GUID. The first workflow stored for a GUID is kept, and later
        /// duplicates are ignored.
        /// </summary>
        public static Dictionary<string, Workflow> WorkflowCollectionAgainstGUIDForAllPages
           = new Dictionary<string, Workflow>();

        public static string UserName
        {
            // FirstName and LastName joined by one space. PrepareWorkflowViewData compares this
            // string to Handoff.AssignedTo by exact, case-sensitive equality.
            get { return string.Format("{0} {1}", CommonLibrary.AppEnvironment.User.FirstName, CommonLibrary.AppEnvironment.User.LastName); }
        }

        #endregion

        #region Methods

        

            /// <summary>
            /// Sets the current page back to 1 and the total to 0, so paging in LoadWorkflowHistory
            /// restarts at index 0.
            /// </summary>
            public static void ClearCollections()
            {
                WorkflowHistoryTotalPages = 0;
                WorkflowHistoryCurrentPage = 1;
                WorkflowHistoryList.Clear();
                WorkflowCollectionAgainstGUIDForAllPages.Clear();
            }

            public static void  GetWorkflowHistorySyncRequest(UserControls.ucSynchronizeProgress ucSync)
            {

                ArrayList req = new ArrayList();

                req.Add(Sync.CreateReq(REQUEST_TYPE.COLLECTION_TIMESTAMP));

                req.Add(Sync.CreateReq(REQUEST_TYPE.WORKFLOW_HISTORY));

                Sync.SyncRequest(req, false, ucSync);

            }


            /// <summary>
            /// Loads the GUIDs of all assigned handoffs and returns their count
            /// </summary>
            /// <returns></returns>
            public static int GetAllAssignedHandoffs()
            {
                // Cleared first, so the returned count reflects only the latest query.
                AllAssignedHandOffs.Clear();
                DataTable dt = ResponseManager.GetAllAssignedHandOffs();
                // A null or empty table leaves the list empty, and the method returns 0.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only rows whose ResponseMasterGUID is not null are added.
                        if (dr["ResponseMasterGUID"] != null)
                        {
                            AllAssignedHandOffs.Add(dr["ResponseMasterGUID"].ToString());
                        }
                    }
                }
                return AllAssignedHandOffs.Count;
            }

            public static ObservableCollection<VMWorkflowHistory> LoadWorkflowHistory(ObservableCollection<VMWorkflowHistory> workflowHistoryData = null)
            {
                if (workflowHistoryData == null)
                {
                    workflowHistoryData = new ObservableCollection<VMWorkflowHistory>();
                }
                // Uses the same 25-per-page start as submissions and runs to the end of the list.
                // On page 2 it begins at index 25.
                for (int i = ((WorkflowHistoryCurrentPage - 1) * 25); i < WorkflowHistoryList.Count; i++)
                {
                    VMWorkflowHistory data = WorkflowHistoryList[i];

                    workflowHistoryData.Add(data);

                }

                return workflowHistoryData;
            }
            /// <summary>
            /// Each workflow contains list of handoffs. So this will assume/find the latest submited handoff and based on it
            /// will find that a user is able to submit this handoff or not. Then prepare workflow
            /// viewmodel and load in the global collection
            /// </summary>
            /// <param name="workflowHistory"></param>
            public static void ParseWorkFlowResponse(WorkflowHistory workflowHistory)
            {
                // A null response, or one without workflows, leaves every field untouched,
                // including the page counters.
                if (workflowHistory != null
                 && workflowHistory.ListOfWorkflows != null
                 && workflowHistory.ListOfWorkflows.Count > 0)
                {
                    WorkflowHistoryData = workflowHistory;
                    _workflowHistoryCurrentPage = workflowHistory.CurrentPage;
                    _workflowHistoryTotalPages = workflowHistory.TotalPages;

                    workflowHistory.ListOfWorkflows.ForEach(workflow =>
                    {
                        #region Adding each workflow in dictionary
                        // Every workflow is recorded for GUID lookup, including workflows with no
                        // handoffs.
                        AddToWorkflowDataAgainstGUIDForAllPages(workflow.GUID, workflow);
                        #endregion

                        // Workflows without handoffs get no row in the list.
                        if (workflow.Handoffs != null
                         && workflow.Handoffs.Count > 0)
                        {
                            // Picks the handoff with the largest SubmittedDate timestamp. With
                            // dates 100, 300 and 200, the one at 300 is chosen. On a tie, the
                            // stable sort keeps the earlier handoff in the list.
                            var latestHandoff = workflow.Handoffs.OrderByDescending(x => x.SubmittedDate).First();

                            VMWorkflowHistory vmWorkflowHistoryData =
                                PrepareWorkflowViewData(latestHandoff, workflow, false);

                            WorkflowHistoryList.Add(vmWorkflowHistoryData);
                        }

                    });
                }
            }
            public static VMWorkflowHistory PrepareWorkflowViewData(Handoff handoff, Workflow workflow, bool isPreparingForShowTheFlowUI)
            {
                VMWorkflowHistory vmWorkflowHistory = new VMWorkflowHistory();
                vmWorkflowHistory.HandoffName = handoff.Name;
                vmWorkflowHistory.RejectedTo = handoff.AssignedTo;
                vmWorkflowHistory.RejectedNote = handoff.WorkflowRejectionNote;
                if (!isPreparingForShowTheFlowUI)
                {
                    // If the handoff is assigned to the current user, the row shows "From: " with
                    // the workflow's LastWorkflowUser. Otherwise it shows "Assigned to: " with the
                    // assignee.
                    vmWorkflowHistory.AssignedToORFromText = handoff.AssignedTo == UserName ? FROM : ASSIGNED_TO;
                    vmWorkflowHistory.AssignedToORLastWorkflowUserValue = handoff.AssignedTo == UserName ? workflow.LastWorkflowUser
                                                                                                         : handoff.AssignedTo;
                }
                else
                {
                    // In the flow view every handoff is labelled with its assignee, whoever the
                    // current user is.
                    vmWorkflowHistory.AssignedToORFromText = ASSIGNED_TO;
                    vmWorkflowHistory.AssignedToORLastWorkflowUserValue = handoff.AssignedTo;
                }

                vmWorkflowHistory.ID = handoff.id;
                vmWorkflowHistory.IsRejected = IsRejected(handoff.Rejected);
                // Unix timestamps are converted to dates, then formatted as text with the
                // application's WhenFormat.
                vmWorkflowHistory.AssignedDate = UI_Common.GetTimeLabel(Common.Helpers.ConvertFromUnixTimestamp(handoff.AssignedDate).ToString(), CommonLibrary.AppEnvironment.WhenFormat);
                vmWorkflowHistory.SubmittedDate = UI_Common.GetTimeLabel(Common.Helpers.ConvertFromUnixTimestamp(handoff.SubmittedDate).ToString(), CommonLibrary.AppEnvironment.WhenFormat);
                vmWorkflowHistory.AssignedToInitial = handoff.AssignedToInitials;
                // Looks up the form image and falls back to the default icon when none is found.
                vmWorkflowHistory.Applogo = Helper.GetAppImage(workflow.FormID) == null ? CommonLibrary.AppEnvironment.AppDefaultIconSource : Helper.GetAppImage(workflow.FormID);
                vmWorkflowHistory.AppName = workflow.FormName;
                vmWorkflowHistory.CompletedBy = workflow.CompletedBy;
                // A workflow counts as completed only when CompletedBy has non-whitespace text.
                vmWorkflowHistory.IsCompleted = !string.IsNullOrWhiteSpace(workflow.CompletedBy);
                vmWorkflowHistory.CompletedDateTime = UI_Common.GetTimeLabel(Common.Helpers.ConvertFromUnixTimestamp(workflow.CompletedDate).ToString(), CommonLibrary.AppEnvironment.WhenFormat);
                vmWorkflowHistory.GUID = workflow.GUID;
                vmWorkflowHistory.Name = workflow.Name;
                vmWorkflowHistory.Num = workflow.Num;
                vmWorkflowHistory.FormID = workflow.FormID;
                vmWorkflowHistory.Version = workflow.Version;
                vmWorkflowHistory.StartedBy = workflow.StartedBy;
                vmWorkflowHistory.StartedInitial = workflow.StartedInitial;

                return vmWorkflowHistory;

            }
            public static Workflow GetWorkflowForGUID(string GUID)
            {
                Workflow workflow;
                // When the GUID is absent, the variable keeps its default value instead of
                // throwing. A null GUID throws ArgumentNullException from the dictionary.
                WorkflowCollectionAgainstGUIDForAllPages.TryGetValue(GUID, out workflow);

                return workflow;
            }

            private static bool IsRejected(string rejected)
            {
                // Only "true" in any letter case counts as rejected. Null, blank, " true" or "yes"
                // all give false.
                if (string.IsNullOrWhiteSpace(rejected)
                    || rejected.ToUpper() != "TRUE")
                {
                    return false;
                }
                return true;
            }

            private static void AddToWorkflowDataAgainstGUIDForAllPages(string guid, Workflow workflow)
            {
                // The key check lets the same workflow be parsed again without the duplicate-key
                // exception from Add.
                if (!WorkflowCollectionAgainstGUIDForAllPages.ContainsKey(guid))
                {
                    WorkflowCollectionAgainstGUIDForAllPages.Add(guid, workflow);
                }
            }

        #endregion
    }
}
