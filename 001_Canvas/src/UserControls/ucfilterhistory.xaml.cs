/*
 * Lets the user filter submission history by a date range and by apps, keeping the choices in the
 * static ViewModel.VMSubmissionHistory fields rather than in the control. On construction the
 * saved dates go into the two calendars. When app names are saved, the "all apps" box is unticked
 * and the app list is built with the saved IDs ticked. Apply checks the range, writes the dates as
 * yyyy-MM-dd strings and the ticked apps as comma-joined IDs and names, then raises
 * ApplyingFilter. Clear resets everything and also raises ApplyingFilter, while Back raises
 * ClosingFilter; allFolders is shared by list building, selection reading and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Canvas.CommonLibrary;
using Canvas.BusinessLayer.Model;
using Canvas.MessageServices;
using static Canvas.Common.ApplicationEnums;
using Canvas.Common;
using Canvas.ViewModel;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucFilterHistory.xaml
    /// </summary>
    public partial class ucFilterHistory : UserControl
    {
        /// <summary>
        /// Both events bubble, so an ancestor element can handle them as well as this control.
        /// </summary>
        public static RoutedEvent ClosingFilterEvent = EventManager.RegisterRoutedEvent(
           "ClosingFilterEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucSynchronizeProgress));


        public event RoutedEventHandler ClosingFilter
        {
            add { AddHandler(ClosingFilterEvent, value); }
            remove { RemoveHandler(ClosingFilterEvent, value); }
        }


        public static RoutedEvent ApplyingFilterEvent = EventManager.RegisterRoutedEvent(
            "ApplyingFilterEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucSynchronizeProgress));


        public event RoutedEventHandler ApplyingFilter
        {
            add { AddHandler(ApplyingFilterEvent, value); }
            remove { RemoveHandler(ApplyingFilterEvent, value); }
        }

        public static RoutedEvent FilterClickEvent { get; set; }

        /// <summary>
        /// Dates are written and parsed with this same pattern, so a stored string reads back as
        /// the same day.
        /// </summary>
        private const string FilterDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Folders shown in the app list, each with its apps. The apps' IsSelected flags hold the
        /// user's ticks, and GetSelectedApps reads them from here.
        /// </summary>
        private List<Folders> allFolders = new List<Folders>();
        /// <summary>
        /// The key is the item ID as a string and the value is the app name; an app listed in two
        /// folders is kept once.
        /// </summary>
        private Dictionary<string, string> selectedApps = new Dictionary<string, string>();
        
        public ucFilterHistory()
        {
            InitializeComponent();
            CheckAppSearchOptionStatus();
        }


        /// <summary>
        /// Only a valid range changes the view model; otherwise nothing is stored and no event is
        /// raised.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
          
            if (IsValidDateRange())
            {
                // A calendar with no selection leaves the stored date as it was.
                if(calFrom.SelectedDate != null)
                {
                   ViewModel.VMSubmissionHistory.FromDate = Parser.GetDateTimeInString(calFrom.SelectedDate.Value, FilterDateFormat);
                }

                if (calTo.SelectedDate != null)
                {
                    ViewModel.VMSubmissionHistory.ToDate = Parser.GetDateTimeInString(calTo.SelectedDate.Value, FilterDateFormat);
                }

                // An unticked "all apps" box means a per-app filter. A ticked or null box leaves
                // AppID and AppsName untouched here; chkApps_Checked empties them when the box is
                // ticked.
                if (chkApps.IsChecked == false)
                {
                    GetSelectedApps();
                    // The earlier AppID and AppsName are cleared, so nothing ticked filters by no
                    // app.
                    ViewModel.VMSubmissionHistory.AppID = "";
                    ViewModel.VMSubmissionHistory.AppsName = "";
                    if (selectedApps != null && selectedApps.Count > 0)
                    {
                        // IDs are joined with a bare comma and names with a comma and a space. For
                        // example, ticked apps 12 "Intake" and 40 "Audit" give AppID "12,40" and
                        // AppsName "Intake, Audit". LoadDefaultFilter later splits AppID on that
                        // same comma.
                        foreach (var application in selectedApps)
                        {
                            if (string.IsNullOrEmpty(ViewModel.VMSubmissionHistory.AppID))
                            {
                                ViewModel.VMSubmissionHistory.AppID = application.Key;
                                ViewModel.VMSubmissionHistory.AppsName = application.Value;
                            }
                            else
                            {
                                ViewModel.VMSubmissionHistory.AppID = ViewModel.VMSubmissionHistory.AppID + "," + application.Key;
                                ViewModel.VMSubmissionHistory.AppsName = ViewModel.VMSubmissionHistory.AppsName + ", " + application.Value;
                            }
                        }
                    }
                }
                RaiseEvent(new RoutedEventArgs(ApplyingFilterEvent));
            }
            else
            {
                // The owning window is dimmed while the message is shown and set back to full
                // opacity once ShowMessage returns. A control that is not inside a window skips
                // the dimming.
                Window owner = Window.GetWindow(this);
                if (owner != null)
                {
                    owner.Opacity = 0.5;
                }
                MessageService.ShowMessage("Invalid Date Range", "The From date cannot be after the To date.", ExMsgStyling.Default, null, MessageBoxSize.Small,owner);
                if (owner != null)
                {
                    owner.Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Rebuilds selectedApps from scratch using the IsSelected flags across all folders, so
        /// apps unticked since an earlier Apply drop out.
        /// </summary>
        private void GetSelectedApps()
        {
            selectedApps.Clear();
            if (allFolders != null && allFolders.Count > 0)
            {
                foreach (var folder in allFolders)
                {
                    foreach (UI_AppListModel uiApplication in folder.FolderAppsList)
                    {
                        if (uiApplication.IsSelected)
                        {
                            selectedApps[uiApplication.ItemID.ToString()] = uiApplication.AppName;
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Both calendars show today, but the stored dates become null, so the filter has no date
        /// bounds. ApplyingFilter is raised at once, as Apply does.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            calTo.SelectedDate = DateTime.Now;
            calFrom.SelectedDate = DateTime.Now;
            ViewModel.VMSubmissionHistory.AppsName = string.Empty;
            ViewModel.VMSubmissionHistory.AppID = string.Empty;
            ViewModel.VMSubmissionHistory.FromDate = null;
            ViewModel.VMSubmissionHistory.ToDate = null;
            chkApps.IsChecked = true;
            selectedApps.Clear();
            ResetFilterList();
            RaiseEvent(new RoutedEventArgs(ApplyingFilterEvent));
        }

        /// <summary>
        /// Unticks every app in every folder and keeps the folder list itself.
        /// </summary>
        private void ResetFilterList()
        {
           allFolders.ForEach(x => x.FolderAppsList.ForEach(y => y.IsSelected=false));
        }
        
        /// <summary>
        /// Builds allFolders from AppEnvironment.AllForms, leaving out items whose Status is
        /// exactly "retired". It binds the result to one of two lists, depending on whether folders
        /// are configured, and does nothing when AllForms is empty.
        /// </summary>
        private void LoadDefaultFilter()
        {
            if (AppEnvironment.AllForms != null && AppEnvironment.AllForms.Count > 0)
            {
                List<KeyValuePair<long, UI_AppListModel>> filteredApps = AppEnvironment.AllForms.Where(x => x.Value.Status != "retired").ToList();
                bool isFolderConfigured = Helper.IsFoldersConfigured();
                if (isFolderConfigured)
                {
                    filterList.Visibility = Visibility.Visible;
                    filterListNoFolder.Visibility = Visibility.Collapsed;
                    allFolders = new List<Folders>();
                    foreach (KeyValuePair<long, UI_AppListModel> item in filteredApps)
                    {
                        // Each folder item becomes an entry whose FolderID is the item's ItemID.
                        if (item.Value.ItemType == ItemType.FOLDER)
                        {
                            Folders folder = new Folders();
                            folder.Folder = new VMFolders();
                            folder.Folder.FolderID = item.Value.ItemID;
                            folder.Folder.FolderName = item.Value.AppName;
                            allFolders.Add(folder);
                        }
                        else // not a folder
                        {
                            // An "Other Forms" entry with ID 0 is added for a non-folder item only
                            // when a real folder is already in the list, and only once, since
                            // later items find it by ID 0. For example, the order app then folder
                            // A gives just [A], while folder A then app gives [A, Other Forms].
                            Folders folder = allFolders.FirstOrDefault(x => x.Folder.FolderID == 0);
                            if (folder == null)
                            {
                                Folders otherFormsFolder = new Folders();
                                otherFormsFolder.Folder = new VMFolders();
                                otherFormsFolder.Folder.FolderID = 0;
                                otherFormsFolder.Folder.FolderName = "Other Forms";
                                if (allFolders != null && allFolders.Count > 0)
                                {
                                    allFolders.Add(otherFormsFolder);
                                }
                            }

                        }
                    }

                    // Apps are placed by folder name, not by ID, and the Other Forms entry also
                    // takes apps whose FolderID is 0. For example, app X with FolderName "A" lands
                    // in folder A, and app Y with FolderID 0 and another name lands in Other
                    // Forms. Folder items are never listed as apps.
                    if (allFolders.Count > 0)
                    {
                        foreach (Folders item in allFolders)
                        {
                            item.FolderAppsList = new List<UI_AppListModel>();
                            foreach (KeyValuePair<long, UI_AppListModel> form in filteredApps)
                            {
                                if (form.Value.FolderName == item.Folder.FolderName)
                                {
                                    if (form.Value.ItemType == ItemType.APP)
                                    {


                                        item.FolderAppsList.Add(form.Value);
                                    }
                                }
                                else
                                {
                                    if (item.Folder.FolderID == 0)
                                    {
                                        if (form.Value.ItemType == ItemType.APP)
                                        {
                                            if (form.Value.FolderID == 0)
                                            {
                                                item.FolderAppsList.Add(form.Value);
                                            }
                                        }

                                    }
                                }

                            }
                        }

                        // The list is bound only when at least one folder exists; otherwise it
                        // keeps its previous source.
                        filterList.ItemsSource = allFolders;
                        filterList.DataContext = allFolders;
                    }
                }
                else
                {
                    // Without folders, all apps go into one unnamed entry bound to the flat list.
                    // This way allFolders still has exactly one entry for GetSelectedApps and
                    // ResetFilterList to walk.
                    filterList.Visibility = Visibility.Collapsed;
                    filterListNoFolder.Visibility = Visibility.Visible;
                    allFolders = new List<Folders>();
                    Folders noFolder = new Folders();
                    noFolder.Folder =  new VMFolders();
                    noFolder.FolderAppsList = new List<UI_AppListModel>();
                    foreach (KeyValuePair<long,UI_AppListModel> application in filteredApps)
                    { 
                        if(application.Value.ItemType == ItemType.APP)
                        { 
                            noFolder.FolderAppsList.Add(application.Value); 
                        }
                    }
                    allFolders.Add(noFolder);
                    filterListNoFolder.ItemsSource = allFolders[0].FolderAppsList;
                    filterListNoFolder.DataContext = allFolders[0].FolderAppsList;
                }

                // Ticks the saved apps again. AppID is split on commas and each part is converted
                // with Convert.ToInt64, which throws for a part that is not a number. The
                // FirstOrDefault predicate assigns IsSelected, so the first app with that ID in
                // each folder gets ticked.
                if (!string.IsNullOrEmpty(ViewModel.VMSubmissionHistory.AppID))
                {
                    var appIDs = ViewModel.VMSubmissionHistory.AppID.Split(',');
                    foreach (var item in appIDs)
                    {
                        allFolders.ForEach(x => x.FolderAppsList.Where(y => y.ItemID == Convert.ToInt64(item)).ToList().FirstOrDefault(z => z.IsSelected = true));
                    }
                }
            }
        }

        /// <summary>
        /// A missing stored date shows today. A stored string that Parser.GetDateTime cannot read
        /// leaves the calendar without a selection and displays today.
        /// </summary>
        private void LoadFilterValues()
        {
            if (string.IsNullOrEmpty(ViewModel.VMSubmissionHistory.FromDate))
            {
                calFrom.SelectedDate = DateTime.Now;
                calFrom.DisplayDate = DateTime.Now;
            }
            else
            {
                calFrom.SelectedDate = Parser.GetDateTime(ViewModel.VMSubmissionHistory.FromDate, FilterDateFormat);
                calFrom.DisplayDate = (Parser.GetDateTime(ViewModel.VMSubmissionHistory.FromDate, FilterDateFormat) != null) ? Parser.GetDateTime(ViewModel.VMSubmissionHistory.FromDate, FilterDateFormat).Value : DateTime.Now;
                
            }

            if (string.IsNullOrEmpty(ViewModel.VMSubmissionHistory.ToDate))
            {
                calTo.SelectedDate = DateTime.Now;
                calTo.DisplayDate = DateTime.Now;
            }
            else
            {
                calTo.SelectedDate = Parser.GetDateTime(ViewModel.VMSubmissionHistory.ToDate, FilterDateFormat);
                calTo.DisplayDate = (Parser.GetDateTime(ViewModel.VMSubmissionHistory.ToDate, FilterDateFormat) != null) ? Parser.GetDateTime(ViewModel.VMSubmissionHistory.ToDate, FilterDateFormat).Value : DateTime.Now;
                
            }
        }

        /// <summary>
        /// A non-empty saved AppsName means a per-app filter was applied, so the box is unticked
        /// and the list is built; otherwise "all apps" stays ticked and no list is built.
        /// </summary>
        private void CheckAppSearchOptionStatus()
        {
            LoadFilterValues();
            if (!string.IsNullOrEmpty(ViewModel.VMSubmissionHistory.AppsName))
            {
                chkApps.IsChecked = false;
                LoadDefaultFilter();
            }
            else
            {
                chkApps.IsChecked = true;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClosingFilterEvent));
        }

        /// <summary>
        /// Unset dates count as the current moment, and equal dates pass. Calendar dates sit at
        /// midnight while DateTime.Now carries the time. So a To date of today with no From date
        /// fails, because From is now, which is later than today's midnight.
        /// </summary>
        private bool IsValidDateRange()
        {
            DateTime fromDate = DateTime.Now;
            DateTime toDate = DateTime.Now;
            if (calFrom.SelectedDate != null)
            {
                fromDate = calFrom.SelectedDate.Value;
            }

            if (calTo.SelectedDate != null)
            {
                toDate = calTo.SelectedDate.Value;
            }

            return toDate >= fromDate;
        }

        /// <summary>
        /// Marks the selection change handled so it does not bubble on to ancestors that also
        /// listen for SelectionChanged.
        /// </summary>
        private void cbApps_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Shows the chosen date in the current culture's short date format; clearing the selection
        /// leaves the old text in place.
        /// </summary>
        private void calTo_SelectedDatesChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (calTo.SelectedDate == null)
            {
                return;
            }
            DateTime toDate = calTo.SelectedDate.Value;
            runValueTo.Text = toDate.Date.ToString("d");
        }

        private void calFrom_SelectedDatesChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (calFrom.SelectedDate == null)
            {
                return;
            }
            DateTime fromDate = calFrom.SelectedDate.Value;
            runValueFrom.Text = fromDate.Date.ToString("d");
        }

        /// <summary>
        /// Ticking "all apps" drops any per-app filter from the view model and hides the app lists.
        /// </summary>
        private void chkApps_Checked(object sender, RoutedEventArgs e)
        {
            ViewModel.VMSubmissionHistory.AppsName = string.Empty;
            ViewModel.VMSubmissionHistory.AppID = string.Empty;
            tbAppSelect.Visibility = Visibility.Collapsed;
            filterList.Visibility = Visibility.Collapsed;
            filterListNoFolder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A Calendar can keep the mouse captured after a click, so the next click elsewhere goes
        /// to the calendar. Releasing capture on mouse up lets other controls react to the first
        /// click.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (Mouse.Captured is Calendar || Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
            { 
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Rebuilding the list restores ticks from the saved AppID, and ResetFilterList then clears
        /// them, so unticking starts with no app selected. When AllForms has entries,
        /// LoadDefaultFilter decides which of the two lists ends up visible.
        /// </summary>
        private void chkApps_Unchecked(object sender, RoutedEventArgs e)
        {            
            tbAppSelect.Visibility = Visibility.Visible;
            filterList.Visibility = Visibility.Visible;
            LoadDefaultFilter();
            ResetFilterList();
        }





    }
}
