/*
 * Shows a list of sync requests as rows and runs them on background workers, setting each row's
 * image as its request succeeds or fails. The caller fills SyncRequests and calls Sync, which
 * builds one row per request in list order, so a row index equals its request index. When the
 * first request is USER, a verification worker sends it alone, and only a successful verification
 * starts the second worker over the rest of the list. Otherwise the second worker runs the whole
 * list. Failures switch the view to the incomplete state, and the outcome goes out through the
 * bubbling SyncProgressCompleted routed event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Canvas.Extensions;
using Canvas.CommonLibrary;
using Canvas.Common.Enumeration;
using Canvas.MessageServices;
using Canvas.BusinessLayer.Services;
using Canvas.Common.Model;
using Canvas.ViewModel;

namespace Canvas.UserControls
{
    public partial class ucSynchronizeProgress : UserControl
    {
        #region Data Members       
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        /// <summary>
        /// Working copy of SyncRequests that GetRequestHeadings and the workers read; Sync copies
        /// it from the public field again on every run.
        /// </summary>
        ArrayList _alSyncRequests;
        /// <summary>
        /// Status of the latest UcSynchronize call, written from worker threads and exposed through
        /// SyncStatus.
        /// </summary>
        SYNC_STATUS _eSyncStatus;
        /// <summary>
        /// The SyncRequest objects to run, filled by the caller before Sync; order matters because
        /// index 0 decides whether the user verification step runs first.
        /// </summary>
        public ArrayList SyncRequests;
        /// <summary>
        /// Set by the verification worker from Helper.GetCloudAnimation when its work starts.
        /// </summary>
        public string imgSourceAnimation { get; set; }
        /// <summary>
        /// When true, a successful run skips reloading the app logo image.
        /// </summary>
        public bool isSyncSilent { get; set; }
        #endregion
        #region Constructor
        public ucSynchronizeProgress()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Synchronize_Loaded);
            // SyncRequests is still null while the constructor runs, so Sync has to copy it again.
            _alSyncRequests = SyncRequests;
            // The control handles its own ProgressUpdated event, which is raised after a
            // successful run of the request list.
            AddHandler(SyncProgressUpdatedEvent, new RoutedEventHandler(ItemUpdated));
        }

        /// <summary>
        /// Created again by each Sync call, and started a second time by the completion handler to
        /// send the password reset request.
        /// </summary>
        BackgroundWorker BWTForUserVerification;
        /// <summary>
        /// Runs every request after the login step, or the whole list when there is no login step.
        /// </summary>
        BackgroundWorker BWTForOtherRequests;


        /// <summary>
        /// Rows bound to the list view, one per request in request order; the workers index this
        /// list with the request index.
        /// </summary>
        ObservableCollection<UISynchronizeModel> lstUISynchronizeModel;

        /// <summary>This method called to start sync process</summary>
        public void Sync()
        {
            try
            {
                _alSyncRequests = SyncRequests;
                lstUISynchronizeModel = new ObservableCollection<UISynchronizeModel>();
                if (_alSyncRequests != null && _alSyncRequests.Count > 0)
                {
                    GetRequestHeadings();
                }

                listViewTasksInProgresss.ItemsSource = lstUISynchronizeModel;
                BWTForUserVerification = new BackgroundWorker();
                BWTForUserVerification.DoWork += new DoWorkEventHandler(BGWUserVerification_DoWork);
                BWTForUserVerification.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BGWVerification_RunWorkerCompleted);
                BWTForUserVerification.WorkerSupportsCancellation = true;

                ArrayList alUserVerification = new ArrayList();

                // With no requests nothing is started, and SyncProgressCompleted is not raised.
                if (_alSyncRequests.Count > 0)
                {
                    // A USER request first means the login must pass before anything else runs.
                    // The worker gets that request followed by the verification marker, which
                    // BGWUserVerification_DoWork reads and removes.
                    if (((SyncRequest)_alSyncRequests[0]).Type == REQUEST_TYPE.USER)
                    {
                        lstUISynchronizeModel[0].IsVisible = Visibility.Visible;
                        alUserVerification.Add(_alSyncRequests[0]);
                        alUserVerification.Add(AppSettings.USER_PWD_VERIFICATION);
                        BWTForUserVerification.RunWorkerAsync(alUserVerification);
                    }
                    else
                    {
                        // Without a login step every request goes straight to the second worker,
                        // which then starts at index 0.
                        BWTForOtherRequests = new BackgroundWorker();
                        BWTForOtherRequests.WorkerSupportsCancellation = true;
                        BWTForOtherRequests.DoWork += new DoWorkEventHandler(BGWOtherTasks_DoWork);
                        BWTForOtherRequests.RunWorkerCompleted += new RunWorkerCompletedEventHandler(oBackgroundWorkerForOtherTasks_RunWorkerCompleted);
                        BWTForOtherRequests.RunWorkerAsync(_alSyncRequests);
                        BWTForOtherRequests.WorkerSupportsCancellation = true;

                    }
                }
            }
            catch (Exception ex)
            {
                Common.Logging.LogException("Synchronize", "Synchronize_Loaded", ex);
            }
        }

        /// <summary>
        /// StartProcess, VerifySSO and UpdateIndividualPlan hand this control to UI_Common. The
        /// last two set IsRefreshCall first, so BGWOtherTasks_DoWork starts at index 0 even when
        /// the list begins with a USER request.
        /// </summary>
        public void StartProcess()
        {
           
            UI_Common.SyncClient(this);
        }

        public void VerifySSO()
        {
            IsRefreshCall = true;
            UI_Common.VerifySSO(this);
        }

        public void UpdateIndividualPlan()
        {
            IsRefreshCall = true;
            UI_Common.UpdateIndividualPlan(this);
        }
        #endregion
        #region Events Handlers
        private void Synchronize_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BGWUserVerification_DoWork(object sender, DoWorkEventArgs e)
        {
            imgSourceAnimation = Helper.GetCloudAnimation();
            ArrayList alUserVerification = e.Argument as ArrayList;
            if (alUserVerification != null && alUserVerification.Count > 0)
            {
                // Index 1 holds the marker added by Sync or by the reset branch of the completion
                // handler; comparing it with USER_PWD_RESET tells which of the two calls this is.
                bool isUpdatePassword = alUserVerification[1].ToString() == AppSettings.USER_PWD_RESET;
                // The marker is removed so UcSynchronize receives only the request itself.
                alUserVerification.RemoveAt(1);
                try
                {
                    lstUISynchronizeModel[0].ImageSource = Helper.GetLoaderImage();
                        
                    // The list is passed by ref, so UcSynchronize may change it; the status is
                    // also kept in _eSyncStatus for SyncStatus.
                    _eSyncStatus = AppFunctions.Sync.UcSynchronize(ref alUserVerification,this);
                    if (isUpdatePassword)
                    {
                        // Status and marker travel as one string, the enum member name, then ';',
                        // then the marker, for example "_RESET_PASSWORD;" followed by the
                        // verification marker.
                        e.Result = _eSyncStatus + ";" + AppSettings.USER_PWD_RESET;
                    }
                    else
                    {
                        e.Result = _eSyncStatus + ";" + AppSettings.USER_PWD_VERIFICATION;
                    }

                }
                catch (Exception ex)
                {
                    Common.Logging.LogException("Synchronize", "BGWUserVerification_DoWork", ex);
                    // A call that throws reports ERROR, which the completion handler shows as a
                    // failed sync.
                    e.Result = SYNC_STATUS.ERROR + ";" + (isUpdatePassword ? AppSettings.USER_PWD_RESET : AppSettings.USER_PWD_VERIFICATION);
                }
                
            }
        }

        private void BGWVerification_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker's string is split into the status name at [0] and the marker at [1]; the
            // branches below compare the status by enum member name.
            string[] url = e.Result.ToString().Split(';');
            try
            {
                if (url != null && url.Length > 0)
                {
                    // The paywall flag is cleared on every completion and set again only by the
                    // paywall branch.
                    AppEnvironment.IsSyncFailedDueToFreemium = false;
                    string response = url[0];
                    string strVerificationType = url[1];
                    // Only a successful login verification goes on. After a reset request, even a
                    // _SUCCESS reply fails this test and ends in the last branch, which marks the
                    // sync failed.
                    if (response.Equals(SYNC_STATUS._SUCCESS.ToString()) && strVerificationType.Equals(AppSettings.USER_PWD_VERIFICATION))
                    {
                        CommonLibrary.AppConfiguration.SaveUserResponse();
                        
                        // The user details, the row image and the second worker are all handled on
                        // the UI thread. The second worker gets the full list and skips index 0
                        // itself.
                        Dispatcher.Invoke(new Action(delegate
                        {
                            UpdateUserDetails();
                            lstUISynchronizeModel[0].ImageSource = Helper.GetSuccessImage();
                        
                        BWTForOtherRequests = new BackgroundWorker();
                        BWTForOtherRequests.WorkerSupportsCancellation = true;
                        BWTForOtherRequests.DoWork += new DoWorkEventHandler(BGWOtherTasks_DoWork);
                        BWTForOtherRequests.RunWorkerCompleted += new RunWorkerCompletedEventHandler(oBackgroundWorkerForOtherTasks_RunWorkerCompleted);
                        BWTForOtherRequests.RunWorkerAsync(_alSyncRequests);

                        }));
                    }
                        else if (response.Equals(SYNC_STATUS._RESET_PASSWORD.ToString()))
                    {
                        // Row 0 is reused to show the reset step. The verification worker runs
                        // again with a RESET request and the reset marker, so this handler runs
                        // once more for its result.
                        lstUISynchronizeModel[0].ImageSource = Helper.GetLoaderImage();
                        lstUISynchronizeModel[0].TaskName = "Sending reset link to your Email ID...";
                        ArrayList alUserResetVerification = new ArrayList();
                        AppEnvironment.User.ResetEmailID = AppEnvironment.User.Username;
                        alUserResetVerification.Add(AppFunctions.Sync.CreateReq(REQUEST_TYPE.RESET, null));
                        alUserResetVerification.Add(AppSettings.USER_PWD_RESET);
                        BWTForUserVerification.RunWorkerAsync(alUserResetVerification);
                    }
                    else if (response.Equals(SYNC_STATUS._SUCCESS_CLOUD_DOWN.ToString()))
                    {
                        // When the cloud is down at login, the error is shown, the view goes to
                        // the failed state, and SSO is set to SSO_CANVAS before the false
                        // completion event.
                        ShowErrorMessage();
                        AppEnvironment.IsSyncSuccess = false;
                        lstUISynchronizeModel[0].ImageSource = Helper.GetFailedImage();
                        SetSyncFailedState(true);
                        CanvasSSO.SetSSO(CanvasSSO.SSO_CANVAS);
                        RaiseEvent(new SyncEventArgs(SyncProgressCompletedEvent, false));
                    }
                    else if (response.Equals(SYNC_STATUS._FAIL_BECAUSE_PAYWALL.ToString()))
                    {
                        // A paywall refusal shows no message box here; only the freemium flag
                        // records why the sync failed.
                        AppEnvironment.IsSyncFailedDueToFreemium = true;
                        AppEnvironment.IsSyncSuccess = false;
                        lstUISynchronizeModel[0].ImageSource = Helper.GetFailedImage();
                        SetSyncFailedState(true);

                        RaiseEvent(new SyncEventArgs(SyncProgressCompletedEvent, false));
                    }
                    else
                    {
                        // For any other status, a server message is shown if there is one.
                        // Otherwise SyncErrorMessage gets "ShowValidationError" only when it is
                        // still empty, and any text already there is kept.
                        if (UI_Common.ServeMessage != null)
                        {
                            ShowErrorMessage();
                        }
                        else if (AppEnvironment.SyncErrorMessage == "")
                        {
                            AppEnvironment.SyncErrorMessage = "ShowValidationError";
                        }
                        
                        AppEnvironment.IsSyncSuccess = false;
                        lstUISynchronizeModel[0].ImageSource = Helper.GetFailedImage();
                        SetSyncFailedState(true);
                        RaiseEvent(new SyncEventArgs(SyncProgressCompletedEvent, false));

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and no SyncProgressCompletedEvent is raised for
                // this run.
                Common.Logging.LogException("Synchronize", "BWTForUserVerification_RunWorkerCompleted", ex);
            }
            
        }

        /// <summary>
        /// Saves the current user name and the trimmed, encrypted current password in settings.
        /// Only when Save returns -1 or less are the current credentials copied into the app's user
        /// fields and environment user name.
        /// </summary>
        private static void UpdateUserDetails()
        {
            Hashtable hashTableLogin = new Hashtable();
            hashTableLogin.Add("USERNAME", AppEnvironment.User.CurrentUser);
            hashTableLogin.Add("PASSWORD", Helper.Encryption.Encrypt(AppEnvironment.User.CurrentPassword.Trim(), "<password-encryption-key>"));
            Canvas.BusinessLayer.Model.VMSettings settings = new BusinessLayer.Model.VMSettings();
            int result = settings.Save(hashTableLogin);
            if (result <= -1)
            {
                AppEnvironment.User.Username = AppEnvironment.User.CurrentUser;
                AppEnvironment.User.Password = AppEnvironment.User.CurrentPassword;
                Common.Common.AppEnv.UserName = AppEnvironment.User.CurrentUser;
            }
        }

        /// <summary>
        /// Shows the server's title and text when UI_Common.ServeMessage is set, index 0 being the
        /// title and index 1 the text, and otherwise a generic text. The server text is also kept
        /// in SyncErrorMessage.
        /// </summary>
        private void ShowErrorMessage()
        {
            string messageTitle = "Sync Incomplete";
            string message = "An error occurred processing your submission, please try again.";
            if (UI_Common.ServeMessage != null)
            {
                messageTitle = UI_Common.ServeMessage[0];
                message = UI_Common.ServeMessage[1];
                AppEnvironment.SyncErrorMessage = UI_Common.ServeMessage[1];
            }
            MessageService.ShowMessage(messageTitle, message,
                         ExMsgStyling.Default, null, MessageBoxSize.Medium, null);
            // Cleared after showing, so a later failure does not show the same server message
            // again.
            UI_Common.ServeMessage = null;
        }


        /// <summary>
        /// Status of the latest UcSynchronize call from either worker.
        /// </summary>
        public SYNC_STATUS SyncStatus
        {
            get { return _eSyncStatus; }
        }

        /// <summary>
        /// When true, the request list has no login step in front, so BGWOtherTasks_DoWork starts
        /// at index 0.
        /// </summary>
        public bool IsRefreshCall { get; set; }

        private void oBackgroundWorkerForOtherTasks_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The DoWork handler sets false also when it throws, so a failure always raises the
            // completion event.
            if (e != null && e.Result != null)            
            {
                Dispatcher.Invoke(new Action(() =>
                {

                // Success sets the just-synced and uploaded flags, then raises
                // SyncProgressCompleted with true, followed by ProgressUpdated.
                if (e.Result.Equals(true))
                {
                    AppEnvironment.IsJustSynced = true;
                    AppEnvironment.IsSubmUploadedOrCompleted = true;
                    RaiseEvent(new SyncEventArgs(SyncProgressCompletedEvent, true));
                    RaiseEvent(new RoutedEventArgs(SyncProgressUpdatedEvent));
                    
                    // Each notice text is copied and cleared before its message box opens, so each
                    // notice appears once.
                    if (AppEnvironment.SubmissionsReceived != null)
                    {
                        string submissionReceived = AppEnvironment.SubmissionsReceived.ToString();
                        AppEnvironment.SubmissionsReceived = null;
                        MessageService.ShowMessage("Notification Message", submissionReceived, ExMsgStyling.Default, null, MessageBoxSize.Medium, null);
                    }
                    if (AppEnvironment.SubmissionsRemoved != null)
                    {
                        string submissionRemoved = AppEnvironment.SubmissionsRemoved.ToString();
                        AppEnvironment.SubmissionsRemoved = null;
                        MessageService.ShowMessage("Notification Message", submissionRemoved, ExMsgStyling.Default, null, MessageBoxSize.Medium, null);
                    }
                    // The complete-submission count on the main window is refreshed from
                    // ResponseManager after every successful run.
                    AppEnvironment.GetMainWindow.SetCompleteSubmissionCount = ResponseManager.GetResponeseCount(RESPONSE_STATUS.Complete);
                    if (!isSyncSilent)
                    {
                        AppEnvironment.LoadAppLogoImage();
                    }
                }
                else
                {
                    // Only the message and the false completion event are added here; the DoWork
                    // handler sets the failed row and view when a request returns a failing
                    // status.
                    ShowErrorMessage();
                    RaiseEvent(new SyncEventArgs(SyncProgressCompletedEvent, false));
                }
                }));
            }
        }

        /// <summary>
        /// Writes the time from Helper.GetLastLoginTime under the LAST_LOGIN key through
        /// VMSettings.UpdateConfiguration.
        /// </summary>
        private void UpdateLoginTime()
        {
            Hashtable htConfiguration = new Hashtable();
            htConfiguration.Add("LAST_LOGIN", Helper.GetLastLoginTime());
            Canvas.BusinessLayer.Model.VMSettings.UpdateConfiguration(htConfiguration);
        }

        /// <summary>
        /// Index 0 of the request list is skipped when it is the USER request, because Sync() already
        /// sent it through the user verification worker. A refresh call, or a list with any other
        /// first request, has no login step in front, so it starts at 0. Example: with requests
        /// [USER, FORM, DB] the loop runs indices 1 and 2.
        /// </summary>
        private void BGWOtherTasks_DoWork(object sender, DoWorkEventArgs e)
        {
            int counter = 1;            
            if (IsRefreshCall || ((SyncRequest)((ArrayList)e.Argument)[0]).Type != REQUEST_TYPE.USER)
            {
                counter = 0;
            }
            try
            {
                ArrayList alOtherSyncTasks = e.Argument as ArrayList;                
                // One request is added on each pass, and this same list goes by ref into
                // UcSynchronize, which may change it between passes.
                ArrayList alPerformTask = new ArrayList();
                if (alOtherSyncTasks.Count > 0)
                {
                    while (counter < alOtherSyncTasks.Count)
                    {
                        alPerformTask.Add(alOtherSyncTasks[counter]);
                        // A row becomes visible just before its request is sent, so rows appear
                        // one at a time as the loop reaches them.
                        lstUISynchronizeModel[counter].IsVisible = Visibility.Visible;

                        // Invoke waits for the UI thread, so the lambda reads counter before this
                        // pass changes it.
                        Dispatcher.Invoke(new Action(delegate { Extensions.ScrollIntoView(listViewTasksInProgresss, counter); }));

                        _eSyncStatus = AppFunctions.Sync.UcSynchronize(ref alPerformTask, this);
                        if (_eSyncStatus.Equals(SYNC_STATUS._SUCCESS))
                        {
                            // The dispatches just received are still DISPATCH here;
                            // UPDATE_DISPATCH_STATUS makes them NEW later in the same sync.
                            if (CheckForResuqstType((SyncRequest)alOtherSyncTasks[counter], REQUEST_TYPE.GET_DISPATCH_ITEM))
                            {
                                Helper.CheckNewForDispatches();
                            }
                            // Only success, or the tolerated database failure below, advances
                            // counter; any other status leaves the loop through break.
                            lstUISynchronizeModel[counter].ImageSource = Helper.GetSuccessImage();
                            counter++;
                        }
                        else if (_eSyncStatus != SYNC_STATUS._SUCCESS && AppEnvironment.IsSendDB && CheckForResuqstType((SyncRequest)alOtherSyncTasks[counter], REQUEST_TYPE.DBSendRequest))
                        {
                            // When IsSendDB is set, a failed database send is tolerated. The item
                            // at index 0 of the pass list is removed, the row shows success and
                            // the loop goes on, leaving only a log entry.
                            alPerformTask.RemoveAt(0);
                            lstUISynchronizeModel[counter].ImageSource = Helper.GetSuccessImage();
                            counter++;
                            Common.Logging.LogMessage("ucSynchronizeProgress.cs", string.Empty, "Send database upload failed. Continuing sync request", Common.ApplicationEnums.LOG_LEVEL.Error);
                        }
                        else
                        {
                            // Any other status stops the loop, and a cloud-down status also
                            // disables SSO.
                            if (_eSyncStatus.Equals(SYNC_STATUS._SUCCESS_CLOUD_DOWN))
                            {
                                CanvasSSO.SetSSO(CanvasSSO.SSO_DISABLED);
                            }
                            // The screens offer the plan panel after a request refused for the plan.
                            AppEnvironment.IsSyncFailedDueToFreemium = _eSyncStatus.Equals(SYNC_STATUS._FAIL_BECAUSE_PAYWALL);
                            e.Result = false;
                            lstUISynchronizeModel[counter].ImageSource = Helper.GetFailedImage();
                            SetSyncFailedState(true);



                            // CancelAsync only sets CancellationPending. Because e.Cancel stays
                            // false, the completion handler can still read the false Result.
                            BWTForOtherRequests.CancelAsync();
                            break;
                        }
                    }
                }
                // When all requests passed, counter equals Count, so the row at Count - 1 gets the
                // success image and the result is true. For example, three requests end with
                // counter 3 and row 2 marked.
                if (counter >= alOtherSyncTasks.Count)
                {
                    lstUISynchronizeModel[counter - 1].ImageSource = Helper.GetSuccessImage();                   
                    e.Result = true;
                }
            }
            catch (Exception ex)
            {
                Common.Logging.LogException("Synchronize.Xaml.cs", "BWTForOtherTasks_DoWork", ex);
                // The completion handler shows the failure and raises the completion event.
                e.Result = false;
            }
        }



        /// <summary>
        /// Queues the change with BeginInvoke, so a worker thread calling it does not wait. True
        /// shows the incomplete message and inner grid and re-enables the main window tabs; false
        /// restores the syncing look.
        /// </summary>
        private void SetSyncFailedState(bool isFailed)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {

                if (isFailed)
                {
                    grdInner.Visibility = Visibility.Visible;
                    lblSyncMsg.Text = "Sync Incomplete";
                    lblSyncMsg.Foreground = Helper.GetBrushColorByHexCode("#E61D00");
                    imgSyncProgess.Visibility = Visibility.Hidden;

                    AppEnvironment.GetMainWindow.SetTabsEnableDisable(true, "");
                  
                }
                else
                {

                    imgSyncProgess.Visibility = Visibility.Visible;
                    grdInner.Visibility = Visibility.Hidden;
                    lblSyncMsg.Text = "Syncing";
                    lblSyncMsg.Foreground = Helper.GetBrushColorByHexCode("#039DE7");
                    
                }
            }
               ));

           
        }


        /// <summary>
        /// Compares the enum values by their names as strings, so it is true when both have the
        /// same member name.
        /// </summary>
        private static bool CheckForResuqstType(SyncRequest request, REQUEST_TYPE requestType)
        {
            return (request.Type.ToString() == requestType.ToString());
        }
        #endregion

        #region Protected Methods

        #region Get Request Headings
        /// <summary>
        /// Adds one hidden row per request, holding that request's heading, a loader image and its
        /// type, in list order, so row i belongs to request i.
        /// </summary>
        private void GetRequestHeadings()
        {
           
            for (int i = 0; i < _alSyncRequests.Count; i++)
            {

                lstUISynchronizeModel.Add(new UISynchronizeModel()
                                    {
                                        TaskName = Helper.GetRequestHeading(((SyncRequest)_alSyncRequests[i]).Type),
                                        IsVisible = Visibility.Hidden,
                                        ImageSource = Helper.GetLoaderImage(),
                                        TaskToProcess = ((SyncRequest)_alSyncRequests[i]).Type
                                    }
                                  );


            }
        }
        #endregion

        #endregion



        #region Routed Events



        /// <summary>
        /// Bubbling event registered as ProgressCompleted, raised with a SyncEventArgs built with
        /// true after a successful run and false after a failure; SyncProgressCompleted below is
        /// its CLR wrapper.
        /// </summary>
        public static RoutedEvent SyncProgressCompletedEvent =
        EventManager.RegisterRoutedEvent("ProgressCompleted", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(ucSynchronizeProgress));

        public event RoutedEventHandler SyncProgressCompleted
        {
            add { AddHandler(SyncProgressCompletedEvent, value); }
            remove { RemoveHandler(SyncProgressCompletedEvent, value); }
        }

        #endregion


        public void StartSubmissionHist()
        {
            UI_SubmissionHistory.GetSubmitHistory(this);
        }


        public void GetSubmissionForEdit()
        {
            UI_SubmissionHistory.GetSubmissionForEdit(this);
        }


        public void StartWorkflowHistory()
        {
            UI_WorkflowHistory.GetWorkflowHistorySyncRequest(this);
        }

        public bool SyncSubmission()
        {
            // The upload runs in the background: the return value is true unless starting it failed,
            // and the sync's result comes with SyncProgressCompleted.
            return FormManager.UploadResponses(this, AppEnvironment.ReStartApp);
        }


        #region Routed Event for List Item Updated

        /// <summary>
        /// Raised after a successful run of the request list; the constructor handles it with
        /// ItemUpdated, and it has no CLR event wrapper.
        /// </summary>
        public static RoutedEvent SyncProgressUpdatedEvent =
        EventManager.RegisterRoutedEvent("ProgressUpdated", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(ucSynchronizeProgress));


        private void ItemUpdated(object sender, RoutedEventArgs e)
        {
            UISynchronizeModel lastRow = lstUISynchronizeModel[lstUISynchronizeModel.Count - 1];

            foreach (UISynchronizeModel row in lstUISynchronizeModel)
            {
                string path = row.ImageSource;
            }
        }

        #endregion



        /// <summary>
        /// Resubmit brings back the syncing look and runs Sync again with the same SyncRequests,
        /// which rebuilds every row and starts over from the first request.
        /// </summary>
        private void btnResubmit_Click_1(object sender, RoutedEventArgs e)
        {
            SetSyncFailedState(false);
            Sync();
        }

        public void SubmitFeedback()
        {
            FeedbackCapability.SubmitFeedbackCapability(this);
        }
    }
}
