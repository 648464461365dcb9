/*
 * A WPF control that asks the server to reset the password for an email address. Next is enabled
 * only while the typed text passes the email check. Clicking it stores the address on the shared
 * user, queues one reset request, and runs the sync on a BackgroundWorker while the main window
 * shows progress. The result either swaps in the confirmation grid or closes the control through
 * the Closing routed event. A hyperlink swaps in an embedded contact form, and that form's own
 * Closing brings the main grid back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Canvas.CommonLibrary;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.MessageServices;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucResetPassword.xaml
    /// </summary>
    public partial class ucResetPassword : UserControl
    {
        /// <summary>
        /// Created and wired in the constructor. It carries one reset request per run.
        /// RunWorkerAsync throws if called while it is still busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker BGWResetingPwd;

        public ucResetPassword(string emailID)
        {
            InitializeComponent();
            _emailID = emailID;
            // Filling the box here can fire TextChanged, which sets Next's initial enabled state
            // from this address.
            txtEmailID.Text = _emailID;
            SetScreenFields();
            this.BGWResetingPwd = new System.ComponentModel.BackgroundWorker();
            this.BGWResetingPwd.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BGWResetingPwd_DoWork);
            this.BGWResetingPwd.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BGWResetingPwd_RunWorkerCompleted);
        }
        /// <summary>
        /// Starts as FAIL and is overwritten on the worker thread by each run's sync result.
        /// </summary>
        private SYNC_STATUS _eSyncStatus = SYNC_STATUS.FAIL;
        private string _emailID = string.Empty;
        /// <summary>Displays the Version and Webservices URL.
        /// </summary>   
        private void SetScreenFields()
        {
            // Each label is filled only when its setting is non-null, so a missing value leaves
            // the XAML default text.
            if (Canvas.CommonLibrary.AppSettings.VERSION != null)
            {
                this.tbVersion.Text = "version " + Canvas.CommonLibrary.AppSettings.VERSION.ToString();
            }
            if (Canvas.CommonLibrary.AppEnvironment.WebServicesURL != null)
            {
                tbWebservicesURL.Text = Canvas.CommonLibrary.AppEnvironment.WebServicesURL.ToString();
            }
        }
        /// <summary>
        /// Direct routing means only handlers attached to this control's instance receive Closing;
        /// it does not bubble to parents.
        /// </summary>
        public static RoutedEvent ClosingEvent =
        EventManager.RegisterRoutedEvent("Closing",RoutingStrategy.Direct,typeof(RoutedEventHandler),typeof(ucResetPassword));
        /// <summary>
        /// Raised when the control is closed.
        /// </summary>
        public event RoutedEventHandler Closing
        {
            add { AddHandler(ClosingEvent, value); }
            remove { RemoveHandler(ClosingEvent, value); }
        }

        private void txtEmailID_TextChanged(object sender, TextChangedEventArgs e)
        {
            enableLogin();
        }
        private void enableLogin()
        {
            // Next is enabled only when the trimmed text passes the shared email check.
            if (Validations.EmailAddressCheck(txtEmailID.Text.Trim()))
                btnNext.IsEnabled = true;
            else
                btnNext.IsEnabled = false;
        }
        private void BGWResetingPwd_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread that started the worker, so the grids
            // and controls below can be touched directly. If DoWork threw, e.Result would rethrow,
            // so the reset counts as failed.
            SYNC_STATUS eSyncStatus = e.Error == null ? (SYNC_STATUS)e.Result : SYNC_STATUS.FAIL;
            switch (eSyncStatus)
            {
                case SYNC_STATUS.COMPLETE:
                    AppEnvironment.GetMainWindow.IsShowProgress(false);
                    grdMain.Visibility = System.Windows.Visibility.Hidden;
                    grdMsg.Visibility = System.Windows.Visibility.Visible;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        tbEmailID.Text = txtEmailID.Text;
                    }));
                    break;
                // A username error sets the sign-on mode to the Canvas value, then leaves through
                // the Back path. That hides progress and raises Closing.
                case SYNC_STATUS.USERNAME_ERROR:
                    CanvasSSO.SetSSO(CanvasSSO.SSO_CANVAS);
                    btnBack_Click(null, null);
                    break;
                // FAIL and any other status show an error message, then close the same way as
                // Back.
                default:   
                    MessageService.ShowMessage("Password Reset failed", "Unable to reset password now. Please try after some time.", ExMsgStyling.OK);
                    btnBack_Click(null, null);
                    break;
            }
        }

        private void BGWResetingPwd_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The argument is the list built in btnNext_Click. Synchronize takes it by ref and
            // returns the overall status, which becomes e.Result for the completed handler.
            ArrayList requests = e.Argument as ArrayList;
            _eSyncStatus = AppFunctions.Sync.Synchronize(ref requests);
            e.Result = _eSyncStatus;
        }


        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ArrayList requestlist = new ArrayList();
            // Set before the worker starts, because the request gets a null payload and the
            // address is kept on the shared user object instead.
            AppEnvironment.User.ResetEmailID = txtEmailID.Text.Trim();
            AppEnvironment.GetMainWindow.IsShowProgress(true); 
            requestlist.Add(Canvas.CommonLibrary.AppFunctions.Sync.CreateReq(Common.Enumeration.REQUEST_TYPE.RESEST_PASSWORD, null));
            // Progress was turned on just above. Every completed branch turns it off again, either
            // directly or through btnBack_Click.
            BGWResetingPwd.RunWorkerAsync(requestlist);
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching the progress indicator, unlike Back.
            RaiseEvent(new RoutedEventArgs(ClosingEvent));
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            AppEnvironment.GetMainWindow.IsShowProgress(false);
            RaiseEvent(new RoutedEventArgs(ClosingEvent));
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            HideAllGrids();
            grdSupport.Visibility = System.Windows.Visibility.Visible;
            // The handler is removed before it is added, so each visit leaves one in place.
            ucContact.Closing -= new System.Windows.RoutedEventHandler(this.ucContact_Closing);
            ucContact.Closing += new System.Windows.RoutedEventHandler(this.ucContact_Closing);
            ucContact.txtComments.Text = "";
            // Pre-fills the contact email with the signed-in username, not the reset address, and
            // selects it so typing replaces it.
            ucContact.txtEmail.Text = AppEnvironment.User.Username;
            ucContact.txtEmail.SelectAll();
            ucContact.txtEmail.Focus();
        

        }
        private void ucContact_Closing(object sender, RoutedEventArgs e)
        {
            ShowResetHome();
        }
        private void ShowResetHome()
        {
            HideAllGrids();
            grdMain.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Hides only the main and support grids. The confirmation grid shown after a successful
        /// reset is left as it is.
        /// </summary>
        private void HideAllGrids()
        {
            grdMain.Visibility = System.Windows.Visibility.Hidden;
            grdSupport.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
