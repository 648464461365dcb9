/*
 * Displays and edits the application's settings, reading initial values from the shared
 * AppEnvironment and User state and writing each change back to that state and to storage through
 * VMSettings.Save with a one-key Hashtable. The constructor fills the controls and only then
 * applies the remember-password rule, which can override the loaded value. Each checkbox, combo
 * box and text box handler updates the in-memory value first and then persists it, so both stay
 * aligned after any single change. The combo boxes get their handlers only after their initial
 * values are set, and they persist only when an earlier selection existed.
 */
using Canvas.BusinessLayer;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.CommonLibrary;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Diagnostics;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for UCSettings.xaml
    /// </summary>
    public partial class UCSettings : UserControl
    {
        private bool _isValidForm = true;

        private bool IsValidForm
        {
            get { return _isValidForm; }
            set { _isValidForm = value; }
        }

        public UCSettings()
        {
            InitializeComponent();

            // In the designer there is no loaded user or environment, so loading stops here.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            LoadSettings();
            SetRememberOption();
        }

        /// <summary>
        /// Runs before SetRememberOption, which may hide the remember-password option and reset
        /// RememberPassword to false after this method has set chkRemPwd from it.
        /// </summary>
        public void LoadSettings()
        {
            chkHideFolders.IsChecked = AppEnvironment.User.IsAppFolderHidden == 1 ? true : false;
            if (AppEnvironment.ReStartApp)
                chkRestartApp.IsChecked = true;
            else
                chkRestartApp.IsChecked = false;

            if (AppEnvironment.User.RememberPassword)
                chkRemPwd.IsChecked = AppEnvironment.User.RememberPassword;
            else
                chkRemPwd.IsChecked = false;

            cmbFormat.SelectedIndex = AppEnvironment.WhenFormat;

            // An empty stored level string selects "Error" and does not use the numeric LogLevel.
            if (!String.IsNullOrEmpty(AppEnvironment.LogLevelstr))
                cmbLogLevel.SelectedValue = Logging.GetLogLevelItem(AppEnvironment.LogLevel.ToString());
            else
                cmbLogLevel.SelectedValue = "Error";

            //version
            if (AppSettings.VERSION != null)
            {
                tbVersion.Text = "Version " + AppSettings.VERSION.ToString();
            }
            if (AppEnvironment.WebServicesURL != null)
            {
                tbWebservicesURL.Text = AppEnvironment.WebServicesURL;
            }
            if (AppEnvironment.IsProxyEnabled)
                chkProxy.IsChecked = AppEnvironment.IsProxyEnabled;
            else
            {
                // With the proxy off, the stored proxy details and the values in the proxy control
                // are both cleared each time settings load.
                Helper.RemoveProxyDetails();
                ucProxySetting.ResetProxyValues();
            }

            // Clearing local data is offered only while no user is logged in.
            if (!AppEnvironment.IsLoggedIn)
                btnClearData.Visibility = Visibility.Visible;
            else
                btnClearData.Visibility = Visibility.Collapsed;

            // The handlers are attached after SelectedIndex and SelectedValue are set above, so
            // filling the boxes does not trigger a save. Each call adds another subscription.
            cmbLogLevel.SelectionChanged += new SelectionChangedEventHandler(cmbLogLevel_SelectionChanged);
            cmbFormat.SelectionChanged += new SelectionChangedEventHandler(cmbFormat_SelectionChanged);
        }

        void btnContactSupport_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty address is copied into both AppSettings and AppEnvironment before the
            // support form is shown.
            if (tbWebservicesURL.Text != "")
            {
                AppSettings.APP_WEBSERVICE_URL = tbWebservicesURL.Text.Trim();
                AppEnvironment.WebServicesURL = tbWebservicesURL.Text.Trim();
            }
            grdSettings.Visibility = Visibility.Collapsed;
            grdSupport.Visibility = Visibility.Visible;
            // Removing before adding keeps one subscription however many times the button is
            // pressed.
            ucContact.Closing -= new RoutedEventHandler(ucContact_Closing);
            ucContact.Closing += new RoutedEventHandler(ucContact_Closing);
            ucContact.txtComments.Text = "";
            ucContact.txtComments.Focus();
            ucContact.txtComments.SelectAll();
        }

        void ucContact_Closing(object sender, RoutedEventArgs e)
        {
            grdSettings.Visibility = Visibility.Visible;
            grdSupport.Visibility = Visibility.Collapsed;
        }

        void btnClearData_Click(object sender, RoutedEventArgs e)
        {
            Helper.ClearData();
        }

        /// <summary>
        /// Reads IsChecked rather than assuming true, so the same handler also works when the box
        /// is cleared.
        /// </summary>
        void chkRemPwd_Checked(object sender, RoutedEventArgs e)
        {
            VMSettings settingsVM = new VMSettings();
            AppEnvironment.User.RememberPassword = chkRemPwd.IsChecked.Value;
            Hashtable settingsValue = new Hashtable();
            settingsValue.Add("REMEMBER", AppEnvironment.User.RememberPassword);

            settingsVM.Save(settingsValue);
        }

        private void chkRestartApp_Checked(object sender, RoutedEventArgs e)
        {
            VMSettings settingsVM = new VMSettings();
            AppEnvironment.ReStartApp = chkRestartApp.IsChecked.Value;
            Hashtable settingsValue = new Hashtable();
            settingsValue.Add("RESTART_APP", AppEnvironment.ReStartApp);

            settingsVM.Save(settingsValue);
        }
        void cmbFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VMSettings settingsVM = new VMSettings();
            AppEnvironment.WhenFormat = cmbFormat.SelectedIndex;
            // RemovedItems is empty when there was no earlier selection, so only a change from one
            // format to another is saved. The in-memory value above is updated in both cases.
            if (e.RemovedItems.Count != 0)
            {
                Hashtable settingsValue = new Hashtable();
                settingsValue.Add("WHEN_FORMAT", AppEnvironment.WhenFormat.ToString());
                settingsVM.Save(settingsValue);
            }
        }

        void cmbLogLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VMSettings settingsVM = new VMSettings();
            if (cmbLogLevel.SelectedItem != null)
            {
                // Items must be ComboBoxItem. Their text is mapped to a level, which is turned
                // back into its stored string and applied to the logger at once.
                AppEnvironment.LogLevel = Logging.GetLogLevelText(((ComboBoxItem)cmbLogLevel.SelectedItem).Content.ToString());
                AppEnvironment.LogLevelstr = Logging.GetLogLevelItem(AppEnvironment.LogLevel.ToString());
                Logging.UpdateLogLevel(AppEnvironment.LogLevel);
                // As with the format box, the level is saved only when it replaces an earlier
                // selection.
                if (e.RemovedItems.Count != 0)
                {
                    Hashtable settingsValue = new Hashtable();
                    settingsValue.Add("LOG_LEVEL", AppEnvironment.LogLevelstr);
                    settingsVM.Save(settingsValue);
                }
                e.Handled = true;
            }
        }

        private void tbWebservicesURL_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void tbWebservicesURL_LostFocus(object sender, RoutedEventArgs e)
        {
            // The trimmed text is compared, so focus leaving without a real change, or with only
            // added spaces, saves nothing.
            if (AppEnvironment.WebServicesURL != tbWebservicesURL.Text.Trim())
            {
                UpdateSettingsToDB();
            }
        }

        public void UpdateSettingsToDB()
        {
            // Each address change resets the last sync time to DateTime.MinValue before the new
            // address is stored.
            Helper.UpdateLastSyncTime(DateTime.MinValue);

            VMSettings settingsVM = new VMSettings();

            AppEnvironment.WebServicesURL = tbWebservicesURL.Text.Trim();
            // The login checks the address under this name, as LoadSettings sets both.
            AppSettings.APP_WEBSERVICE_URL = AppEnvironment.WebServicesURL;
            Hashtable settingsValue = new Hashtable();
            settingsValue.Add("WEBSERVICE_URL", AppEnvironment.WebServicesURL);
            settingsVM.Save(settingsValue);
        }

        private void WebservicesURL_Click(object sender, MouseButtonEventArgs e)
        {
            // The address can be edited only when no user is logged in and no VALIDATION_ERROR
            // responses are recorded; otherwise the box becomes read-only when clicked.
            tbWebservicesURL.IsReadOnly = AppEnvironment.IsLoggedIn || ResponseManager.GetResponeseCount(Common.Enumeration.RESPONSE_STATUS.VALIDATION_ERROR) > 0;
        }

        // validation of Settings
        public bool IsFormValid()
        {
            // Only a null or empty address fails; text made only of spaces passes.
            if (String.IsNullOrEmpty(tbWebservicesURL.Text))
            {
                return false;
            }
            return true;
        }

        private void tbWebservicesURL_TextChanged_1(object sender, TextChangedEventArgs e)
        {
        }

        private void chkHideFolders_Checked(object sender, RoutedEventArgs e)
        {
            // The setting is stored as 1 or 0 rather than as a bool, matching the == 1 test in
            // LoadSettings.
            AppEnvironment.User.IsAppFolderHidden = chkHideFolders.IsChecked.Value ? 1 : 0;
            SaveAppFolderSetting();
        }

        private static void SaveAppFolderSetting()
        {
            VMSettings settingsVM = new VMSettings();
            Hashtable settingsValue = new Hashtable();
            settingsValue.Add("IsHideAppFolder", AppEnvironment.User.IsAppFolderHidden);
            settingsVM.Save(settingsValue);
        }

        private void chkHideFolders_Unchecked(object sender, RoutedEventArgs e)
        {
            AppEnvironment.User.IsAppFolderHidden = chkHideFolders.IsChecked.Value ? 1 : 0;
            SaveAppFolderSetting();
        }

        public void SetRememberOption()
        {
            // With HIPAA on or any SSO mode other than disabled, the option is hidden and
            // RememberPassword is set to false in memory only; nothing is saved here.
            if (AppEnvironment.HIPAA || CanvasSSO.GetSSO() != CanvasSSO.SSO_DISABLED)
            {
                lstViewRemPassword.Visibility = Visibility.Collapsed;
                AppEnvironment.User.RememberPassword = false;
                return;
            }
            lstViewRemPassword.Visibility = Visibility.Visible;
        }

        private void chkProxy_Checked(object sender, RoutedEventArgs e)
        {
            VMSettings settingsVM = new VMSettings();
            // The enabled flag is saved before the proxy detail control is shown or hidden to
            // match the box.
            AppEnvironment.IsProxyEnabled = chkProxy.IsChecked.Value;
            settingsVM.Save(Helper.GetSettingHash("IsProxyEnable", AppEnvironment.IsProxyEnabled));
            ucProxySetting.Visibility = chkProxy.IsChecked.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        void btnTermsofService_Click(object sender, RoutedEventArgs e)
        {
            // The configured terms address is handed to Process.Start, which opens it through the
            // shell.
            Process.Start(AppSettings.APP_TERMS_OF_SERVICE_URL);
        }

        void btnPrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(AppSettings.APP_PRIVACY_POLICY_URL);
        }
        
    }

    
}
