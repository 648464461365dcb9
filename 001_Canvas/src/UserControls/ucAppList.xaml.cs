/*
 * Shows the user's forms and folders as two lists and opens a chosen form. LoadApps reloads the
 * list, on a BackgroundWorker right after a sync and on the UI thread otherwise; RefreshScreen
 * binds the data and CheckForAppImages supplies icons. A folder click swaps lvAppList to that
 * folder's apps. A form click goes through OpenApp, which either raises OpenSavedSubmUI with the
 * form's saved submissions or calls StartApp, which builds the viewer in the background and raises
 * AppOpening. Static fields keep the search text, scroll offsets and last opened index from one
 * visit to the next; the instance fields carry the clicked item and its responses between
 * background workers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Data;
using Canvas.Common;
using Canvas.BusinessLayer.Services;
using Canvas.BusinessLayer.Model;
using Canvas.CommonLibrary;
using Canvas.MessageServices;
using Canvas.Extensions;
using System.Windows.Threading;
namespace Canvas.UserControls
{
    public partial class ucAppList : UserControl
    {
        #region "Property Definition"

        /// <summary>
        /// Bubbling event whose ApplistEventArgs.AppData holds the viewer from
        /// FormManager.GetAppViewer; BGW_DoWork raises it on the UI thread.
        /// </summary>
        public static RoutedEvent AppOpeningEvent = EventManager.RegisterRoutedEvent("AppOpening", RoutingStrategy.Bubble, typeof(ApplistEventArgs), typeof(ucAppList));

        public event RoutedEventHandler AppOpening
        {
            add { AddHandler(AppOpeningEvent, value); }
            remove { RemoveHandler(AppOpeningEvent, value); }
        }
        /// <summary>
        /// Within this control it is only assigned, when a folder is opened.
        /// </summary>
        public long CurrentFolderID
        {
            get { return currentFolderID; }
            set { currentFolderID = value; }
        }
        /// <summary>
        /// Defaults to true, meaning the root view is shown; a folder click browses only while it
        /// is true, and IsFoldersVisible applies only while it is true.
        /// </summary>
        public static readonly DependencyProperty IsFolderCollapsedProperty =
        DependencyProperty.Register("IsFolderCollapsed", typeof(bool), typeof(ucAppList), new PropertyMetadata(true));
        public bool IsFolderCollapsed
        {
            get { return (bool)GetValue(IsFolderCollapsedProperty); }
            set { SetValue(IsFolderCollapsedProperty, value); }
        }
       
        #endregion
        /// <summary>
        /// A new worker is created for each load after a sync.
        /// </summary>
        BackgroundWorker _bgwLoadUserApps;
        /// <summary>
        /// Set when a form (not a folder) is clicked and consumed by the next LoadApps.
        /// </summary>
        private bool _isDoubleClicked;
        /// <summary>
        /// The item whose opening began; AddNewSubmission starts it again, and OpenEditApp falls
        /// back to it.
        /// </summary>
        UI_AppListModel currentClickedItem;
        /// <summary>
        /// Root list from the local store; LoadApps compares lvAppList.ItemsSource to it by
        /// reference to tell whether the root is shown.
        /// </summary>
        ObservableCollection<UI_AppListModel> appList;
        ObservableCollection<UI_AppListModel> appListBrowse;
        /// <summary>
        /// Direct routing, so only handlers attached to this control itself receive it; AppData
        /// carries a ucExistingSubmissions.
        /// </summary>
        public static RoutedEvent OpenSavedSubmUIEvent = EventManager.RegisterRoutedEvent("OpenSavedSubmUI", RoutingStrategy.Direct, typeof(ApplistEventArgs), typeof(ucAppList));
        public event RoutedEventHandler OpenSavedSubmUI
        {
            add { AddHandler(OpenSavedSubmUIEvent, value); }
            remove { RemoveHandler(OpenSavedSubmUIEvent, value); }
        }
        /// <summary>
        /// Registers this instance so the static SaveFormsInstance_WindowClosing can reach it, and
        /// on Loaded scrolls back to the last opened form.
        /// </summary>
        public ucAppList()
        {
            InitializeComponent();
            AppEnvironment.AppListScreenInstance = this;
            SetBreadCrumb();
            lvAppList.Loaded += new RoutedEventHandler(lvAppList_Loaded);
        }

        void lvAppList_Loaded(object sender, RoutedEventArgs e)
        {
            SetScrollToSelectedApp();
        }

        /// <summary>
        /// Static and so shared by every instance; null means no search, and UserFilter then lets
        /// every item through.
        /// </summary>
        static String _searchText;
        private List<BreadCrumbModel> lstBreadCrumbModel;
        private long currentFolderID;
        /// <summary>
        /// The offsets are saved when a form starts without saved submissions and reapplied by
        /// LoadApps on return.
        /// </summary>
        private static double verticalOffset = 0;
        private static double horOffset = 0;
        /// <summary>
        /// Index of the last opened form; 0 makes SetScrollToSelectedApp scroll to the first folder
        /// instead.
        /// </summary>
        private static int _selectedAppIndex = 0;
        /// <summary>
        /// Resets the path to a single root "Forms" entry with ID 0.
        /// </summary>
        private void SetBreadCrumb()
        {
            lstBreadCrumbModel = new List<BreadCrumbModel>() { new BreadCrumbModel { Caption = "Forms", ID= 0, ItemType = ApplicationEnums.ItemType.App } };
        }
        /// <summary>
        /// This method will load all the available app - Blank Project /s. 
        /// </summary>
        /// 
        string folderName = "";
        /// <summary>
        /// folderName holds the open folder's name and is empty at the root. The scroll restore at
        /// the end runs right away, even when the load itself still runs on the worker.
        /// </summary>
        public void LoadApps()
        {
            if (AppEnvironment.IsJustSynced == true)
            {
                AppEnvironment.IsJustSynced = false;
                // A click that opened a form sets _isDoubleClicked, so the first reload after
                // returning is skipped once where the root's list is still shown (a form opened in
                // a folder leaves that folder's apps); the flag is cleared either way.
                if (_isDoubleClicked)
                {
                    _isDoubleClicked = false;
                    if (lvAppList.ItemsSource == appList)
                        return;
                }
                // DoWork runs RefreshScreen off the UI thread; RefreshScreen sends all control
                // changes through Dispatcher.Invoke.
                _bgwLoadUserApps = new BackgroundWorker();
                _bgwLoadUserApps.DoWork += new DoWorkEventHandler(BGWLoadUserApps_DoWork);
                _bgwLoadUserApps.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BGWLoadUserApps_RunWorkerCompleted);
                _bgwLoadUserApps.RunWorkerAsync();
                IsFolderCollapsed = true;
            }
            else
            {
                // Here RefreshScreen runs on the UI thread, where its Dispatcher.Invoke calls run
                // inline.
                _isDoubleClicked = false;
                RefreshScreen(0);
            }

            IsSearchVisible(true);
            if (lvAppList.ItemsSource != null)
            {
                // Re-runs any attached filter against the current _searchText.
                CollectionViewSource.GetDefaultView(lvAppList.ItemsSource).Refresh();
            }
            scrollMain.ScrollToVerticalOffset(verticalOffset);
            scrollMain.ScrollToHorizontalOffset(horOffset);
        }

        /// <summary>
        /// This method will set the app images.
        /// </summary>
        /// <param name="apps"></param>
        void CheckForAppImages(ObservableCollection<UI_AppListModel> apps)
        {
            // Forms with ImageID > 0 load their own image by ItemID and other forms get the
            // default icon; every non-App item gets the folder icon. Items change in place, which
            // RefreshScreen does before deep-copying so the copy carries the icons.
            foreach (var item in apps)
            {
                if (item.ItemType == Common.ApplicationEnums.ItemType.App)
                {
                    if (item.ImageID > 0)
                    {
                        item.AppImage = Helper.GetAppImage(item.ItemID);
                    }
                    else
                    {
                        item.AppImage = CommonLibrary.AppEnvironment.AppDefaultIconSource;
                    }
                }
                else
                {
                    item.AppImage = CommonLibrary.AppEnvironment.FolderDefaultIconSource;
                }
            }


        }

        /// <summary>
        /// GetDefaultView returns one view per collection, so the filter stays on the collection
        /// bound now; after ItemsSource is swapped it has to be attached again. With no ItemsSource
        /// the view is null and nothing is set.
        /// </summary>
        void InitiateAppSearch()
        {
            CollectionView itemSourceList = (CollectionView)CollectionViewSource.GetDefaultView(lvAppList.ItemsSource);
            if (itemSourceList != null)
            {
                itemSourceList.Filter = UserFilter;
            }
        }


        #region "BAckground Workers"

        /// <summary>
        /// Logs a level-3 success message with the current date.
        /// </summary>
        private void _bgwUpdateDataInDB_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logging.LogMessage("ucAppList", "RunWorkerCompleted", "Saved in DB successfully at :" + DateTime.Now.ToLongDateString(), ApplicationEnums.LOG_LEVEL.LEVEL3);
        }

        #region "Load User Apps Background worker"
        /// <summary>
        /// Runs on the UI thread that started the worker. It re-enables the login tab and clicks
        /// and attaches the filter to the newly bound list whatever its size, unlike
        /// IsSearchVisible's threshold; then it scrolls and hides the progress indicator.
        /// </summary>
        private void BGWLoadUserApps_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AppEnvironment.GetMainWindow.SetTabsEnableDisable(true, "tbitmLogin");
            AppEnvironment.GetMainWindow.IsClickAllowed = true;
            CollectionView itemSourceList = (CollectionView)CollectionViewSource.GetDefaultView(lvAppList.ItemsSource);
            if (itemSourceList != null)
            {
                itemSourceList.Filter = UserFilter;
            }
            SetScrollToSelectedApp();
            AppEnvironment.GetMainWindow.IsShowProgress(false);

        }

        /// <summary>
        /// Runs on a pool thread, so the progress indicator is shown through a blocking
        /// Dispatcher.Invoke before the load.
        /// </summary>
        private void BGWLoadUserApps_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                AppEnvironment.GetMainWindow.IsShowProgress(true);
            }));
            RefreshScreen();
        }
        
        /// <summary>
        /// The list is fetched on the calling thread, and control updates go through the
        /// dispatcher. With a null or empty list the existing bindings stay as they are.
        /// </summary>
        public void RefreshScreen(long formID = 0)
        {
            appList = VMForm.GetLocalAppList();
            // With folders hidden, the folder row is collapsed and lvAppList.Tag is set to -1.
            if (AppEnvironment.User.IsAppFolderHidden == 1)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    lvAppList.Tag = -1;
                    lvFolderList.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                if (appList != null && appList.Count > 0)
                {
                    CheckForAppImages(appList);
                    // The folder row gets a separate deep-copied collection, so the filter
                    // attached to lvAppList's default view does not touch it.
                    ObservableCollection<UI_AppListModel> appList_firstLevelApps = Helper.DeepCopy(appList);
                    lvFolderList.ItemsSource = appList_firstLevelApps;
                    lvAppList.ItemsSource = appList;
                    AppEnvironment.GetMainWindow.SearchVisibilityOnBack(AppEnvironment.GetMainWindow.tbitmMyApps);
                }
            }));

        }
        /// <summary>
        /// If the container is not generated yet, nothing happens and the index is kept for the
        /// next call. Example: after opening the form at ItemIndex 5, the next Loaded brings item 5
        /// into view and resets the index to 0. With index 0 and no folders, item 0 of lvAppList is
        /// used.
        /// </summary>
        private void SetScrollToSelectedApp()
        {
            if (_selectedAppIndex == 0 && lvFolderList.Items.Count > 0)
            {
                var folderItem = lvFolderList.ItemContainerGenerator.ContainerFromIndex(_selectedAppIndex) as ContentPresenter;
                if (folderItem != null)
                {
                    folderItem.BringIntoView();
                    return;
                }
            }
            else
            {
                var appItem = lvAppList.ItemContainerGenerator.ContainerFromIndex(_selectedAppIndex) as ContentPresenter;
                if (appItem != null)
                {
                    appItem.BringIntoView();
                    _selectedAppIndex = 0;
                }
            }
        }
        #endregion


        #endregion
        private void lvAppList_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UI_AppListModel model = (((sender as FrameworkElement).DataContext) as UI_AppListModel);
                if (model != null)
                {
                    // && binds tighter than ||: it matches a TextBlock only on a form, any Image,
                    // or a Border with an empty name. A click on a folder's caption text opens
                    // nothing but is still marked handled below.
                    if (e.OriginalSource is TextBlock && model.ItemType.ToString().ToUpper().Equals("APP") || e.OriginalSource is Image || e.OriginalSource is Border && ((Border)e.OriginalSource).Name == "")
                    {
                        lstBreadCrumbModel = new List<BreadCrumbModel>();
                        lstBreadCrumbModel.Add(new BreadCrumbModel { Caption = "Forms", ID = 0, ItemType = ApplicationEnums.ItemType.Folder });
                        // Inside a folder the path becomes Forms, the folder (ID 1), then the
                        // clicked item.
                        if (folderName != "")
                        {
                            lstBreadCrumbModel.Add(new BreadCrumbModel { Caption = folderName, ID = 1, ItemType = ApplicationEnums.ItemType.Folder });
                        }
                        lstBreadCrumbModel.Add(new BreadCrumbModel { Caption = model.AppName, ID = model.ItemID, ItemType = model.ItemType, IsLastItem = true });
                        AppEnvironment.BreadCrumbPath = lstBreadCrumbModel;
                        if (model.ItemType == ApplicationEnums.ItemType.Folder)
                        {
                            lvAppList.Tag = model.AppName;
                            CurrentFolderID = model.ItemID;
                            IsSearchVisible(false);
                            // Browsing happens only from the root. If the folder has no apps the
                            // list is left as is, but IsFolderCollapsed still becomes false, so
                            // further folder clicks do nothing until BackToMainWindow.
                            if (IsFolderCollapsed) 
                            {

                                appListBrowse = UI_Common.GetFolderApps(model.AppName);

                                if (appListBrowse != null && appListBrowse.Count > 0)
                                {
                                    lvAppList.ItemsSource = appListBrowse;
                                    // Re-attaches the filter to the new collection's view when it
                                    // reaches the size threshold.
                                    IsSearchVisible();
                                    lvFolderList.Visibility = Visibility.Collapsed;
                                    ucbrdCrumb.CreateBreadCrumbFromList(AppEnvironment.BreadCrumbPath);
                                    ucbrdCrumb.ParentView = this;
                                    folderName = model.AppName;
                                    AppEnvironment.GetMainWindow.txtSearch.Focus();
                                }
                                IsFolderCollapsed = false;
                            }
                            _selectedAppIndex = 0;
                        }
                        else
                        {
                            // The flag lets LoadApps skip one reload on return, and the index
                            // drives the scroll back to this form.
                            _isDoubleClicked = true;
                            _selectedAppIndex = model.ItemIndex;
                            OpenApp(model);
                        }
                    }
                    e.Handled = true;
                }

            }
            catch (Exception ex)
            {
                Logging.LogException("ucApplist", "lAppList_Click", ex);
            }
        }
        /// <summary>
        /// Opens the form carried in the popup's AppData.
        /// </summary>
        void _oucFolderInnerView_OpenSavedSubmPopup(object sender, RoutedEventArgs e)
        {
            UI_AppListModel item = ((ApplistEventArgs)e).AppData as UI_AppListModel;
            OpenApp(item);
        }

        /// <summary>
        /// Responses are fetched here to decide whether a retired form may still be opened: saved
        /// drafts keep it open, and the existing-submissions view then blocks new ones. The worker
        /// fetches them again and stores the item in listBoxItem for the completion handler. A
        /// Version that int.Parse cannot read throws; on the click path that is caught and logged.
        /// </summary>
        void OpenApp(UI_AppListModel listBoxItem)
        {
            var formData = VMForm.GetFormData(listBoxItem.ItemID);
            savedSubms = ResponseManager.GetResponses(Common.Enumeration.SUBMISSION_TYPE.WEB_FORM, false, listBoxItem.ParentFormID, listBoxItem.AppName);
            if (savedSubms.Count == 0)
            {
                // Example: Status "retired" in any case, or Version "0", blocks a form with no
                // drafts; Status "Active" with Version "3" proceeds.
                if (formData.Status.Equals("Retired", StringComparison.CurrentCultureIgnoreCase) || int.Parse(formData.Version) <= 0)
                {
                    MessageService.ShowMessage("Form Retired", "This form has been retired, please select another form.",
                       ExMsgStyling.OKOnly, new List<string> { "OK" }, MessageBoxSize.Small, null);
                    return;
                }
            }
            AppEnvironment.SubmissionType = ApplicationEnums.SubmissionTypes.NewWebFormSubmission;
            currentClickedItem = listBoxItem;
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(oBackgroundWorker_DoWork);
            AppEnvironment.GetMainWindow.IsShowProgress(true);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(oBackgroundWorker_RunWorkerCompleted);
            bgw.RunWorkerAsync(listBoxItem);

        }

        /// <summary>
        /// Kept until BackToMainWindow clears it.
        /// </summary>
        ucExistingSubmissions oucExistingSubmissions;
        List<ResponseViewModel> savedSubms;
        /// <summary>
        /// Runs on the UI thread after DoWork, so the fields set there (listBoxItem, savedSubms)
        /// are filled.
        /// </summary>
        void oBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (savedSubms != null && savedSubms.Count > 0)
                {
                    FormManager.FormID = listBoxItem.ItemID;
                    var formData = VMForm.GetFormData(FormManager.FormID);
                    // Example: Status "Active" with Version "2" gives true; Version "0" or a
                    // Retired status gives false and hides the add-new choice.
                    bool canAddSubms = !formData.Status.Equals("Retired", StringComparison.CurrentCultureIgnoreCase) && int.Parse(formData.Version) > 0;
                    oucExistingSubmissions = new ucExistingSubmissions(savedSubms, canAddSubms, formData);
                    oucExistingSubmissions.AddNewSubmission += new RoutedEventHandler(oucExistingSubmissions_AddNewSubmission);
                    oucExistingSubmissions.OpenSubmission += new RoutedEventHandler(oucExistingSubmissions_OpenSubmission);
                    ApplistEventArgs args = new ApplistEventArgs(OpenSavedSubmUIEvent);
                    args.AppData = oucExistingSubmissions;
                    RaiseEvent(args);
                }
                else
                {
                    ResponseManager.CurrentResponse = null;
                    StartApp(listBoxItem);
                    // The offsets are taken here, as the form starts, for LoadApps to restore on
                    // return.
                    verticalOffset = scrollMain.VerticalOffset;
                    horOffset = scrollMain.HorizontalOffset;
                }
            }));

        }

        /// <summary>
        /// Written by DoWork on the worker thread and read by the completion handler.
        /// </summary>
        UI_AppListModel listBoxItem;
        void oBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            listBoxItem = e.Argument as UI_AppListModel;
            savedSubms = ResponseManager.GetResponses(Common.Enumeration.SUBMISSION_TYPE.WEB_FORM, false, listBoxItem.ParentFormID, listBoxItem.AppName);
        }


        /// <summary>
        /// Data holds the response ID as a string; the response is loaded and reopened for editing.
        /// </summary>
        void oucExistingSubmissions_OpenSubmission(object sender, RoutedEventArgs e)
        {
            var respID = ((Canvas.FieldFactory.Common.RoutedCustomEventArgs)e).Data as string;
            var respVM = ResponseManager.GetResponseByID(respID, true);
            OpenEditApp(respVM);
        }

        public void OpenEditApp(ResponseViewModel response, UI_AppListModel item = null, bool isEditingCompletedSubm = false)
        {
            // A completed response opens as a draft copy from the start. The stored original stays
            // completed; only the copy's save or final submission replaces it.
            if (response.ResponseStatus == 1)
            {
                response.ResponseSavedSectionIndex = 0;
                response.ResponseSavedSheetIndex = 0;
                response.ResponseStatus = 0;
            }

            // The completed-to-draft reset above changes the caller's response object before this
            // copy is made.
            ResponseManager.CurrentResponse = ResponseManager.CopyResponse(response, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            // Only when editing a completed submission is its original's ID kept; otherwise the
            // pending ID is cleared.
            AppEnvironment.LastPendingSubmID = isEditingCompletedSubm ? response.ResponseID : "";
            AppEnvironment.AutoSaved = ResponseManager.CurrentResponse.ResponseName;

            // Empty fields fall back to "No reason given." and "Unknown" in the message.
            if (response.ResponseHandOffRejected == 1)
            {
                var reason = string.IsNullOrEmpty(response.ResponseHandOffRejectNote) ? "No reason given." : response.ResponseHandOffRejectNote;
                var rejector = string.IsNullOrEmpty(response.ResponseHandOffRejectName) ? "Unknown" : response.ResponseHandOffRejectName;
                var message = "Your handoff was rejected by " + rejector + " with the following note:\n\n" + reason;
                MessageService.ShowMessage("Handoff Rejected", message);
            }

            if (item != null)
            {
                currentClickedItem = item;
            }

            var form = currentClickedItem;
            // Example: a response for form 12 opened while item 7 is current looks form 12 up
            // among all forms; if no match is found, item 7 starts.
            if (form.ItemID != response.ResponseFormID)
            {
                var allForms = VMForm.GetAllForms(true);
                foreach (var formItem in allForms)
                {
                    if (response.ResponseFormID == formItem.ItemID)
                    {
                        form = formItem;
                        break;
                    }
                }
            }
            // BGW_DoWork copies this flag to the viewer and then clears it.
            form.IsEditingCompletedSubmission = isEditingCompletedSubm;
            StartApp(form);
        }

        /// <summary>
        /// A null current response makes the viewer start a new submission.
        /// </summary>
        void oucExistingSubmissions_AddNewSubmission(object sender, RoutedEventArgs e)
        {
            ResponseManager.CurrentResponse = null;
            StartApp(currentClickedItem);
        }


        /// <summary>
        /// The worker builds the viewer; its completion hides the progress indicator.
        /// </summary>
        void StartApp(UI_AppListModel listBoxItem)
        {
            AppEnvironment.GetMainWindow.IsShowProgress(true);
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(BGW_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BGW_RunWorkerCompleted);
            AppEnvironment.GetMainWindow.IsShowProgress(true);
            bgw.RunWorkerAsync(listBoxItem);

        }

        /// <summary>
        /// Reloads the list through the instance the constructor registered.
        /// </summary>
        private static void SaveFormsInstance_WindowClosing(object sender, RoutedEventArgs e)
        {
            if (AppEnvironment.AppListScreenInstance != null)
            {
                AppEnvironment.AppListScreenInstance.RefreshScreen(FormManager.FormID);
            }
        }
        void BGW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                AppEnvironment.GetMainWindow.IsShowProgress(false);
            }));
        }

        /// <summary>
        /// GetAppViewer runs on the worker thread; the flag copy and the event run on the UI
        /// thread. A null viewer raises no event.
        /// </summary>
        void BGW_DoWork(object sender, DoWorkEventArgs e)
        {
            ApplistEventArgs args = new ApplistEventArgs(AppOpeningEvent);
            UI_AppListModel formModel = e.Argument as UI_AppListModel;
            args.AppData = FormManager.GetAppViewer(formModel.ItemID);

            this.Dispatcher.Invoke(new Action(() =>
            {
                if (args.AppData != null)
                {
                    ((ucCanvasAppViewer)args.AppData).IsEditingCompletedSubm = formModel.IsEditingCompletedSubmission;
                    // The app's model is shared: its next plain opening edits no completed submission.
                    formModel.IsEditingCompletedSubmission = false;
                    // A missing response is only logged; the event is raised either way, as it is
                    // for new submissions.
                    if (ResponseManager.CurrentResponse == null)
                    {
                        Logging.LogException("ucAppList", "Response null", new Exception("response null"));
                    }
                    RaiseEvent(args);
                }

            }));

        }

        private void oucFolderInnerView_Closing(object sender, RoutedEventArgs e)
        {
            BackToMainWindow();
        }

        /// <summary>
        /// Returns to the root view: it clears the breadcrumb, folder name and submissions control,
        /// resets the root path, restarts the logout timer and reloads through LoadApps.
        /// </summary>
        public void BackToMainWindow()
        {
            IsSearchVisible(true);
            lvAppList.Tag = 0;
            lvAppList.Visibility = Visibility.Visible;
            // An empty search text is not null, so it keeps the folder row hidden; UserFilter then
            // passes every form and no folder.
            lvFolderList.Visibility = _searchText == null ? Visibility.Visible : Visibility.Collapsed;
            ucbrdCrumb.lstBreadCrumb.ItemsSource = null;
            folderName = "";
            AppEnvironment.GetMainWindow.btnSearch.Visibility = Visibility.Visible;
            IsFolderCollapsed = true;
            AppEnvironment.GetMainWindow.IsClickAllowed = true;
            oucExistingSubmissions = null;
            SetBreadCrumb();
            AppEnvironment.GetMainWindow.LogOutTimerStart();
            LoadApps();
            AppEnvironment.GetMainWindow.SearchVisibilityOnBack(AppEnvironment.GetMainWindow.tbitmMyApps);
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (lvAppList.ItemsSource != null)
            {
                CollectionViewSource.GetDefaultView(lvAppList.ItemsSource).Refresh();
            }
        }

        /// <summary>
        /// Items.Count counts what the view shows, so it reflects the search only when UserFilter
        /// is attached to the current collection's view. With no ItemsSource the count is 0.
        /// </summary>
        public void FilterApps(string appName, out int appCount)
        {
            _searchText = appName;
            AppEnvironment.SearchValueForAppScreen = appName;
            appCount = 0;
            if (lvAppList.ItemsSource != null)
            {
                CollectionViewSource.GetDefaultView(lvAppList.ItemsSource).Refresh();
                appCount = lvAppList.Items.Count;
            }
        }
        bool UserFilter(object item)
        {
            // Example: "aud" matches a form named "Site Audit" in any case, but never a folder,
            // whatever its name.
            return (_searchText == null) || (((item as UI_AppListModel).AppName.IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0) && (item as UI_AppListModel).ItemType == ApplicationEnums.ItemType.App);

        }

        private void IsSearchVisible(bool isVisible = true)
        {
            // Convert.ToInt32 gives 0 for a missing setting, so the filter is then always
            // attached; a non-numeric value throws.
            int maxAppCountForSearching = Convert.ToInt32(ConfigurationSettings.AppSettings["MaxAppCountForSearching"]);
            if (isVisible)
            {
                // Example: with a threshold of 10, twelve items attach the filter and four do not.
                // With false nothing but the setting read happens.
                int appCount = lvAppList.Items.Count;
                AppEnvironment.GetMainWindow.SetCompleteSubmissionCount = ResponseManager.GetResponeseCount(Common.Enumeration.RESPONSE_STATUS.COMPLETED);
                if (appCount >= maxAppCountForSearching)
                {
                    InitiateAppSearch();
                }
            }
        }



        internal void RefreshFolderView()
        {
            // Rebinds the open folder's apps, even an empty result, unlike the click path, which
            // needs at least one app.
            var appListBrowse = UI_Common.GetFolderApps(folderName);
            if (appListBrowse != null)
            {
                lvAppList.ItemsSource = appListBrowse;
                IsSearchVisible();
            }
        }

        public void InitiateSearch()
        {
            InitiateAppSearch();
        }

        /// <summary>
        /// Write-only; the value is applied only at the root, so inside a folder the folder row
        /// stays collapsed.
        /// </summary>
        public Visibility IsFoldersVisible
        {
            set
            {
                if (IsFolderCollapsed)
                {
                    lvFolderList.Visibility = value;
                }

            }
        }
    }
}
