/*
 * Shows the user's submission history as a paged list with filter, refresh, view, edit and new
 * actions. Filter values live in static VMSubmissionHistory properties and paging in
 * AppEnvironment, so they outlast any one instance of the control. The constructor and
 * ReloadHistory reset paging. Further pages are requested by raising SyncClick from the scroll
 * handler, and an outside handler must then call RefreshSubmissionList to hide progress and
 * re-enable scrolling. Edit and new actions store the chosen submission's IDs in AppEnvironment
 * before raising GetEditItem; viewing loads the PDF on a BackgroundWorker and opens it back on the
 * UI thread.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Canvas.CommonLibrary;
using Canvas.Common;
using Canvas.Extensions;
using Canvas.ViewModel;

#endregion

namespace Canvas.UserControls
{ 
    public partial class ucSubmissionHistory : UserControl, INotifyPropertyChanged
    {
        #region Constant

        private const string DISPLAY_FILTER_DATE_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// Format of the stored FromDate and ToDate filter strings; SetFilterOnScreen parses them
        /// with it and redisplays them in the current culture's short date form.
        /// </summary>
        private const string SYNC_FILTER_DATE_FORMAT = "yyyy-MM-dd";

        #endregion

        #region private variables       
        
        /// <summary>
        ///  ucFilterHistory
        /// </summary>
        ucFilterHistory oucFilterHistory;
        /// <summary>
        /// List of SyncRequests
        /// </summary>
        public ArrayList SyncRequests;

        Views.wndUCHostWindow owndUCHostWindow;

        /// <summary>
        /// Variables used to store filters
        /// </summary>
        private string FromDate, ToDate, SearchText;

       

        /// <summary>
        /// Observable collection of submissionHistoryData
        /// </summary>
        public ObservableCollection<VMSubmissionHistory> submissionHistoryData;

        /// <summary>
        /// Static, so it is shared by every instance. ReloadHistory sets it and LoadHistory reads
        /// it, so the "no items" message shows only after an explicit reload, not on a plain first
        /// load.
        /// </summary>
        private static bool _isLoadClicked = false;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public event RoutedEventHandler AppOpening
        {
            add { AddHandler(AppOpeningEvent, value); }
            remove { RemoveHandler(AppOpeningEvent, value); }
        }

        public static RoutedEvent AppOpeningEvent =
            EventManager.RegisterRoutedEvent("AppOpening", RoutingStrategy.Bubble, typeof(ApplistEventArgs),
                                             typeof(ucSubmissionHistory));

        public event RoutedEventHandler FilterClick
        {
            add { AddHandler(FilterClickEvent, value); }
            remove { RemoveHandler(FilterClickEvent, value); }
        }

        /// <summary>
        /// Registered under the name "Click" with ucFilterHistory as owner. SyncClickEvent below
        /// also uses "Click" but has this control as owner, which keeps the two events distinct.
        /// </summary>
        public static RoutedEvent FilterClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(ucFilterHistory));

        public event RoutedEventHandler GetEditItem
        {
            add { AddHandler(GetEditItemEvent, value); }
            remove { RemoveHandler(GetEditItemEvent, value); }
        }

        /// <summary>
        /// Direct routing: only handlers attached to this control itself receive it; ancestors do
        /// not.
        /// </summary>
        public static RoutedEvent GetEditItemEvent =
            EventManager.RegisterRoutedEvent("GetEditItem", RoutingStrategy.Direct, typeof(RoutedEventHandler),
                                             typeof(ucSubmissionHistory));

        public event RoutedEventHandler SyncClick
        {
            add { AddHandler(SyncClickEvent, value); }
            remove { RemoveHandler(SyncClickEvent, value); }
        }

        /// <summary>
        /// Raised both by a full reload (current page reset to 1) and by the infinite scroll (page
        /// incremented), so a handler can tell the two apart by
        /// AppEnvironment.SubmissionListCurrentPage.
        /// </summary>
        public static RoutedEvent SyncClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(ucSubmissionHistory));

        private bool _isLargeHistoryViewEnabled;

        /// <summary>
        /// Set from UserControl_SizeChanged; the change notification lets XAML bindings against
        /// this control switch layout.
        /// </summary>
        public bool IsLargeHistoryViewEnabled
        {
            get { return _isLargeHistoryViewEnabled; }
            set
            {
                this._isLargeHistoryViewEnabled = value;
                this.NotifyPropertyChanged("IsLargeHistoryViewEnabled");
            }
        }

        #endregion

        #region Constructor

        public ucSubmissionHistory()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read IsLargeHistoryViewEnabled.
            this.DataContext = this;
            // For a user without admin edit rights, the static AllUsers filter is forced to false,
            // so a value left over from an earlier session state cannot show other users' history.
            if (AppEnvironment.User.AllowAdminEdit)
            {
                AllUsersHisttoryOption.Visibility = Visibility.Visible;
            }
            else
            {
                VMSubmissionHistory.AllUsers = false;
                chkAllUsers.IsChecked = false;
                AllUsersHisttoryOption.Visibility = Visibility.Collapsed;
            }
            LoadHistory();
        }

        #endregion

        #region Screen Load, Show data on screen

        /// <summary>
        /// Loads the history.
        /// </summary>
        private void LoadHistory()
        {
            SetFilterOnScreen();
            this.lstSubmissions.ItemsSource = null;
            AppEnvironment.SubmissionListCurrentPage = 1;
            // Passing null asks for a fresh collection; the result is used directly, so it must
            // not be null.
            submissionHistoryData = UI_SubmissionHistory.LoadSubmitHistory(null);
            AppEnvironment.SubmissionType = ApplicationEnums.SubmissionTypes.None;
         
            if (submissionHistoryData.Count > 0)
            {
                this.lstSubmissions.ItemsSource = submissionHistoryData;
                // Sets the current page to the number of 25-item pages already held, e.g. 60 items
                // gives 60/25 = 2 with remainder 10, so page 3; 50 items gives exactly page 2.
                int page = submissionHistoryData.Count/25;
                AppEnvironment.SubmissionListCurrentPage = (submissionHistoryData.Count%25 == 0) ? page : page + 1;
            }
            else
            {
                // The flag is cleared only in this branch, so after a reload that returned rows it
                // stays set until a later empty load.
                if (_isLoadClicked)
                {
                    tbNoItemMsg.Visibility = Visibility.Visible;
                    _isLoadClicked = false;
                    
                }
            }
           
        }

        /// <summary>
        /// Sets the filter on screen.
        /// </summary>
        private void SetFilterOnScreen()
        {
            // Copies the static filter into the fields and header labels, so the header reflects
            // filters set in an earlier instance or by ucFilterHistory.
            FromDate = VMSubmissionHistory.FromDate;
            ToDate = VMSubmissionHistory.ToDate;
            SearchText = VMSubmissionHistory.SearchText;
            chkAllUsers.IsChecked = VMSubmissionHistory.AllUsers;
            if (!string.IsNullOrEmpty(FromDate))
            {
                tbFrom.Text = "From: ";
                DateTime? dtFrom = Parser.GetDateTime(FromDate, SYNC_FILTER_DATE_FORMAT);
                // A string that does not parse in yyyy-MM-dd leaves the date label empty instead
                // of throwing.
                tbFromDate.Text = dtFrom.HasValue ? dtFrom.Value.ToShortDateString() : string.Empty;
            }
            if (!string.IsNullOrEmpty(ToDate))
            {
                tbTo.Text = "To: ";
                DateTime? dtTo = Parser.GetDateTime(ToDate, SYNC_FILTER_DATE_FORMAT);
                tbToDate.Text = dtTo.HasValue ? dtTo.Value.ToShortDateString() : string.Empty;
            }
            // The date line is shown if either bound is set, e.g. only ToDate gives "To: " with no
            // from date.
            if (!string.IsNullOrEmpty(FromDate) || !string.IsNullOrEmpty(ToDate))
            {
                tbDate.Visibility = Visibility.Visible;
            }
            else
            {
                tbDate.Visibility = Visibility.Collapsed;
            }
            if (!string.IsNullOrEmpty(VMSubmissionHistory.AppsName))
            {
                tbApp.Visibility = Visibility.Visible;
                runAppLbl.Text = "Forms: ";
                runAppName.Text = VMSubmissionHistory.AppsName;
            }
            else
            {
                tbApp.Visibility = Visibility.Collapsed;
            }
            if (!string.IsNullOrEmpty(SearchText))
            {
                tbSearchText.Visibility = Visibility.Visible;
                runSearchText.Text = SearchText;
                // Also puts the text back into the search box, because ReloadHistory reads the
                // filter from txtSearch.Text and would otherwise clear it.
                txtSearch.Text = SearchText;
            }
            else
            {
                tbSearchText.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Function to Load the Next Page (Infinite Scroll)
        /// </summary>
        /// 
        #region Infinite Scroll

        private void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a ScrollViewer may raise this handler; any other sender throws on the cast.
            ScrollViewer scroll = (ScrollViewer) sender;

            // A load starts only when the view is less than 50 pixels from the bottom, or at it.
            // If every entry fits without scrolling, ScrollableHeight is 0 and no further page
            // loads. A visible adorner or reaching the last page also blocks it.
            if (scroll.ScrollableHeight > 0 && (scroll.ScrollableHeight - scroll.VerticalOffset) < 50
                && !ucLoadingAdorner.IsAdornerVisible && AppEnvironment.SubmissionListCurrentPage < AppEnvironment.SubmissionListTotalPage)
            {
                // Disabling the viewer stops further ScrollChanged events from requesting the same
                // page again while this one loads; RefreshSubmissionList re-enables it.
                this.scroll.IsEnabled = false;
                // Incremented before raising SyncClick so the handler sees the page to fetch.
                AppEnvironment.SubmissionListCurrentPage++;
                AppEnvironment.GetMainWindow.IsShowProgress(true);
                this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
            }
            
        }

        #endregion

        #region Refresh and filter events

        /// <summary>
        /// Function fired when user clicks on filter button
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            // Dims the main window while the modal filter window is open; ShowDialog blocks until
            // that window closes, and opacity is restored after it returns.
            Application.Current.MainWindow.Opacity = 0.5;
            oucFilterHistory = new ucFilterHistory();
            owndUCHostWindow = new Views.wndUCHostWindow();
            owndUCHostWindow.Owner = AppEnvironment.GetMainWindow;
            oucFilterHistory = new ucFilterHistory();
            // Handlers are attached before ShowDialog, since both filter events arrive while the
            // dialog is open.
            oucFilterHistory.ClosingFilter += FilterHistory_Closing;
            oucFilterHistory.ApplyingFilter += FilterHistory_Applying;
            owndUCHostWindow.grdMain.Children.Add(oucFilterHistory);
            owndUCHostWindow.grdMain.SetValue(Grid.ColumnSpanProperty, 2);
            oucFilterHistory.SetValue(Grid.ColumnSpanProperty, 2);
            oucFilterHistory.Margin = new System.Windows.Thickness(0, 25, 0, 0);
            owndUCHostWindow.Height = 430.00;
            Grid.SetRow(oucFilterHistory, 0);
            owndUCHostWindow.ShowDialog();
            Application.Current.MainWindow.Opacity = 1;
        }

        /// <summary>
        /// Ends a page load started by scroll_ScrollChanged: passes the bound collection rather
        /// than null as LoadHistory does, then hides the progress indicator and re-enables
        /// scrolling.
        /// </summary>
        public void RefreshSubmissionList()
        {
            UI_SubmissionHistory.LoadSubmitHistory(submissionHistoryData);
            AppEnvironment.GetMainWindow.IsShowProgress(false);
            scroll.IsEnabled = true;
        }


        /// <summary>
        /// Function fired on custom event exposed on teh ucFilter control
        /// </summary>
        private void FilterHistory_Closing(object sender, RoutedEventArgs e)
        {
            CloseFilterScreen();
        }

        /// <summary>
        /// Guards on the host window because it is created only by btnFilter_Click. The list,
        /// scroll viewer and adorner take this control's own visibility; the filter control is
        /// detached from the host grid and dropped.
        /// </summary>
        private void CloseFilterScreen()
        {
            if (owndUCHostWindow != null)
            {
                owndUCHostWindow.Close();
                lstSubmissions.Visibility = this.Visibility;
                scroll.Visibility = this.Visibility;
                ucLoadingAdorner.Visibility = this.Visibility;
                grdHeader.Visibility = Visibility.Visible;
                if (owndUCHostWindow.grdMain.Children.Contains(oucFilterHistory))
                {
                    owndUCHostWindow.grdMain.Children.Remove(oucFilterHistory);
                    oucFilterHistory = null;
                }
            }
        }

        /// <summary>
        /// Function fired on custom event exposed on teh ucFilter control
        /// </summary>
        private void FilterHistory_Applying(object sender, RoutedEventArgs e)
        {
            // Closes the dialog first, then reloads using whatever filter values
            // VMSubmissionHistory now holds.
            CloseFilterScreen();
            ReloadHistory();
        }

        /// <summary>
        /// Function fired when user clicks on refresh button
        /// </summary>
        private void LoadHistory_Click(object sender, RoutedEventArgs e)
        {
            ReloadHistory();
        }

        /// <summary>
        /// Starts a full reload: paging goes back to page 1 with total 0, the cached list is
        /// cleared, and the search box and all-users check box are written to the static filter
        /// before SyncClick is raised.
        /// </summary>
        public void ReloadHistory()
        {
            _isLoadClicked = true;
            AppEnvironment.SubmissionListTotalPage = 0;
            AppEnvironment.SubmissionListCurrentPage = 1;
            AppEnvironment.SubmissionList.Clear();
            VMSubmissionHistory.SearchText = txtSearch.Text;
            // An indeterminate (null) check box counts as all users.
            VMSubmissionHistory.AllUsers = chkAllUsers.IsChecked.HasValue ? chkAllUsers.IsChecked.GetValueOrDefault() : true;

            this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
        }

        #endregion

        #region Submission Event Functions

        /// <summary>
        /// Gets the data context.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        private VMSubmissionHistory GetDataContext(object sender)
        {
            if (sender is Button)
            {
                return (sender as Button).DataContext as VMSubmissionHistory;
            }
            else if (sender is Border)
            {
                return (sender as Border).DataContext as VMSubmissionHistory;
            }
            return null;
        }

        /// <summary>
        /// Function that load the submission in view mode
        /// </summary>
        private void ViewSubmission(object sender)
        {
            VMSubmissionHistory oVMSubmissionHistory = GetDataContext(sender);
			// Does nothing unless the row allows viewing.
			if (oVMSubmissionHistory != null  && oVMSubmissionHistory.CanView)
			{
				BackgroundWorker oBackGroundWorker = new BackgroundWorker();
				oBackGroundWorker.DoWork += oBackGroundWorker_DoWork;
				oBackGroundWorker.RunWorkerCompleted += oBackGroundWorker_RunWorkerCompleted;
				AppEnvironment.GetMainWindow.IsShowProgress(true);
				// The worker receives no argument, so the selected submission reaches it only
				// through AppEnvironment.SubmissionGUID, set before it starts.
				AppEnvironment.SubmissionGUID = oVMSubmissionHistory.SubmGuid;
				oBackGroundWorker.RunWorkerAsync();
			}
        }

        /// <summary>
        /// Fire when user clicks on view button
        /// </summary>
        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            ViewSubmission(sender);
        }

        private void oBackGroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Helper.ShowPDFSubmissions();
        }

        private void oBackGroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hides progress and opens the PDF through the control's Dispatcher, so this UI work
            // runs on the control's thread.
            this.Dispatcher.Invoke(new Action(() =>
                                                  {
                                                      AppEnvironment.GetMainWindow.IsShowProgress(false);
                                                      Helper.OpenPdf();
                                                  }));
        }

        /// <summary>
        /// Function that load the submission submission into edit dashboard
        /// </summary>
        private void EditSubmission(object sender)
        {
            VMSubmissionHistory oVMSubmissionHistory = GetDataContext(sender);
			if (oVMSubmissionHistory != null && oVMSubmissionHistory.CanEdit)
			{
				// The mode is stored before LoadSubmisson raises GetEditItem, so a handler reads
				// Edit here and New in NewSubmission.
				AppEnvironment.SubmissionType = ApplicationEnums.SubmissionTypes.Edit;
				LoadSubmisson(oVMSubmissionHistory);
			}
        }

        /// <summary>
        /// Fire when user clicks on edit button
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditSubmission(sender);
        }

        /// <summary>
        /// Function that load the submission submission into edit dashboard
        /// </summary>
        private void NewSubmission(object sender)
        {
            VMSubmissionHistory oVMSubmissionHistory = GetDataContext(sender);
			if (oVMSubmissionHistory != null && oVMSubmissionHistory.CanAddNew)
			{
				AppEnvironment.SubmissionType = ApplicationEnums.SubmissionTypes.New;
				LoadSubmisson(oVMSubmissionHistory);
			}
        }

        /// <summary>
        /// Fire when user clicks on new button
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewSubmission(sender);
        }

        /// <summary>
        /// Function that open the related submission related to the type
        /// </summary>
        /// <param name="vMSubmissionHistory"></param>
        private void LoadSubmisson(VMSubmissionHistory vMSubmissionHistory)
        {
			if (vMSubmissionHistory != null)
			{
				// Form and submission IDs are stored before GetEditItem is raised, so its handlers
				// can read them. IsAdminEditSubmission mirrors the static AllUsers filter.
				AppEnvironment.EditSubmissionFormID = vMSubmissionHistory.FormID;
				AppEnvironment.EditSubmissionSubmID = vMSubmissionHistory.SubmGuid;
				this.RaiseEvent(new RoutedEventArgs(GetEditItemEvent));
				AppEnvironment.IsEditSubmission = true;
				AppEnvironment.IsAdminEditSubmission = VMSubmissionHistory.AllUsers;
			}
        }

        #endregion

        #region Mouse Click events

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Strictly greater: 1031 pixels enables the large view, 1030 does not.
            if (ActualWidth > 1030)
            {
                IsLargeHistoryViewEnabled = true;
            }
            else
            {
                IsLargeHistoryViewEnabled = false;
            }
        }

        private void BrdHistoryDetails_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewSubmission(sender);
            // Marking the click handled stops it bubbling to ancestor elements that also handle
            // MouseLeftButtonDown, so one click triggers one action.
            e.Handled = true;
        }

        private void ViewBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewSubmission(sender);
            e.Handled = true;
        }

        private void EditBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EditSubmission(sender);
            e.Handled = true;
        }

        private void AddBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NewSubmission(sender);
            e.Handled = true;
        }

        #endregion

        #region Textbox event

        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter reloads; other keys just edit the search text, which ReloadHistory reads
            // when it runs.
            if (e.Key == Key.Return)
            {
                ReloadHistory();
            }
        }
        #endregion
    }
}
