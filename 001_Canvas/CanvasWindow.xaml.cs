using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;
using Canvas.Extensions;
using Canvas.FieldFactory;
using Canvas.FieldFactory.Common;
using Canvas.UserControls;
using Canvas.ViewModel;
using Canvas.Views;

namespace Canvas
{
    /// <summary>
    /// The main window. It shows ucLogin while logged out and the tabs after a successful sync,
    /// and answers the routed events the screens raise for their host.
    /// </summary>
    public partial class CanvasWindow : Window
    {
        #region Data Members

        private ucLogin oUcLogin;
        private ucPendingSubmisisons oUcPending;
        private ucSubmissionHistory oUcHistory;
        private ucWorkflow oUcWorkflow;
        private ucCanvasAppViewer oUcViewer;
        private bool isTOCUpdating;
        private RoutedEventHandler freemiumCallBack;
        private ImageDownloadEventArgs freemiumArgs;
        private Action freemiumClosed;
        private DateTime lastActivity = DateTime.Now;
        private readonly DispatcherTimer logOutTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

        #endregion

        #region Constructor

        public CanvasWindow()
        {
            InitializeComponent();

            ucAppList.AppOpening += ucAppList_AppOpening;
            ucAppList.OpenSavedSubmUI += ucAppList_OpenSavedSubmUI;
            ucSync.SyncClick += ucSync_SyncClick;
            ucToolBar.SaveEvent += ucToolBar_SaveEvent;
            ucToolBar.btnRememb.Click += btnRememb_Click;
            ucToolBar.btnRecall.Click += btnRecall_Click;
            ucToolBar.btnReview.Click += btnReview_Click;
            ucToolBar.btnReject.Click += btnReject_Click;
            ucToolBar.btnClose.Click += btnClose_Click;
            ucToolBar.btnHistory.Click += ShowResponseFlow;
            // Delete Row is handled only by the loop popup's toolbar.
            ucToolBar.bnDeleteRow.Visibility = Visibility.Collapsed;
            oUcTOCSidePanel.SelectedSheetChanged += oUcTOCSidePanel_SelectedSheetChanged;
            logOutTimer.Tick += logOutTimer_Tick;

            ShowLogin(true);
        }

        #endregion

        #region Members the screens call

        /// <summary>
        /// Sets the count shown on the pending submissions tab.
        /// </summary>
        public int SetCompleteSubmissionCount
        {
            set { tbitmPending.Header = value > 0 ? string.Format("Pending ({0})", value) : "Pending"; }
        }

        /// <summary>
        /// Sets the count of hand-offs assigned to the user, shown on the workflow tab.
        /// </summary>
        public int WorkflowHandoffCount
        {
            set { tbitmWorkflow.Header = value > 0 ? string.Format("Workflow ({0})", value) : "Workflow"; }
        }

        /// <summary>
        /// False while a form opens; the app list sets it again once it is shown.
        /// </summary>
        public bool IsClickAllowed { get; set; }

        /// <summary>
        /// The select-all state of the remember/recall list.
        /// </summary>
        public bool IsRemRecallSelected { get; set; }

        public void IsShowProgress(bool isShow)
        {
            grdProgress.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowOverLayWindowOnMainWindow(bool isShow)
        {
            rectOverlay.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Enables or disables every tab except the one named.
        /// </summary>
        public void SetTabsEnableDisable(bool isEnable, string exceptTabName)
        {
            foreach (TabItem tab in tabMain.Items)
            {
                if (tab.Name != exceptTabName)
                {
                    tab.IsEnabled = isEnable;
                }
            }
        }

        public void SetScreenForTOCOpen(bool isOpen)
        {
            brdTOC.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsTOCScreenOpen()
        {
            return brdTOC.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Shows the app search only on the My Apps tab while no form is open.
        /// </summary>
        public void SearchVisibilityOnBack(TabItem tab)
        {
            spnlSearch.Visibility = tab == tbitmMyApps && tbitmMyApps.IsSelected && oUcViewer == null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the plan panel after a sync refused for the account's plan. Moving to an individual
        /// plan runs oLogOffButtonClick again with args; its Close runs closed. Returns whether the
        /// panel was shown.
        /// </summary>
        public bool OpenFreemiumUI(RoutedEventHandler oLogOffButtonClick, ImageDownloadEventArgs args = null, Action closed = null)
        {
            VMFreemium freemium = new VMFreemium(AppEnvironment.Freemium_Type, AppEnvironment.LosingFeaturesDetails, AppEnvironment.AdminName);
            if (!(freemium.NotLosingUsersOrFeatures || freemium.NotLosingUsersLosingFeatures || freemium.LosingUsersNotLosingFeaturesAdmin
                || freemium.LosingUsersNotLosingFeaturesNonAdmin || freemium.LosingUsersAndFeaturesAdmin || freemium.LosingUsersAndFeaturesNonAdmin))
            {
                return false;
            }
            freemiumCallBack = oLogOffButtonClick;
            freemiumArgs = args;
            freemiumClosed = closed;
            grdFreemium.DataContext = freemium;
            grdFreemium.Visibility = Visibility.Visible;
            return true;
        }

        /// <summary>
        /// Restarts the count of idle minutes and the check for log-out.
        /// </summary>
        public void LogOutTimerStart()
        {
            lastActivity = DateTime.Now;
            logOutTimer.Start();
        }

        /// <summary>
        /// Closes the remember/recall list and sets the form toolbar for the sheet shown.
        /// </summary>
        public void CloseToolbarPopup(VMSheet sheet, VMHandOff handoff)
        {
            brdRemRecall.Visibility = Visibility.Collapsed;
            IsRemRecallSelected = false;
            UpdateFormBar(sheet, handoff);
        }

        public void HideToolBar()
        {
            spnlFormBar.Visibility = Visibility.Collapsed;
            SetScreenForTOCOpen(false);
        }

        #endregion

        #region Login

        /// <summary>
        /// Shows ucLogin; a new one reads the outcome of the last sync in its constructor. The sync
        /// marks the user logged in as soon as the service answers, even with a refusal.
        /// </summary>
        private void ShowLogin(bool isNew)
        {
            AppEnvironment.IsLoggedIn = false;
            if (isNew || oUcLogin == null)
            {
                oUcLogin = new ucLogin();
                oUcLogin.SyncClick += ucLogin_SyncClick;
                oUcLogin.ResetPasswordClick += ucLogin_ResetPasswordClick;
                oUcLogin.SSOVerifyClick += ucLogin_SSOVerifyClick;
            }
            ShowTabItems(false);
            spnlSearch.Visibility = Visibility.Collapsed;
            ucSync.Visibility = Visibility.Collapsed;
            grdLogin.Children.Clear();
            grdLogin.Children.Add(oUcLogin);
            tbitmLogin.IsSelected = true;
        }

        /// <summary>
        /// Logged out, the login and settings tabs show (the web service address and Clear Data can
        /// be changed only then); logged in, every tab but the login. A sync or a form may have
        /// left tabs disabled. Settings reads the login state when it is made, so it is made again.
        /// </summary>
        private void ShowTabItems(bool isLoggedIn)
        {
            foreach (TabItem tab in tabMain.Items)
            {
                tab.IsEnabled = true;
                tab.Visibility = (tab == tbitmLogin) != isLoggedIn || tab == tbitmSettings ? Visibility.Visible : Visibility.Collapsed;
            }
            tbitmSettings.Content = new UCSettings();
        }

        private void ucLogin_SyncClick(object sender, RoutedEventArgs e)
        {
            // The login screen raises this even when the e-mail or password fails its check.
            if (!AppEnvironment.IsUserLoginValid && CanvasSSO.GetSSO() != CanvasSSO.SSO_CANVAS)
            {
                oUcLogin.tbError.Visibility = Visibility.Visible;
                return;
            }
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += LoginSync_Completed;
            grdLogin.Children.Clear();
            grdLogin.Children.Add(ucSP);
            ArrayList requests = CreateRequests(REQUEST_TYPE.USER);
            requests.AddRange(CreateRequests(DownloadRequests));
            AppFunctions.Sync.SyncReq(requests, false, ucSP);
        }

        private void LoginSync_Completed(object sender, RoutedEventArgs e)
        {
            if (((SyncEventArgs)e).IsSyncSuccess)
            {
                AppEnvironment.LastLogin = DateTime.Now;
                Helper.UpdateLastSyncTime(DateTime.UtcNow);
                ShowTabs();
                if (AppEnvironment.IsOnboardingScreenShow)
                {
                    AppEnvironment.IsOnboardingScreenShow = false;
                    // Shown once the sync has finished its own notices.
                    Dispatcher.BeginInvoke(new Action(() => new wndCarouselPopup(AppEnvironment.User.FirstName) { Owner = this }.ShowDialog()));
                }
            }
            else
            {
                ShowLogin(true);
                if (AppEnvironment.IsSyncFailedDueToFreemium)
                {
                    OpenFreemiumUI(ucLogin_SyncClick);
                }
            }
        }

        private void ucLogin_ResetPasswordClick(object sender, RoutedEventArgs e)
        {
            ucResetPassword oUcResetPassword = new ucResetPassword(oUcLogin.Username);
            oUcResetPassword.Closing += (s, args) =>
            {
                ShowLogin(false);
                // A user-name error in the reset switches the sign-on mode.
                oUcLogin.Update();
            };
            grdLogin.Children.Clear();
            grdLogin.Children.Add(oUcResetPassword);
        }

        private void ucLogin_SSOVerifyClick(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                IsShowProgress(false);
                if (((SyncEventArgs)args).IsSyncSuccess)
                {
                    oUcLogin.SignInSSO();
                }
                else
                {
                    ShowLogin(true);
                }
            };
            IsShowProgress(true);
            ucSP.VerifySSO();
        }

        /// <summary>
        /// Creates the tab screens on the first login and shows the tabs with the apps.
        /// </summary>
        private void ShowTabs()
        {
            if (oUcPending == null)
            {
                oUcPending = new ucPendingSubmisisons();
                oUcPending.OnEditEvent += ucPending_OnEditEvent;
                tbitmPending.Content = oUcPending;
                CreateHistory();
                CreateWorkflow();
                tbitmFeedback.Content = new ucFeedback();
            }
            ShowTabItems(true);
            tbitmWorkflow.Visibility = AppEnvironment.User.IsShowWorkflowHistoryEnable ? Visibility.Visible : Visibility.Collapsed;
            grdLogin.Children.Clear();
            ucSync.Visibility = Visibility.Visible;
            tbitmMyApps.IsSelected = true;
            ucSync.SetSyncStatus();
            RefreshApps();
            LogOutTimerStart();
        }

        /// <summary>
        /// What the login and the full sync download: workflows, forms and their icons, reference
        /// lists, dispatches and the hand-offs assigned to the user; then the dispatches received
        /// are reported, which moves them into the app's list.
        /// </summary>
        private static readonly REQUEST_TYPE[] DownloadRequests =
        {
            REQUEST_TYPE.GET_WORK_FLOW, REQUEST_TYPE.GET_FORM_LIST, REQUEST_TYPE.DOWNLOAD_IMAGE,
            REQUEST_TYPE.DOWNLOAD_REF_LIST, REQUEST_TYPE.GET_DISPATCH_ITEM, REQUEST_TYPE.WORKFLOW_ITEMS,
            REQUEST_TYPE.UPDATE_DISPATCH_STATUS
        };

        private static ArrayList CreateRequests(params REQUEST_TYPE[] types)
        {
            ArrayList requests = new ArrayList();
            foreach (REQUEST_TYPE type in types)
            {
                requests.Add(AppFunctions.Sync.CreateReq(type));
            }
            return requests;
        }

        private void RefreshApps()
        {
            UI_Common.ReloadApps();
            ucAppList.LoadApps();
            WorkflowHandoffCount = UI_WorkflowHistory.GetAllAssignedHandoffs();
        }

        #endregion

        #region Full sync

        private void ucSync_SyncClick(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += FullSync_Completed;
            grdSyncProgress.Children.Add(ucSP);
            grdSyncProgress.Visibility = Visibility.Visible;
            SetTabsEnableDisable(false, string.Empty);
            ArrayList requests = CreateRequests(REQUEST_TYPE.SUBMISSION, REQUEST_TYPE.UPLOAD_CONTENT);
            // The quick sync of the settings only uploads.
            if (!AppEnvironment.ReStartApp)
            {
                requests.AddRange(CreateRequests(DownloadRequests));
            }
            // No login step leads this list, so the progress control sends it from the first request.
            ucSP.IsRefreshCall = true;
            AppFunctions.Sync.SyncReq(requests, false, ucSP);
        }

        private void FullSync_Completed(object sender, RoutedEventArgs e)
        {
            grdSyncProgress.Children.Clear();
            grdSyncProgress.Visibility = Visibility.Collapsed;
            SetTabsEnableDisable(true, string.Empty);
            if (((SyncEventArgs)e).IsSyncSuccess)
            {
                Helper.UpdateLastSyncTime(DateTime.UtcNow);
                ucSync.SetSyncStatus();
                RefreshApps();
            }
            else
            {
                if (AppEnvironment.IsSyncFailedDueToFreemium)
                {
                    OpenFreemiumUI(ucSync_SyncClick);
                }
            }
        }

        #endregion

        #region App list and form

        private void ucAppList_AppOpening(object sender, RoutedEventArgs e)
        {
            oUcViewer = (ucCanvasAppViewer)((ApplistEventArgs)e).AppData;
            oUcViewer.AppClosing += oUcViewer_AppClosing;
            oUcViewer.SelectedSheetChanged += oUcViewer_SelectedSheetChanged;
            oUcViewer.LoopResponseCompleted += oUcViewer_SelectedSheetChanged;
            IsClickAllowed = false;
            // Another tab could open a second form over this one.
            SetTabsEnableDisable(false, tbitmMyApps.Name);
            ucToolBar.IsRemRecallEnabled = FormManager.UserForm.RememberRecallEnabled;
            // GetPreviousSheet and ProcessSubmit treat the contents as present only for these forms.
            btnTOC.Visibility = FormManager.UserForm.ShowMenu && !Helper.IsAdminEdit() ? Visibility.Visible : Visibility.Collapsed;
            ucAppList.Visibility = Visibility.Collapsed;
            grdApps.Children.Add(oUcViewer);
            spnlSearch.Visibility = Visibility.Collapsed;
            ucSync.Visibility = Visibility.Collapsed;
            spnlFormBar.Visibility = Visibility.Visible;

            // The table of contents lists the sheets of the standard sections.
            ObservableCollection<VMSheet> sheets = new ObservableCollection<VMSheet>(FormManager.UserForm.SectionList
                .Where(section => section.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                .SelectMany(section => section.SheetList));
            if (sheets.Count > 0)
            {
                isTOCUpdating = true;
                oUcTOCSidePanel.UpdateList(sheets, oUcViewer.currentSheet);
                isTOCUpdating = false;
            }
            UpdateFormBar(oUcViewer.currentSheet, oUcViewer.currentHandoff);
        }

        private void ucAppList_OpenSavedSubmUI(object sender, RoutedEventArgs e)
        {
            // The app list showed progress while it looked for saved submissions.
            IsShowProgress(false);
            grdApps.Children.Add((UIElement)((ApplistEventArgs)e).AppData);
        }

        private void oUcViewer_AppClosing(object sender, RoutedEventArgs e)
        {
            // A discarded response is dropped; the form saved it when it opened.
            if (((AppClosingEventArga)e).IsDiscardResponse && ResponseManager.CurrentResponse != null)
            {
                ResponseManager.Delete(ResponseManager.CurrentResponse.ResponseID);
            }
            ResponseManager.CurrentResponse = null;
            AppEnvironment.AutoSaved = string.Empty;
            CloseViewer();
            ucSync.Visibility = Visibility.Visible;
            ucSync.SetSyncStatus();
            ucAppList.BackToMainWindow();
            WorkflowHandoffCount = UI_WorkflowHistory.GetAllAssignedHandoffs();
            // A form opened from the Workflow tab may have passed its hand-off on: the tab's rows
            // are bound again from the loaded history, each Edit following the hand-offs now assigned.
            if (UI_WorkflowHistory.IsWorkflowEditClick)
            {
                UI_WorkflowHistory.IsWorkflowEditClick = false;
                CreateWorkflow();
            }
        }

        private void CloseViewer()
        {
            oUcViewer.UnsubscribeResponseDataChangeEvent();
            grdApps.Children.Remove(oUcViewer);
            oUcViewer = null;
            brdRemRecall.Visibility = Visibility.Collapsed;
            HideToolBar();
            ucAppList.Visibility = Visibility.Visible;
            SetTabsEnableDisable(true, string.Empty);
        }

        private void oUcViewer_SelectedSheetChanged(object sender, EventArgs e)
        {
            UpdateFormBar(oUcViewer.currentSheet, oUcViewer.currentHandoff);
        }

        /// <summary>
        /// Sets the toolbar buttons for the sheet and marks the sheet in the table of contents.
        /// </summary>
        private void UpdateFormBar(VMSheet sheet, VMHandOff handoff)
        {
            CanvasWindowExtendedClass.UpdateToolBar(sheet, handoff, ucToolBar);
            // Reject only where the hand-off the response is open at allows it.
            ResponseViewModel response = ResponseManager.CurrentResponse;
            VMHandOff openHandoff = response != null && response.WorkFlow != null ? response.WorkFlow.GetHandoff(response.ResponseHandOffID) : null;
            ucToolBar.ShowRejectHandoffButton = ucToolBar.IsWorkFlowEnabled && openHandoff != null && openHandoff.CanReject;
            if (sheet != null && oUcTOCSidePanel.SheetList != null)
            {
                isTOCUpdating = true;
                oUcTOCSidePanel.UpdateSelectedSheet(sheet.SheetID);
                isTOCUpdating = false;
            }
        }

        private void oUcTOCSidePanel_SelectedSheetChanged(object sender, EventArgs e)
        {
            if (isTOCUpdating || oUcViewer == null)
            {
                return;
            }
            // The sheet number counts the whole list from 1; the viewer wants the index in the section.
            Canvas.Common.List selected = (Canvas.Common.List)e;
            VMSheet sheet = oUcTOCSidePanel.SheetList[selected.SheetNumber - 1];
            // A refused jump leaves the viewer on its sheet, and UpdateFormBar marks that sheet again.
            oUcViewer.JumpToSheet(selected.SectionIndex, FormManager.UserForm.SectionList[selected.SectionIndex].SheetList.IndexOf(sheet), selected.SheetNumber);
            UpdateFormBar(oUcViewer.currentSheet, oUcViewer.currentHandoff);
        }

        private void btnTOC_Click(object sender, RoutedEventArgs e)
        {
            SetScreenForTOCOpen(!IsTOCScreenOpen());
        }

        private void ucToolBar_SaveEvent(object sender, RoutedEventArgs e)
        {
            oUcViewer.SaveData();
        }

        private void btnRememb_Click(object sender, RoutedEventArgs e)
        {
            oUcRemRecallList.UpdateList(oUcViewer.FieldsToRemember(), oUcViewer, ApplicationEnums.ToolBarTabType.Remember, brdRemRecall, ucToolBar);
        }

        private void btnRecall_Click(object sender, RoutedEventArgs e)
        {
            oUcRemRecallList.UpdateList(oUcViewer.FieldsToRecalled(), oUcViewer, ApplicationEnums.ToolBarTabType.Recall, brdRemRecall, ucToolBar);
        }

        /// <summary>
        /// Reviews the open response up to the sheet shown.
        /// </summary>
        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            ShowOverLayWindowOnMainWindow(true);
            new wndReviewPopup(oUcViewer.CurrentSectionIndex, oUcViewer.CurrentSheetIndex) { Owner = this }.ShowDialog();
            ShowOverLayWindowOnMainWindow(false);
        }

        /// <summary>
        /// A rejected hand-off goes back on the next sync, so the form is closed after it. OK
        /// stamps the response's time and makes its parent, which it saves, the current response;
        /// Cancel changes neither.
        /// </summary>
        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            ResponseViewModel response = ResponseManager.CurrentResponse;
            string responseDT = response.ResponseDT;
            ShowOverLayWindowOnMainWindow(true);
            new wndRejectHandoff { Owner = this }.ShowDialog();
            ShowOverLayWindowOnMainWindow(false);
            if (ResponseManager.CurrentResponse != response || response.ResponseDT != responseDT)
            {
                oUcViewer.RaiseEvent(new AppClosingEventArga(ucCanvasAppViewer.AppClosingEvent));
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            oUcViewer.SaveData(string.Empty, true);
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            int appCount;
            // An empty text lets folders show again, and the folder row unless the settings hide it.
            ucAppList.FilterApps(txtSearch.Text.Length > 0 ? txtSearch.Text : null, out appCount);
            ucAppList.IsFoldersVisible = txtSearch.Text.Length > 0 || AppEnvironment.User.IsAppFolderHidden == 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (IsClickAllowed)
            {
                ucAppList.InitiateSearch();
                txtSearch_TextChanged(sender, null);
            }
        }

        private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == tabMain)
            {
                SearchVisibilityOnBack(tabMain.SelectedItem as TabItem);
            }
        }

        /// <summary>
        /// Opens a stored response in the form, on the My Apps tab.
        /// </summary>
        private void OpenResponse(string responseID, long formID, bool isEditingCompletedSubm)
        {
            UI_AppListModel app;
            AppEnvironment.AllForms.TryGetValue(formID, out app);
            tbitmMyApps.IsSelected = true;
            ucAppList.OpenEditApp(ResponseManager.GetResponseByID(responseID, true), app, isEditingCompletedSubm);
        }

        #endregion

        #region Tabs

        private void ucPending_OnEditEvent(object sender, RoutedEventArgs e)
        {
            PendingSubmisisonModel item = (PendingSubmisisonModel)((RoutedCustomEventArgs)e).Data;
            OpenResponse(item.ResponseID, item.FormID, true);
        }

        private void CreateHistory()
        {
            oUcHistory = new ucSubmissionHistory();
            oUcHistory.SyncClick += ucHistory_SyncClick;
            oUcHistory.GetEditItem += ucHistory_GetEditItem;
            tbitmHistory.Content = oUcHistory;
        }

        /// <summary>
        /// A further page is added to the list; a reload builds the list again.
        /// </summary>
        private void ucHistory_SyncClick(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                if (AppEnvironment.SubmissionListCurrentPage > 1)
                {
                    oUcHistory.RefreshSubmissionList();
                }
                else
                {
                    CreateHistory();
                }
            };
            ucSP.StartSubmissionHist();
        }

        private void ucHistory_GetEditItem(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                IsShowProgress(false);
                if (((SyncEventArgs)args).IsSyncSuccess)
                {
                    UI_Common.ReloadApps();
                    OpenResponse(AppEnvironment.EditSubmissionSubmID, AppEnvironment.EditSubmissionFormID, false);
                }
            };
            IsShowProgress(true);
            ucSP.GetSubmissionForEdit();
        }

        private void CreateWorkflow()
        {
            oUcWorkflow = new ucWorkflow();
            oUcWorkflow.SyncClick += ucWorkflow_SyncClick;
            oUcWorkflow.EditSubmission += ucWorkflow_EditSubmission;
            oUcWorkflow.ShowTheFlowClick += ucWorkflow_ShowTheFlowClick;
            tbitmWorkflow.Content = oUcWorkflow;
        }

        private void ucWorkflow_SyncClick(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                if (UI_WorkflowHistory.WorkflowHistoryCurrentPage > 1)
                {
                    oUcWorkflow.RefreshWorkflowList();
                }
                else
                {
                    CreateWorkflow();
                }
            };
            ucSP.StartWorkflowHistory();
        }

        private void ucWorkflow_EditSubmission(object sender, RoutedEventArgs e)
        {
            IDInformation info = (IDInformation)((RoutedCustomEventArgs)e).Data;
            IsShowProgress(false);
            // The GUID is the hand-off's master GUID; a saved hand-off is a copy under a new ID.
            DataRow handoff = ResponseManager.GetAllAssignedHandOffs().Rows.Cast<DataRow>().FirstOrDefault(row => row["ResponseMasterGUID"].ToString() == info.GUID);
            OpenResponse(handoff != null ? handoff["ResponseID"].ToString() : info.GUID, info.FormID, false);
        }

        /// <summary>
        /// History of the form toolbars: the flow of the open response's workflow. Only a workflow
        /// history sync loads it, so one is made first, as the Workflow tab's Refresh does, when the
        /// workflow is not loaded.
        /// </summary>
        public void ShowResponseFlow(object sender, RoutedEventArgs e)
        {
            RoutedCustomEventArgs flow = new RoutedCustomEventArgs(ucWorkflow.ShowTheFlowClickEvent, ResponseManager.CurrentResponse.ResponseMasterGUID);
            if (UI_WorkflowHistory.GetWorkflowForGUID(ResponseManager.CurrentResponse.ResponseMasterGUID) != null)
            {
                ucWorkflow_ShowTheFlowClick(sender, flow);
                return;
            }
            UI_WorkflowHistory.ClearCollections();
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                CreateWorkflow();
                ucWorkflow_ShowTheFlowClick(sender, flow);
            };
            IsShowProgress(true);
            ucSP.StartWorkflowHistory();
        }

        private void ucWorkflow_ShowTheFlowClick(object sender, RoutedEventArgs e)
        {
            wndUCHostWindow owndUCHostWindow = new wndUCHostWindow();
            owndUCHostWindow.Owner = this;
            owndUCHostWindow.grdMain.Children.Add(new ucShowTheFlow((string)((RoutedCustomEventArgs)e).Data));
            IsShowProgress(false);
            owndUCHostWindow.ShowDialog();
        }

        #endregion

        #region Freemium

        private void btnIndividualPlan_Click(object sender, RoutedEventArgs e)
        {
            ucSynchronizeProgress ucSP = new ucSynchronizeProgress();
            ucSP.SyncProgressCompleted += (s, args) =>
            {
                IsShowProgress(false);
                if (((SyncEventArgs)args).IsSyncSuccess)
                {
                    grdFreemium.Visibility = Visibility.Collapsed;
                    freemiumCallBack(this, freemiumArgs ?? new RoutedEventArgs());
                }
            };
            IsShowProgress(true);
            ucSP.UpdateIndividualPlan();
        }

        private void btnFreemiumClose_Click(object sender, RoutedEventArgs e)
        {
            grdFreemium.Visibility = Visibility.Collapsed;
            freemiumClosed?.Invoke();
        }

        #endregion

        #region Log-out

        private void Window_PreviewInput(object sender, RoutedEventArgs e)
        {
            lastActivity = DateTime.Now;
        }

        /// <summary>
        /// Logs out after AUTO_LOGOUT_MINUTES without input, or LoginHours after the login.
        /// </summary>
        private void logOutTimer_Tick(object sender, EventArgs e)
        {
            if (DateTime.Now - lastActivity >= TimeSpan.FromMinutes(AppSettings.AUTO_LOGOUT_MINUTES)
                || DateTime.Now - AppEnvironment.LastLogin >= TimeSpan.FromHours(AppEnvironment.LoginHours))
            {
                // The open form keeps what was saved on its last sheet change.
                if (oUcViewer != null)
                {
                    CloseViewer();
                    ucAppList.BackToMainWindow();
                }
                logOutTimer.Stop();
                // A plan panel left open would retry the session's request from the login screen.
                grdFreemium.Visibility = Visibility.Collapsed;
                AppEnvironment.IsUserLoginValid = false;
                AppEnvironment.IsSyncSuccess = true;
                AppEnvironment.User.CurrentPassword = string.Empty;
                ShowLogin(true);
            }
        }

        #endregion
    }
}
