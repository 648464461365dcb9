/*
 * Sends a support request from a small form: the email is prefilled with the user name and locked
 * when logged in, and Send is enabled only for a non-empty comment and a valid email. Pressing
 * Send saves the logs for upload and runs one UPLOAD_LOG_FILE request through Sync.Synchronize on
 * a BackgroundWorker. The worker first shows the progress overlay and copies the comment and email
 * into AppEnvironment on the UI thread. Completion clears the stored comment, reports success or
 * failure, hides the overlay and raises the Closing event, as the Back button also does.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using AdornedControl;
using Canvas.CommonLibrary;
using Canvas.Common;
using static Canvas.Common.ApplicationEnums;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.MessageServices;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucContactSupport.xaml
    /// </summary>
    public partial class ucContactSupport : UserControl
    {
        /// <summary>
        /// A new worker is created on each Send click; this field holds only the latest one.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _bgwContactSupportProcess;
        /// <summary>
        /// Status returned by the last Synchronize call; it is also handed out as the worker's
        /// result.
        /// </summary>
        private Canvas.Common.Enumeration.SYNC_STATUS _eSyncStatus;

        public ucContactSupport()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(ucContactSupport_Loaded);
        }

        /// <summary>
        /// Prefills the email with the current user name; a logged-in user cannot edit it, while a
        /// user who isn't logged in can type another address.
        /// </summary>
        void ucContactSupport_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.txtEmail.SelectAll();
            this.txtEmail.Text = AppEnvironment.User.Username;
            if (AppEnvironment.IsLoggedIn)
            {
                this.txtEmail.IsEnabled = false;
            }
            else
            {
                this.txtEmail.IsEnabled = true;
            }
        }

        #region Events

        /// <summary>
        /// Direct routing means only handlers attached to this control get the event. It is raised
        /// when the user goes back and after every send ends, whether it succeeded or not.
        /// </summary>
        public static RoutedEvent ClosingSupportWindowEvent = EventManager.RegisterRoutedEvent(
            "ClosingSupportWindowEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ucResetPassword));



        /// <summary>
        /// Exposes the routed event as an ordinary CLR event, so hosts can subscribe with +=.
        /// </summary>
        public event RoutedEventHandler Closing
        {
            add { AddHandler(ClosingSupportWindowEvent, value); }
            remove { RemoveHandler(ClosingSupportWindowEvent, value); }
        }

        #endregion

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClosingSupportWindowEvent));
        }

        private void btnSupport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the web services URL contains "demo", one test message is logged at each of
            // five levels before SaveForUpload runs.
            if (AppEnvironment.WebServicesURL.Contains("demo"))
            {
                Logging.LogMessage("ucContactSupport",
                  "btnSupport_Click",
                  "Always Log Level Test",
                  LOG_LEVEL.ALWAYS);

                Logging.LogMessage("ucContactSupport",
                    "btnSupport_Click",
                    "Verbose Log Level Test",
                    LOG_LEVEL.VERBOSE);

                Logging.LogMessage("ucContactSupport",
                    "btnSupport_Click",
                    "Trace Log Level Test",
                    LOG_LEVEL.TRACE);

                Logging.LogMessage("ucContactSupport",
                    "btnSupport_Click",
                    "Information Log Level Test",
                    LOG_LEVEL.INFO);

                Logging.LogMessage("ucContactSupport",
                    "btnSupport_Click",
                    "Error Log Level Test",
                    LOG_LEVEL.ERROR);
            }
           
            // Handlers are wired before RunWorkerAsync. The worker gets the request list as its
            // argument and returns the Synchronize status as its result.
            _bgwContactSupportProcess = new System.ComponentModel.BackgroundWorker();
            _bgwContactSupportProcess.DoWork += new DoWorkEventHandler(_bgwContactSupportProcess_DoWork);
            _bgwContactSupportProcess.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bgwContactSupportProcess_RunWorkerCompleted);
            // Logs are saved for upload on the UI thread before the worker starts.
            Logging.SaveForUpload();
            System.Collections.ArrayList arrayReq = new System.Collections.ArrayList();
            // The list holds a single upload request, and CreateReq gets no extra data.
            arrayReq.Add(Sync.CreateReq(Canvas.Common.Enumeration.REQUEST_TYPE.UPLOAD_LOG_FILE, null));
            _bgwContactSupportProcess.RunWorkerAsync(arrayReq);
        }

        private void _bgwContactSupportProcess_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The stored comment is cleared whatever the outcome, so it does not stay in
            // AppEnvironment after the send ends.
            AppEnvironment.ContactSupportUserComments = string.Empty;
            // If Synchronize threw, e.Result would rethrow here, so the send counts as failed.
            var result = e.Error == null ? e.Result : Canvas.Common.Enumeration.SYNC_STATUS.ERROR;
            // Only an exact OK status cleans up the log files and confirms the send; any other
            // status tells the user the request was not sent.
            if (result.ToString().Equals(Canvas.Common.Enumeration.SYNC_STATUS.OK.ToString()))
            {
                // On success the log files are cleaned up and the confirmation is shown through
                // the dispatcher; the failure branch shows its message directly.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Logging.LogFileCleanUp();
                    StringBuilder sbMessage = new StringBuilder();
                    sbMessage.AppendLine("Your request has been sent successfully.");
                    MessageService.ShowMessage("Support Contacted", sbMessage.ToString(), ExMsgStyling.Default, null, MessageBoxSize.Small, null);
                }));    
            }
            else
            {
                MessageService.ShowMessage("Support Request Failed", "Unable to send your request now. Please try after some time.", ExMsgStyling.Default, null, MessageBoxSize.Small, null);
            }
            // On both paths the overlay that DoWork turned on is hidden, and the Closing event
            // closes the form.
            AppEnvironment.GetMainWindow.IsShowProgress(false);
            RaiseEvent(new RoutedEventArgs(ClosingSupportWindowEvent));
        }

        /// <summary>
        /// Runs on a worker thread, so reading the text boxes and touching the main window go
        /// through Dispatcher.Invoke. Invoke blocks until that copy is done, so Synchronize starts
        /// only after the comment and email are in AppEnvironment.
        /// </summary>
        private void _bgwContactSupportProcess_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                AppEnvironment.GetMainWindow.IsShowProgress(true);
                AppEnvironment.ContactSupportUserComments = this.txtComments.Text;
                AppEnvironment.ContactSupportEmail = this.txtEmail.Text;
            })); 
            // The request list comes from the click handler, and Synchronize takes it by ref.
            System.Collections.ArrayList requests = e.Argument as System.Collections.ArrayList;
            this._eSyncStatus = Sync.Synchronize(ref requests);
            e.Result = _eSyncStatus;
        }

        /// <summary>
        /// Recomputes whether Send may be pressed on every change to either box. The email must be
        /// non-empty, the comment must contain non-space text, and the trimmed email must pass
        /// EmailAddressCheck. For example, a comment of three spaces keeps the button disabled even
        /// with a valid email.
        /// </summary>
        private void EnableLogin()
        {
            if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtComments.Text.Trim()))
            {
                btnSupport.IsEnabled = false;
            }
            else if (Validations.EmailAddressCheck(txtEmail.Text.Trim()))
            {
                this.btnSupport.IsEnabled = true;
            }
            else
                btnSupport.IsEnabled = false;
        }

        private void txtEmail_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            EnableLogin();
        }

        private void txtComments_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            EnableLogin();
        }
    }
}
