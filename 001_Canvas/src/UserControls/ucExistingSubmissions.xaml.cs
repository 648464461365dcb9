using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.Extensions;
using Canvas.FieldFactory.Common;
using Canvas.MessageServices;
using Canvas.Views;
using System.Timers;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucExistingSubmissions.xaml
    /// </summary>
    public partial class ucExistingSubmissions : UserControl
    {
        #region Events
        #region AddNewSubmission
        public static readonly RoutedEvent AddNewSubmissionEvent =
        EventManager.RegisterRoutedEvent("AddNewSubmission", RoutingStrategy.Direct, typeof(RoutedEventArgs), typeof(ucExistingSubmissions));

        public event RoutedEventHandler AddNewSubmission
        {
            add { AddHandler(AddNewSubmissionEvent, value); }
            remove { RemoveHandler(AddNewSubmissionEvent, value); }
        }
        #endregion
        #region OpenSubmission
        public static readonly RoutedEvent OpenSubmissionEvent =
        EventManager.RegisterRoutedEvent("OpenSubmission", RoutingStrategy.Direct, typeof(RoutedCustomEventArgs), typeof(ucExistingSubmissions));

        public event RoutedEventHandler OpenSubmission
        {
            add { AddHandler(OpenSubmissionEvent, value); }
            remove { RemoveHandler(OpenSubmissionEvent, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Gets or sets list of submission in the this control
        /// </summary>
        public ObservableCollection<SubmissionDetailModel> SubmissionList
        {
            get { return submissionList; }
            set { submissionList = value; }
        }

        // Collection of submission detail i.e. Saved, Dispatches and Handoffs
        private ObservableCollection<SubmissionDetailModel> submissionList = new ObservableCollection<SubmissionDetailModel>();

        private static List<SubmissionListModel> AllFutureDispatches { get; set; }
        private static Timer FutureDispatchTimer { get; set; }
        private static ElapsedEventHandler FutureDispatchHandler { get; set; }
        private DateTime NearestFutureDispatchSchedule { get; set; }

        private static VMForm _vMForm;

        #region Constructor
        public ucExistingSubmissions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overloaded constructor for existing user control
        /// </summary>
        /// <param name="responseList"> passed list of responses</param>
        /// <param name="allowNew"> this form allow multple then allow new button visibility is true</param>
        public ucExistingSubmissions(List<ResponseViewModel> responseList, bool allowNew, VMForm vMForm)
        {
            InitializeComponent();
            bCrumb.ParentView = this;

            // AllFutureDispatches and the timer are static and shared by every instance. Building
            // a new list here drops any pending entries left by an earlier screen.
            // MapSubmissionData then fills it again, so this line must run before that call.
            AllFutureDispatches = new List<SubmissionListModel>();
            _vMForm = vMForm;

            MapSubmissionData(responseList);

            if (AllFutureDispatches.Count > 0)
            {
                // The earliest date of the future items, whatever their order in the response
                // list, opens the timer's gate.
                NearestFutureDispatchSchedule = AllFutureDispatches.Min(s => s.ScheduleDateTime);

                // The static timer serves the last screen opened: its handler replaces the one an
                // earlier screen added.
                StartDispatchTimer();
            }
            else
            {
                // Stopping timer instance when no anymore is needed
                if (FutureDispatchTimer != null)
                    FutureDispatchTimer.Stop();
            }

            // It is Important for this AppEnvironment.BreadCrumbPath list on this screen to have item because "Open App" is already defined on existing app
            bCrumb.CreateBreadCrumbFromList(AppEnvironment.BreadCrumbPath);

            // SubmissionList is replaced inside MapSubmissionData, so the binding must be set
            // after that call to see the final collection.
            icListViewItemControl.ItemsSource = SubmissionList;

            // Hide new submission button, if application is not allowed to create new
            if (!allowNew)
                btnCreateNewApp.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
        
        /// <summary>
        /// Segregate responses based on the type by Saved, Dispatches and Handoffs
        /// </summary>
        /// <param name="responseList">Collection of responses</param>
        private void MapSubmissionData(List<ResponseViewModel> responseList)
        {
            SubmissionDetailModel oSavedModel = new SubmissionDetailModel();
            SubmissionDetailModel oDispatchedModel = new SubmissionDetailModel();
            SubmissionDetailModel oHandOffModel = new SubmissionDetailModel();
            SubmissionListModel oSubmissionListModel = null;

            // Define each model with submission type 
            oSavedModel.SubmissionType = ApplicationEnums.SubmissionDetailType.Saved;
            oDispatchedModel.SubmissionType = ApplicationEnums.SubmissionDetailType.Dispatched;
            oHandOffModel.SubmissionType = ApplicationEnums.SubmissionDetailType.HandOff;

            // Segregate response based on the submission type
            foreach (var response in responseList)
            {
                // Handoff is tested before the dispatch branch. A rejected handoff, where
                // ResponseHandOffRejected is 1, lands in HandOff even when its handoff ID is 0.
                // Anything that is neither saved nor a handoff counts as dispatched.
                if (IsSavedSubmission(response))
                {
                    if (oSavedModel.SubmissionListItems == null)
                        oSavedModel.SubmissionListItems = new ObservableCollection<SubmissionListModel>();

                    // MapSubmissionList ignores the model passed in and always returns a new one,
                    // so each row gets its own object.
                    oSubmissionListModel = MapSubmissionList(oSubmissionListModel, response);
                    oSubmissionListModel.IconSource = "/Images/saved.png";
                    oSavedModel.SubmissionListItems.Add(oSubmissionListModel);
                }
                else if (IsHandoff(response))
                {
                    if (oHandOffModel.SubmissionListItems == null)
                        oHandOffModel.SubmissionListItems = new ObservableCollection<SubmissionListModel>();

                    oSubmissionListModel = MapSubmissionList(oSubmissionListModel, response);

                    if (oSubmissionListModel.SelectedresponseViewModel.ResponseHandOffRejected == 1)
                        oSubmissionListModel.IconSource = "/Images/RejectedWorkflow.png";
                    else
                        oSubmissionListModel.IconSource = "/Images/Handoffs.png";

                    oHandOffModel.SubmissionListItems.Add(oSubmissionListModel);
                }
                else
                {
                    if (oDispatchedModel.SubmissionListItems == null)
                        oDispatchedModel.SubmissionListItems = new ObservableCollection<SubmissionListModel>();

                    oSubmissionListModel = MapSubmissionList(oSubmissionListModel, response);
                    oSubmissionListModel.IconSource = "/Images/dispatches.png";
                    oDispatchedModel.SubmissionListItems.Add(oSubmissionListModel);
                }
            }

            // Initialize submission List
            SubmissionList = new ObservableCollection<SubmissionDetailModel>();

            // Add submission list only if is valid submission exist
            if (oSavedModel.SubmissionListItems != null && oSavedModel.SubmissionListItems.Count > 0)
                SubmissionList.Add(oSavedModel);

            // Add submission list only if is valid submission exist
            if (oDispatchedModel.SubmissionListItems != null && oDispatchedModel.SubmissionListItems.Count > 0)
                SubmissionList.Add(oDispatchedModel);

            // Add submission list only if is valid submission exist
            if (oHandOffModel.SubmissionListItems != null && oHandOffModel.SubmissionListItems.Count > 0)
                SubmissionList.Add(oHandOffModel);
        }

        /// <summary>
        /// Map SubmissionListModel
        /// </summary>
        /// <param name="oSubmissionListModel"></param>
        /// <param name="response"></param>
        private SubmissionListModel MapSubmissionList(SubmissionListModel oSubmissionListModel, ResponseViewModel response)
        {
            oSubmissionListModel = new SubmissionListModel();
            // FormVersion must not be null. For example, "1-2-0" shows as "120".
            oSubmissionListModel.AppVersion = response.FormVersion.Replace("-", "");
            oSubmissionListModel.AppName = response.ResponseName;

            // Get when is NOT NULL and
            // STARTS if scheduled date is greater than 0, meaning this submission is one of @Future Dispatch@
            if (response.ResponseScheduledAt > 0)
            {
                //Get when format
                var whenFormat = AppEnvironment.WhenFormat == 2 ? 2 : 1;

                // Convert from Unix
                DateTime scheduledDateTime = Common.Helpers.ConvertFromUnixTimestamp(response.ResponseScheduledAt);

                // Apply scheduled date time value
                oSubmissionListModel.ScheduleDateTime = scheduledDateTime;

                // Apply scheduled At label value
                oSubmissionListModel.ScheduleAt = UI_Common.GetTimeLabel(scheduledDateTime.ToString(), whenFormat);

                // Get are all @Future Date@ readible
                if (scheduledDateTime.Date > DateTime.Today)
                {
                    // Mark this submission as NOT readible to user
                    oSubmissionListModel.IsTodayDispatch = false;

                    // Add submissionListModel to global collection of submissions matching a @Future Date@ condition
                    if (!AllFutureDispatches.Contains(oSubmissionListModel))
                        AllFutureDispatches.Add(oSubmissionListModel);
                }
            }

            //Save whole response View model data too
            oSubmissionListModel.SelectedresponseViewModel = response;

            // ResponseDT must not be null. It is parsed with the invariant culture, so a
            // culture-specific date string can throw here.
            if (response.ResponseDT.Length > 0)
            {
                oSubmissionListModel.WhenSubmitted = "Saved at: " + UI_Common.GetTimeLabel(Convert.ToDateTime(response.ResponseDT, System.Globalization.CultureInfo.InvariantCulture)
                                                            .ToString(), AppEnvironment.WhenFormat);
            }
            else
            {
                oSubmissionListModel.WhenSubmitted = "";
            }

            return oSubmissionListModel;
        }

        #region Future Dispatch
        /// <summary>
        /// Start user interface responsive dispatch future interval timer
        /// </summary>
        private void StartDispatchTimer()
        {
            if (FutureDispatchTimer == null)
                FutureDispatchTimer = new Timer();

            // An earlier screen's handler is removed, so only this instance stays reachable from
            // the static timer.
            if (FutureDispatchHandler != null)
                FutureDispatchTimer.Elapsed -= FutureDispatchHandler;
            FutureDispatchHandler = new ElapsedEventHandler(Timer_Elapsed);
            FutureDispatchTimer.Elapsed += FutureDispatchHandler;
            // The timer ticks once a second on a thread-pool thread; its handler passes each tick
            // to the UI thread, where the constructor fills the shared list.
            FutureDispatchTimer.Interval = 1000; // Interval in milliseconds
            FutureDispatchTimer.Enabled = true;
            FutureDispatchTimer.AutoReset = true;
        }

        /// <summary>
        /// Date Equality condition will validate all future dispatches
        /// - So long as all future dispatches scheduled date is edible today rasie an event that update collection of @Tomorrow@ dispatch ui
        /// </summary>
        /// <param name="sender">Instance of Timer</param>
        /// <param name="e">Arguments</param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => Timer_Elapsed(sender, e)));
                return;
            }

            // Validate if scheduled date falls today or any date before
            if (DateTime.Today >= NearestFutureDispatchSchedule.ToLocalTime().Date)
            {
                // Find all submissions matching today date or any date before
                var todayFutureDispatches = AllFutureDispatches.FindAll(s => s.ScheduleDateTime.ToLocalTime().Date <= DateTime.Today && s.IsTodayDispatch == false);

                if (todayFutureDispatches != null && todayFutureDispatches.Count > 0)
                {
                    todayFutureDispatches.ForEach(s =>
                    {
                        // Mark this dispatches as readible
                        s.IsTodayDispatch = true;

                        // Trace schedule dispatch Info
                        TraceScheduledDispatch(s);
                    });

                    // Remove all submissions mathing Today condition from @Tomorrow@ dispatch 
                    AllFutureDispatches.RemoveAll(s => s.ScheduleDateTime.ToLocalTime().Date <= DateTime.Today);

                    // When the list empties, the nearest schedule keeps its old date. Later ticks
                    // pass the gate but find nothing to do.
                    if (AllFutureDispatches.Count > 0)
                    {
                        // Update nearest future dispatch in AllFutureDispatches
                        NearestFutureDispatchSchedule = AllFutureDispatches.Min(s => s.ScheduleDateTime);
                    }
                }
            }
        }

        /// <summary>
        /// Log A scheduled dispatcher
        /// </summary>
        /// <param name="submissionListModel"> Submission List Model that contains the following information necessarty for tracing
        /// AppName - Name of the Future dispatch
        /// ScheduleDateTime - Schedule Date and Time of Future dispatch
        /// </param>
        private static void TraceScheduledDispatch(SubmissionListModel submissionListModel)
        {
            Logging.LogMessage("ucExisitingSubmission.xaml.cs", string.Empty, string.Format(@"Future schedule dispatch name: {0} schedule at : {1} has been editable now", submissionListModel.AppName, submissionListModel.ScheduleDateTime), ApplicationEnums.LOG_LEVEL.INFO);
        }
        #endregion

        /// <summary>
        /// Verifies is this response set saved response
        /// </summary>
        /// <param name="response">response object</param>
        /// <returns>true if this is saved/false: sent submission</returns>
        private bool IsSavedSubmission(ResponseViewModel response)
        {
            // A response counts as saved only when it has no dispatch ID and is not a handoff.
            return response.ResponseDispatchID == 0 && IsHandoff(response) == false;
        }

        /// <summary>
        /// Verifies is the given response is a handoff
        /// - A Rejected submission is considered to be a HandOff
        /// </summary>
        /// <param name="response">response object</param>
        /// <returns>TRUE: is handoff / otherwise</returns>
        private bool IsHandoff(ResponseViewModel response)
        {
            // Handoff ID not 0 then this is handoff
            // is handoff rejected by default 1 then this is REJECTED HANDOFF
            return response.ResponseHandOffID != 0 || response.ResponseHandOffRejected == 1;
        }

        /// <summary>
        /// user control event call when creating new app from existing submissions user control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreateNewApp_Click_1(object sender, RoutedEventArgs e)
        {
            // The control takes itself out of the main window's grid before raising the event.
            // With Direct routing, only handlers attached to this control receive it.
            DetechItselfFromParent();
            // event to open new appplication
            RaiseEvent(new RoutedEventArgs(ucExistingSubmissions.AddNewSubmissionEvent));
        }

        /// <summary>
        /// Review app or open existing app from stack panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The same handler is wired to both Grid and Border cells. Any other sender type is
            // ignored, though the click is still marked handled.
            if (sender is Grid)
            {
                Open((sender as Grid).DataContext as SubmissionListModel);
            }
            else if (sender is Border)
            {
                Open((sender as Border).DataContext as SubmissionListModel);
            }

            // Marking the click handled keeps it from reaching the parent container.
            e.Handled = true;
        }

        /// <summary>
        /// Open button user control event call to open or review existing submissions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            var submissionListModel = (sender as Button).DataContext as SubmissionListModel;

            Open(submissionListModel);

            e.Handled = true;
        }

        /// <summary>
        /// Open selected submission
        /// </summary>
        /// <param name="submissionListModel">Selected submission</param>
        private void Open(SubmissionListModel submissionListModel)
        {
            // Validate condition that ensure submission is readible
            if (submissionListModel != null)
            {
                // Is submission readible x
                if (submissionListModel.IsTodayDispatch)
                {
                    // Only unlocked items are opened for editing. Locked future dispatches go to a
                    // read-only review instead.
                    DetechItselfFromParent();

                    // Raise an event to open submission
                    RaiseEvent(new RoutedCustomEventArgs(OpenSubmissionEvent, submissionListModel.SelectedresponseViewModel.ResponseID));
                }
                else // Submission is not readble i.e. Future Dispatches
                {
                    // Open for review
                    OpenReviewScreen(submissionListModel.SelectedresponseViewModel.ResponseID);
                }
            }
        }

        /// <summary>
        /// Opens Review screen for the submission
        /// </summary>
        /// <param name="responseID">Selected submission id</param>
        private void OpenReviewScreen(string responseID)
        {
            //set overlay on
            AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);

            // get full response object by response id
            var response = ResponseManager.GetResponseByID(responseID, true);

            // set current response to this response
            ResponseManager.CurrentResponse = response;

            // The review uses the form passed to the constructor, which is held in a static field.
            // The last instance built decides which form is used.
            ResponseManager.CurrentForm = _vMForm;

            // open review screen
            wndReviewPopup objReview = new wndReviewPopup(_vMForm.SectionList.Count - 1, 0, _vMForm, response);
            objReview.Owner = AppEnvironment.GetMainWindow;
            objReview.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            objReview.ShowDialog();

            // ShowDialog blocks until the popup closes, so the overlay is cleared only after the
            // review ends.
            AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
        }

        /// <summary>
        /// Delete button user control event call to delete selected submission
        /// </summary>
        /// <param name="sender">button instance</param>
        private void DeleteButtonBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext comes from the template row. A cast that fails gives null, and
            // Delete then does nothing.
            Delete((sender as Border).DataContext as SubmissionListModel);
            e.Handled = true;
        }

        /// <summary>
        /// Delete button
        /// </summary>
        /// <param name="sender">button instance</param>
        /// <param name="e">Arguments</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var submissionListModel = (sender as Button).DataContext as SubmissionListModel;

            Delete(submissionListModel);

            e.Handled = true;
        }

        /// <summary>
        /// Delete Submission
        /// </summary>
        /// <param name="submissionListModel">Selected submission</param>
        private void Delete(SubmissionListModel submissionListModel)
        {
            // Validate whether the user didn't cancel OP
            if (submissionListModel != null)
            {
                // Ask user whether they want to delete the submission
                var result = MessageService.ShowMessage("Delete Submission?", "Are you sure you wish to delete this submission?", ExMsgStyling.Style1, new List<string> { "Delete", "No" }, MessageBoxSize.Medium, null);

                // If user accept it thenby delete the submission
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    // Get unique id of the submission from database
                    string responseID = submissionListModel.SelectedresponseViewModel.ResponseID;

                    // Query submission from generally UI collection
                    SubmissionListModel submissionListToRemove = SubmissionList.SelectMany(x => x.SubmissionListItems).Where(y => y.SelectedresponseViewModel.ResponseID == responseID).FirstOrDefault();

                    // Validate the obtain submission from collection is not null
                    // - This also remove the submission from the global collection of responses
                    if (submissionListToRemove != null && DeleteResponseFromList(submissionListToRemove))
                    {
                        // Delete the submission from the database
                        ResponseManager.Delete(responseID);
                    }
                }
            }
        }

        /// <summary>
        /// Remove Response from the UI Collection
        /// </summary>
        /// <param name="itemToRemove">Response which must be removed</param>
        /// <returns></returns>
        private bool DeleteResponseFromList(SubmissionListModel itemToRemove)
        {
            // Validate SubmissionList is not null
            if (SubmissionList != null)
            {
                // Traverse through each SubmissionDetailModel to find the conjucted response to be removed
                foreach (SubmissionDetailModel submissionDetail in SubmissionList)
                {
                    // Find the submission
                    foreach (SubmissionListModel submissionItem in submissionDetail.SubmissionListItems)
                    {
                        // Validate whether the submission exist in the collection
                        if (submissionItem == itemToRemove)
                        {
                            // remove the submission from submission submission list
                            submissionDetail.SubmissionListItems.Remove(itemToRemove);

                            // If SubmissionListItems has no item then delete the collection
                            if (submissionDetail.SubmissionListItems.Count == 0)
                                SubmissionList.Remove(submissionDetail);

                            // The method returns right after Remove, so the collection being
                            // looped over is never iterated again after it changes.
                            return true;
                        }
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Detach itself from existing submissions page when app is opening a new app or existing app
        /// </summary>
        private void DetechItselfFromParent()
        {
            // remove content and images from existing and add in new app
            AppEnvironment.GetMainWindow.grdApps.Children.Remove(this);
        }
    }
}
