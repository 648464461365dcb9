/*
 * Shows a login screen that signs a user in either with email and password or by single sign-on,
 * and leaves the actual sign-in to its host by raising routed events. The constructor fills the
 * fields from AppEnvironment.User, shows any error a failed sync left behind, and picks a mode
 * from CanvasSSO. showSSOLogin and showPasswordLogin switch the layout and write the chosen mode
 * back through CanvasSSO.SetSSO. btnLogin_Click runs from the button or from Return in the
 * password box, then verifies SSO, opens the SSO dialog, or checks the credentials before raising
 * LoginSyncClickEvent. Most state lives in AppEnvironment, AppSettings and CanvasSSO rather than
 * in fields.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Canvas.Common;
using Canvas.MessageServices;
using System.Windows.Resources;

using CanvasDAL;
using Canvas.BusinessLayer;
using Canvas.FieldFactory;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;

using Canvas.BusinessLayer.Services;
using static Canvas.Common.ApplicationEnums;
using Canvas.Views;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucLogin.xaml
    /// </summary>
    public partial class ucLogin : System.Windows.Controls.UserControl
    {
        string _password = string.Empty;
        /// <summary>
        /// Backs Username. In SSO mode btnLogin_Click compares it with
        /// AppEnvironment.User.CurrentUser to choose between verifying again and signing straight
        /// in.
        /// </summary>
        string _username = string.Empty;
        public ucLogin()
        {
            InitializeComponent();
            txtEmail.Focus();
            txtPassword.Tag = "";
            if (!AppEnvironment.IsSyncSuccess)
            {
                txtPassword.Tag = AppEnvironment.SyncErrorMessage;
                // SyncErrorMessage also becomes the password box Tag. Only the exact value
                // "ShowValidationError" makes tbError's own text visible. Any other message (no
                // answer from the server, the server's own message) shows through the Tag in
                // tbSyncError; "HideValidationError" marks a refusal the sync already showed.
                if (AppEnvironment.SyncErrorMessage.Equals("ShowValidationError"))
                {
                    tbError.Visibility = Visibility.Visible;
                }
                else if (!AppEnvironment.SyncErrorMessage.Equals("HideValidationError"))
                {
                    tbSyncError.Visibility = Visibility.Visible;
                }
                // Queued on the dispatcher, so it runs after the constructor returns. It moves
                // focus from txtEmail to the password with its text selected, ready to be retyped
                // after a failed sync.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, (Action)(() =>
                {
                    txtPassword.Focus();
                    System.Windows.Input.Keyboard.Focus(txtPassword);
                    txtPassword.SelectAll();
                })); 
            }

            this.Loaded += new RoutedEventHandler(ucLogin_Loaded);
            // In the designer it stops here, before AppEnvironment, saved responses, logging or
            // the Return-key handler are touched.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // LoadSettings fills the fields first, and stored responses are loaded before
            // checkForResponses counts them.
            LoadSettings();
            ResponseManager.LoadRememberRecallResponse();
            checkForResponses();
            Logging.LogMessage("Login.xaml", "Login", "Testing write permission on log file.", LOG_LEVEL.Diagnostic);

            txtPassword.PreviewKeyDown += new KeyEventHandler(txtPassword_PreviewKeyDown);

            if (CanvasSSO.GetSSO() == CanvasSSO.SSO_CANVAS)
            {
                showSSOLogin();
            }
            else
            {
                showPasswordLogin();
            }
        }

        public void checkForResponses()
        {
            // Returns count zero: the email is editable and the clear-data button is hidden. Any
            // other count: the email is locked and btnClearData is shown, which is the only shown
            // way to unlock it.
            txtEmail.IsEnabled = (ResponseManager.GetResponeseCount(RESPONSE_STATUS.MaxResponseId) == 0); //if there are any responses they must be changed.
            btnClearData.Visibility = txtEmail.IsEnabled ? Visibility.Hidden : Visibility.Visible;
            tbHiddenEmail.Visibility = txtEmail.IsEnabled ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Direct routing raises the event only on this control, so the host must attach through
        /// SyncClick on the ucLogin instance. Raised by btnLogin_Click and by SignInSSO after a
        /// successful dialog.
        /// </summary>
        public static RoutedEvent LoginSyncClickEvent = EventManager.RegisterRoutedEvent(
    "LoginSyncClickEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ucLogin));

        public event RoutedEventHandler SyncClick
        {
            add { AddHandler(LoginSyncClickEvent, value); }
            remove { RemoveHandler(LoginSyncClickEvent, value); }
        }

        /// <summary>
        /// Raised by Hyperlink_Click after Username has been set from the email box, so the handler
        /// can read it.
        /// </summary>
        public static RoutedEvent ResetPasswordClickEvent = EventManager.RegisterRoutedEvent(
"ResetPasswordClickEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ucLogin));

        public event RoutedEventHandler ResetPasswordClick
        {
            add { AddHandler(ResetPasswordClickEvent, value); }
            remove { RemoveHandler(ResetPasswordClickEvent, value); }
        }
                
        /// <summary>
        /// Raised only by VerifySSO. The handler is expected to carry out the verification.
        /// </summary>
        public static RoutedEvent SSOVerifyClickEvent = EventManager.RegisterRoutedEvent(
"SSOVerifyClickEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ucLogin));

        public event RoutedEventHandler SSOVerifyClick
        {
            add { AddHandler(SSOVerifyClickEvent, value); }
            remove { RemoveHandler(SSOVerifyClickEvent, value); }
        }

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Calls btnLogin_Click directly, so Return starts a login even while btnLogin is
            // disabled. The null sender and args are not read by that method.
            if (e.Key == Key.Return)
            {
                btnLogin_Click(null, null);
            }
        }
        public bool IsLoginSuccess { get; set; }

        public void LoadSettings()
        {
            // A user typed or saved in CurrentUser wins. Otherwise the stored Username is shown.
            if (string.IsNullOrEmpty(AppEnvironment.User.CurrentUser))
            {
                txtEmail.Text = AppEnvironment.User.Username;
            }
            else
            {
                txtEmail.Text = AppEnvironment.User.CurrentUser;
            }
            if (AppEnvironment.User.RememberPassword)
            {
                txtPassword.Password = AppEnvironment.User.Password != null ? AppEnvironment.User.Password.ToString() : "";
                // After a failed sync the password last typed (CurrentPassword, stored by
                // btnLogin_Click) replaces the saved one, so the user can correct what they
                // entered.
                if (!AppEnvironment.IsSyncSuccess)
                {
                    txtPassword.Password = AppEnvironment.User.CurrentPassword != null ? AppEnvironment.User.CurrentPassword.ToString() : "";
                }
            }
            else
                txtPassword.Password = string.Empty;
            if (AppSettings.VERSION != null)
                tbVersion.Text = "Version:" + AppSettings.VERSION.ToString();
            if (AppEnvironment.WebServicesURL != null)
                tbWebservicesURL.Text = AppEnvironment.WebServicesURL.ToString();
        }

        private void ucLogin_Loaded(object sender, RoutedEventArgs e)
        {
            txtEmail.Focus();
            txtEmail.SelectAll();
        }

        /// <summary>
        /// Re-applies the layout for the current CanvasSSO mode. In SSO mode this also clears
        /// User.ID through showSSOLogin.
        /// </summary>
        public void Update()
        {
            if (CanvasSSO.GetSSO() == CanvasSSO.SSO_CANVAS)
            {
                showSSOLogin();
            }
            else
            {
                showPasswordLogin();
            }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }
        private void passwordChanged(object sender, RoutedEventArgs e)
        {
            enableLogin();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the sync flags means a later ucLogin shows no stale error unless the next
            // sync sets them again.
            AppEnvironment.IsOnboardingScreenShow = false;
            AppEnvironment.IsSyncSuccess = true;
            AppEnvironment.SyncErrorMessage = "";
            //If there was an auto-saved response, show the alert.
            if (AppEnvironment.AutoSaved.Length > 0)
            {
                // A pending auto-save, any value other than "False", only shows the alert and
                // clears the flag. The user must press log in again. "False" is just cleared.
                if (!AppEnvironment.AutoSaved.Equals("False"))
                {
                    MessageService.ShowMessage("Auto-Save Occurred", "The last submission you were filling out was automatically saved when the application ended. You can reload the saved response by selecting the corresponding application and electing to load the saved response.");
                    AppEnvironment.AutoSaved = "";
                    return;
                }
                else
                {
                    AppEnvironment.AutoSaved = "";
                }
            }
            
            //If web service URL is empty, then show an error to goto settings.
            if (string.IsNullOrEmpty(AppSettings.APP_WEBSERVICE_URL))
            {
                MessageService.ShowMessage("Web Service Url Error", "Web service Url can't be empty. Please goto settings and provide a valid Web service Url.");
                return;
            }
            // A CurrentUser that differs from the stored Username marks the onboarding screen to
            // be shown.
            if (AppEnvironment.User.Username != AppEnvironment.User.CurrentUser)
            {
                AppEnvironment.IsOnboardingScreenShow = true;
            }
            if (CanvasSSO.GetSSO() == CanvasSSO.SSO_CANVAS)
            {
                // A blank User.ID, which showSSOLogin always leaves, or a changed user forces
                // verification. Example: a first SSO click after switching modes verifies, and a
                // second click with the same user opens the sign-in dialog.
                if (AppEnvironment.User.ID.Length == 0 || AppEnvironment.User.CurrentUser != _username)
                { //verify and sign in
                    _username = AppEnvironment.User.CurrentUser;
                    VerifySSO();
                }
                else
                {
                    SignInSSO();
                }
                return;
            }
            else
            {
                AppEnvironment.IsUserLoginValid = false;
                // The trimmed credentials are stored before the check, so a failed sync can refill
                // them through LoadSettings.
                AppEnvironment.User.CurrentUser = txtEmail.Text.Trim();
                AppEnvironment.User.CurrentPassword = txtPassword.Password.Trim();
                // IsUserLoginValid was set false above and only turns true here. The event below
                // is raised either way, leaving the host to read the flag.
                if (Helper.IsUserLoginValid(txtEmail.Text.Trim(), txtPassword.Password.Trim()))
                {
                    AppEnvironment.IsUserLoginValid = true;
                    Username = txtEmail.Text;
                    _password = txtPassword.Password;
                    try
                    {
                        tbError.Visibility = Visibility.Hidden;
                        tbError.Text = "";

                        txtPassword.Tag = string.Empty;
                    }
                    catch (Exception excp)
                    {
                        Logging.LogMessage("Login", "btnLoginClick", "Error in Login button: " + excp.Message, LOG_LEVEL.Error);
                    }
                }
            }

            this.RaiseEvent(new RoutedEventArgs(LoginSyncClickEvent));
        }

        /// <summary>
        /// Enables or disables every input and both mode links at once. Any exception is logged,
        /// not rethrown.
        /// </summary>
        private void UpdateControls(bool enabled)
        {
            try
            {
                txtEmail.IsEnabled = enabled;
                txtPassword.IsEnabled = enabled;
                btnLogin.IsEnabled = enabled;
                hlSSOLogin.IsEnabled = enabled;
                hlPasswordLogin.IsEnabled = enabled;
            }
            catch (Exception excp)
            {
                Logging.LogMessage("Login", "CatchUpdateControls", "Error in updating controls: " + excp.Message, LOG_LEVEL.Error);
            }
        }

        private void enableLogin()
        {
            // Placeholder and hidden-text elements swap on whether the password is empty.
            if (txtPassword.Password.Length > 0)
            {
                brdPwd.Visibility = Visibility.Hidden;
                tbHidden.Visibility = Visibility.Visible;
            }
            else
            {
                brdPwd.Visibility = Visibility.Visible;
                tbHidden.Visibility = Visibility.Hidden;
            }
            // Enables login when the trimmed password has at least six characters, or in SSO mode
            // whatever the password, and the email is not blank. Example: "abc12" leaves it
            // disabled; "abc123" enables it. The email format is checked by the callers, not here.
            if ((txtPassword.Password.Trim().Length > 5 || CanvasSSO.GetSSO() == CanvasSSO.SSO_CANVAS) && txtEmail.Text.Trim().Length > 0)
            {
                btnLogin.Foreground = Brushes.White;
                btnLogin.IsEnabled = true;
            }
            else
            {

                btnLogin.Foreground = Brushes.Silver; // Silver
                btnLogin.IsEnabled = false;
            }
        }

        private void btnContactSupport_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the login grid for the support form. Unsubscribing before subscribing keeps a
            // single Closing handler however often the form is opened.
            grdMain.Visibility = Visibility.Hidden;
            grdSupport.Visibility = Visibility.Visible;
            ucContact.Closing -= new RoutedEventHandler(ucContact_Closing);
            ucContact.Closing +=new RoutedEventHandler(ucContact_Closing);
            ucContact.txtComments.Text = "";
            ucContact.txtEmail.Text = AppEnvironment.User.Username ;
            ucContact.txtEmail.SelectAll();
            ucContact.txtEmail.Focus();      
        }

        void ucContact_Closing(object sender, RoutedEventArgs e)
        {
            grdMain.Visibility = Visibility.Visible;
            grdSupport.Visibility = Visibility.Hidden;
        }

        public void SetFocus()
        {
            txtEmail.Focus();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Username = txtEmail.Text;
            this.RaiseEvent(new RoutedEventArgs(ResetPasswordClickEvent));
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This tracks the text length and can override what checkForResponses set.
            if (txtEmail.Text.Length > 0)
            {
                tbHiddenEmail.Visibility = Visibility.Visible;
            }
            else
            {
                tbHiddenEmail.Visibility = Visibility.Hidden;
            }
            // An invalid email disables login without running enableLogin. A valid one lets
            // enableLogin apply the password rule.
            if (Validations.EmailAddressCheck(txtEmail.Text.Trim()))
            {
                enableLogin();
            }
            else
            {
                btnLogin.IsEnabled = false;
            }
            // Updated on every keystroke, so btnLogin_Click's comparisons with Username and
            // _username see the text as typed.
            AppEnvironment.User.CurrentUser = txtEmail.Text.Trim();
        }

        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same email-format gate as txtEmail_TextChanged, applied when the box gains focus.
            if (!Validations.EmailAddressCheck(txtEmail.Text.Trim()))
            {
                btnLogin.IsEnabled = false;
            }
            else
            {
                enableLogin();
            }
        }

        /// <summary>
        /// Clears the password together with the error display and the sync message held in the
        /// Tag.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            txtPassword.Password = string.Empty;

            txtPassword.Focus();
            tbError.Visibility = Visibility.Hidden;
            txtPassword.Tag = string.Empty;
        }

        private void btnClearEmail_Click_1(object sender, RoutedEventArgs e)
        {
            txtEmail.Text = string.Empty;
            txtEmail.Focus();
        }

        private void btnClearData_Click_1(object sender, RoutedEventArgs e)
        {
            // After the data is cleared, checkForResponses re-evaluates the email lock and the
            // screen returns to password mode.
            Helper.ClearData();
            checkForResponses();
            showPasswordLogin();
        }

        private void txtPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPassword.SelectAll();
        }

        /// <summary>
        /// Hides every password element and collapses grid rows 2 and 3 to zero height. Clearing
        /// User.ID makes the next login click go through VerifySSO. enableLogin then only needs a
        /// non-blank email.
        /// </summary>
        public void showSSOLogin()
        {
            tbSSOLogin.Visibility = Visibility.Collapsed;
            tbPasswordLogin.Visibility = Visibility.Visible;
            txtPassword.Visibility = Visibility.Collapsed;
            brdPwd.Visibility = Visibility.Collapsed;
            tbPasswordHint.Visibility = Visibility.Collapsed;
            tbresetPwd.Visibility = Visibility.Collapsed;
            tbError.Visibility = Visibility.Collapsed;
            grdMain.RowDefinitions[3].Height = new GridLength(0);
            grdMain.RowDefinitions[2].Height = new GridLength(0);
            CanvasSSO.SetSSO(CanvasSSO.SSO_CANVAS);
            AppEnvironment.User.ID = "";
            btnLogin.Content = "Single Sign On";
            enableLogin();
        }

        public void showPasswordLogin()
        {
            tbSSOLogin.Visibility = Visibility.Visible;
            tbPasswordLogin.Visibility = Visibility.Collapsed;
            txtPassword.Visibility = Visibility.Visible;
            brdPwd.Visibility = Visibility.Visible;
            tbPasswordHint.Visibility = Visibility.Visible;
            tbresetPwd.Visibility = Visibility.Visible;
            // Restores the rows that showSSOLogin collapsed: row 3 sizes to its content and row 2
            // is 30 pixels.
            grdMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
            grdMain.RowDefinitions[2].Height = new GridLength(30);
            
            // The password is cleared only when switching from another mode. When already in
            // password mode, as in the constructor, a remembered password loaded by LoadSettings
            // survives.
            if (CanvasSSO.GetSSO() != CanvasSSO.SSO_DISABLED)
            {
                txtPassword.Password = "";
            }
            CanvasSSO.SetSSO(CanvasSSO.SSO_DISABLED);
            btnLogin.Content = "Log In";
            enableLogin();
        }

        private void hlSSOLogin_Click(object sender, RoutedEventArgs e)
        {
            showSSOLogin();
        }

        private void hlPasswordLogin_Click(object sender, RoutedEventArgs e)
        {
            showPasswordLogin();
        }

        private void VerifySSO()
        {
            // Blanks the stored first name before the host verifies the SSO user.
            AppConfiguration.SetValue(AppConfiguration.KEY_FIRSTNAME, "");
            this.RaiseEvent(new RoutedEventArgs(SSOVerifyClickEvent));
        }

        public void SignInSSO()
        {
            Canvas.Views.wndSSOSignIn wnd = new Views.wndSSOSignIn();
            wnd.Owner = Application.Current.MainWindow;
            // ShowDialog returns a nullable bool. Only a true result raises LoginSyncClickEvent.
            if (wnd.ShowDialog().Value)
            {
                this.RaiseEvent(new RoutedEventArgs(LoginSyncClickEvent));
            }
            // The controls are re-enabled whatever the dialog result was; the email stays locked
            // while stored responses exist.
            UpdateControls(true);
            checkForResponses();
        }
    }
}
