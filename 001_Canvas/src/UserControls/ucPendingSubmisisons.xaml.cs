/*
 * Lists the responses waiting to be uploaded and lets the user review, edit or delete each one.
 * When the control loads, it fetches the pending-upload responses from ResponseManager and maps
 * each one to a PendingSubmisisonModel. It then sets the header and binds the list, sorted by name
 * and then by time. Clicks on row buttons and borders lead to three shared routines: review opens
 * a modal popup behind an overlay, edit raises EditEvent for the host, and delete asks first and
 * then removes the response from memory and from the store. Review and delete rely on the raw and
 * mapped lists that the Loaded handler fills.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.Extensions;
using Canvas.FieldFactory.Common;
using Canvas.Views;

using Enum = Canvas.Common.Enumeration;
using System.Linq;

#endregion

namespace Canvas.UserControls
{
    public partial class ucPendingSubmisisons : UserControl
    {
        #region Declaration

        /// <summary>
        /// The Direct strategy means only handlers attached to this control receive the event, and
        /// a host attaches them through OnEditEvent.
        /// </summary>
        public static readonly RoutedEvent EditEvent = EventManager.RegisterRoutedEvent(
             "EditEvent", RoutingStrategy.Direct, typeof(RoutedCustomEventArgs), typeof(ucPendingSubmisisons));

        public event RoutedEventHandler OnEditEvent
        {
            add { AddHandler(EditEvent, value); }
            remove { RemoveHandler(EditEvent, value); }
        }

        /// <summary>
        /// Holds the raw responses from the last load, so that review and delete can find the
        /// original response by ResponseID. It stays null until Loaded runs.
        /// </summary>
        List<ResponseViewModel> pendingSubms;

        /// <summary>
        /// Holds the display models, which MappingData replaces on each load. Delete removes
        /// entries from it, and UpdateHeader counts it for the heading text.
        /// </summary>
        private ObservableCollection<PendingSubmisisonModel> pendingSubmsList = new ObservableCollection<PendingSubmisisonModel>();

        #endregion

        #region Constructor

        public ucPendingSubmisisons()
        {
            InitializeComponent();
            // Loading happens in Loaded rather than in the constructor, so the named elements from
            // InitializeComponent exist when it runs. The list is fetched again whenever Loaded
            // fires.
            this.Loaded += ucPendingSubmisisons_Loaded;
        }

        #endregion

        #region Methods

        void ucPendingSubmisisons_Loaded(object sender, RoutedEventArgs e)
        {
            try            
            {
                pendingSubms = ResponseManager.GetResponses(Enum.SUBMISSION_TYPE.PENDINGUPLOAD);
            
                // Both an empty result and a null result go to the else branch, which clears the
                // header and the list.
                if (pendingSubms != null && pendingSubms.Count > 0)
                {
                    var submsList = MappingData(pendingSubms);
                    if (submsList != null && submsList.Count > 0)
                    {
                        // UpdateHeader runs after MappingData because its text reads the
                        // pendingSubmsList field that MappingData has just replaced.
                        UpdateHeader(submsList.Count);
                        SortList(submsList);
                    }
                }
                else
                {
                    UpdateHeader(0);
                    lstSubmissions.ItemsSource = null;
                    lstSubmissions.DataContext = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as an unconvertible date in MapData, is logged, and the
                // list is left unbound.
                Logging.LogException("ucPendingSubmssion", "ucPendingSubmisisons_Loaded", ex);
            }
        }

        /// <summary>
        /// Visibility comes from the argument, but the text comes from the field's count. For
        /// example, 1 gives "1 submission to be uploaded on sync", 3 gives "3 submissions to be
        /// uploaded on sync", and 0 gives "Currently no submissions for upload" in a collapsed
        /// border.
        /// </summary>
        void UpdateHeader(int pendingSubmCount)
        {
            brdHeader.Visibility = pendingSubmCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            string counttxt = pendingSubmsList.Count == 1 ? "submission" : "submissions";
            tbHeading.Text = pendingSubmsList.Count > 0 ? String.Format("{0} {1} to be uploaded on sync", pendingSubmsList.Count, counttxt) : "Currently no submissions for upload";
        }

        ObservableCollection<PendingSubmisisonModel> MappingData(List<ResponseViewModel> pendingSubms)
        {
            PendingSubmisisonModel pendingSubmissionModel = null;
            // A new collection replaces the old one, so models from an earlier load are dropped
            // rather than duplicated.
            pendingSubmsList = new ObservableCollection<PendingSubmisisonModel>();

            foreach (ResponseViewModel currentPendingSubm in pendingSubms)
            {
                pendingSubmissionModel = MapData(currentPendingSubm);
                pendingSubmsList.Add(pendingSubmissionModel);
            }

            // Returns the same instance it stored in the field, so the caller and the field refer
            // to one collection.
            return pendingSubmsList;
        }

        private PendingSubmisisonModel MapData(ResponseViewModel pendingSubm)
        {
            PendingSubmisisonModel pendingSubmissionModel = new PendingSubmisisonModel();
            // AllForms is searched by its key, a form's ID, and when nothing matches, FirstOrDefault
            // returns a default pair whose Value is null, which the line below checks for.
            var currentApp = AppEnvironment.AllForms.FirstOrDefault(x => x.Key == pendingSubm.ResponseFormID);
            pendingSubmissionModel.AppName = currentApp.Value != null ? currentApp.Value.AppName : "";

            // An empty name, or one containing "auto-saved" in any letter case, falls back to the
            // app name, which is "" when the form is not found.
            if (!string.IsNullOrEmpty(pendingSubm.ResponseName) && !(pendingSubm.ResponseName.ToLower().Contains(("auto-saved"))))
            {
                pendingSubmissionModel.SubmissionName = pendingSubm.ResponseName;
            }
            else
            {
                pendingSubmissionModel.SubmissionName = pendingSubmissionModel.AppName;
            }

            // When no app image is found, the shared default icon is used, so every row has an
            // icon.
            pendingSubmissionModel.AppIcons = Helper.GetAppImage(pendingSubm.ResponseFormID);
            if (pendingSubmissionModel.AppIcons == null)
                pendingSubmissionModel.AppIcons = AppEnvironment.AppDefaultIconSource;
            // The response date is converted with the invariant culture. It is kept as a DateTime
            // for sorting and is also turned into a display label.
            pendingSubmissionModel.SubmissionTimeValue = Convert.ToDateTime(pendingSubm.ResponseDT, System.Globalization.CultureInfo.InvariantCulture);
            pendingSubmissionModel.SubmisisonTime = "Completed at: " + UI_Common.GetTimeLabel(pendingSubmissionModel.SubmissionTimeValue.ToString());
            pendingSubmissionModel.FormID = pendingSubm.ResponseFormID;
            pendingSubmissionModel.ResponseID = pendingSubm.ResponseID;
            // Responses that belong to a workflow (ResponseWorkFlowID above 0), or whose form is no
            // longer stored, get false here, and the template binds this flag to hide the Edit button.
            pendingSubmissionModel.IsEditAllowed = pendingSubm.ResponseWorkFlowID > 0 || currentApp.Value == null ? false : true;

            return pendingSubmissionModel;
        }

        private void SortList(ObservableCollection<PendingSubmisisonModel> pendingSubmsList)
        {
            // ItemsSource and DataContext receive the same ordering, by name and then by time.
            // Rows with the same name appear oldest first.
            lstSubmissions.ItemsSource = pendingSubmsList.OrderBy(x => x.SubmissionName).ThenBy(x => x.SubmissionTimeValue);
            lstSubmissions.DataContext = pendingSubmsList.OrderBy(x => x.SubmissionName).ThenBy(x => x.SubmissionTimeValue);
        }

        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            // Row templates set each button's DataContext to its model, so the type check skips
            // clicks that carry no model.
            if (sender != null && sender is Button && ((Button)sender).DataContext is PendingSubmisisonModel)
            {
                ReviewSubmission(((Button)sender).DataContext as PendingSubmisisonModel);
            }
        }

        /// <summary>
        /// A click on the review border does the same as the review button.
        /// </summary>
        private void ReviewBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Border && ((Border)sender).DataContext is PendingSubmisisonModel)
            {
                ReviewSubmission(((Border)sender).DataContext as PendingSubmisisonModel);
            }
        }

        private void ReviewSubmission(PendingSubmisisonModel pendingSubmisisonModel)
        {
            try
            {
                var currentApp = AppEnvironment.AllForms.FirstOrDefault(x => x.Value.ItemID == pendingSubmisisonModel.FormID);
                // Loads the form definition by ID. If it is null, reading SectionList throws and
                // the catch below handles it.
                var form = VMForm.GetFormData(pendingSubmisisonModel.FormID);
                var interimResponse = pendingSubms.FirstOrDefault(x => x.ResponseID == pendingSubmisisonModel.ResponseID);

                if (interimResponse != null)
                {
                    // The matched raw response is made current only while the dialog is open. It
                    // is reset to null after the dialog closes and also in the catch.
                    ResponseManager.CurrentResponse = interimResponse;
                }

                // The overlay is shown before the modal popup. ShowDialog blocks until the popup
                // closes, and then the overlay is hidden.
                AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);

                // The first argument is the index of the last section, so a form with 5 sections
                // passes 4; a completed submission shows every sheet of it.
                wndReviewPopup wndreview = new wndReviewPopup(form.SectionList.Count - 1, int.MaxValue, form)
                    {
                        Owner = AppEnvironment.GetMainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                wndreview.ShowDialog();

                AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
                ResponseManager.CurrentResponse = null;
            }
            catch (Exception ex)
            {
                // Hides the overlay and clears the current response on failure too, so an
                // exception does not leave the main window dimmed.
                AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
                ResponseManager.CurrentResponse = null;
                Logging.LogException("ucPendingSubmssion", "ReviewSubmission", ex);
            }
        }

        /// <summary>
        /// Border and button clicks both lead to EditSubmission with the row's model.
        /// </summary>
        private void EditBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Border && ((Border)sender).DataContext is PendingSubmisisonModel)
            {
                EditSubmission(((Border)sender).DataContext as PendingSubmisisonModel);
            }
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {

            if (sender != null && sender is Button && ((Button)sender).DataContext is PendingSubmisisonModel)
            {
                EditSubmission(((Button)sender).DataContext as PendingSubmisisonModel);
            }
        }

        private void EditSubmission(PendingSubmisisonModel pendingSubmisisonModel)
        {
            if (pendingSubmisisonModel != null)
            {
                // The submission type is set before the event is raised, so handlers of EditEvent
                // already see Single.
                AppEnvironment.SubmissionType = ApplicationEnums.SubmissionTypes.Single;
                // The event args carry the model, which gives the host the FormID and ResponseID
                // to open.
                RaiseEvent(new RoutedCustomEventArgs(EditEvent, pendingSubmisisonModel));
            }
        }

        /// <summary>
        /// Border and button clicks both lead to DeleteSubmission with the row's model.
        /// </summary>
        private void DeleteBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Border && ((Border)sender).DataContext is PendingSubmisisonModel)
            {
                DeleteSubmission(((Border)sender).DataContext as PendingSubmisisonModel);
            }
        }

        private void btnDelete(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is Button && ((Button)sender).DataContext is PendingSubmisisonModel)
            {
                DeleteSubmission(((Button)sender).DataContext as PendingSubmisisonModel);
            }
        }

        private void DeleteSubmission(PendingSubmisisonModel pendingSubmisisonModel)
        {
            try
            {
                if (pendingSubmisisonModel != null)
                {
                    MessageBoxResult result = MessageServices.MessageService.ShowMessage("Delete Submission?", "Are you sure you wish to delete this submission?", MessageServices.ExMsgStyling.ExMsgBtnsCloseAndController, new List<string>() { "Delete", "No" }, MessageServices.MessageBoxSize.Mini, null);
                    // Only a Yes result continues; any other result leaves the list and the store
                    // unchanged.
                    if (result == MessageBoxResult.Yes)
                    {
                        // If no raw response matches the ResponseID, nothing is removed anywhere.
                        var response = pendingSubms.FirstOrDefault(x => x.ResponseID == pendingSubmisisonModel.ResponseID);
                        if (response != null)
                        {
                            // Removes the response from both in-memory lists first and then
                            // deletes it from the store by ResponseID.
                            pendingSubms.Remove(response);
                            pendingSubmsList.Remove(pendingSubmisisonModel);
                            ResponseManager.Delete(response.ResponseID);
                            // Refreshes the main window's count of completed responses after the
                            // deletion.
                            AppEnvironment.GetMainWindow.SetCompleteSubmissionCount = ResponseManager.GetResponeseCount(Enum.RESPONSE_STATUS.COMPLETED);
                            // Rebinds to the collection itself, which is in the order MappingData
                            // added the items.
                            lstSubmissions.ItemsSource = pendingSubmsList;
                            lstSubmissions.DataContext = pendingSubmsList;
                            // Passing the reduced count collapses the header when the last
                            // submission is deleted.
                            UpdateHeader(pendingSubmsList.Count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException("ucPendingSubmssion", "DeleteSubmission", ex);
            }
        }

        #endregion

        private void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }
    }
}
