using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.UserControls;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucProxySetting.xaml
    /// </summary>
    public partial class ucProxySetting : UserControl
    {
        /// <summary>
        /// Default constructor 
        /// </summary>
        public ucProxySetting()
        {
            // LoadValues reads the named text boxes, so it has to run after InitializeComponent
            // has created them.
            InitializeComponent();

            LoadValues();
        }

        /// <summary>
        /// loads default values for proxy setting fields
        /// </summary>
        public void ResetProxyValues()
        {
            // This clears only the boxes. The stored settings and the user fields keep their
            // values until each box loses focus.
            txtUserName.Text = string.Empty;
            txtPassword.Password = string.Empty;
            txtURL.Text = string.Empty;
            txtPort.Text = string.Empty;
        }

        /// <summary>
        /// loads values from current user, if available
        /// </summary>
        private void LoadValues()
        {
            // These values fill the boxes without raising LostFocus, so opening the panel writes
            // nothing back to settings.
            txtUserName.Text = AppEnvironment.User.ProxyUserName;
            txtPassword.Password = AppEnvironment.User.ProxyPasword;
            txtURL.Text = AppEnvironment.User.ProxyURL;
            txtPort.Text = AppEnvironment.User.ProxyPort;
        }

        /// <summary>
        /// user control event to save user name value
        /// add the event into general setting db as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Every field saves on its own as soon as it loses focus, using its own setting key.
            // Tabbing through a field that has not changed still rewrites the stored value.
            var oVMSettings = new VMSettings();

            // The trimmed value goes to both the in-memory user and the settings store, so the two
            // stay the same. A blank box stores an empty string; it does not clear the setting.
            AppEnvironment.User.ProxyUserName = txtUserName.Text.Trim();
            oVMSettings.Save(Helper.GetSettingHash("ProxyUserName", AppEnvironment.User.ProxyUserName)); // save to database            
        }

        /// <summary>
        /// user control event to save user password value
        /// add the event into general setting db as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            var oVMSettings = new VMSettings();

            // The user field here is spelled ProxyPasword, with one s, while the key saved below
            // is "ProxyPassword". Renaming either one on its own would break the match between
            // them.
            AppEnvironment.User.ProxyPasword = txtPassword.Password.Trim();
            // add password to general setting, encrypted as AppConfiguration.SaveUserResponse stores it
            oVMSettings.Save(Helper.GetSettingHash("ProxyPassword", string.IsNullOrEmpty(AppEnvironment.User.ProxyPasword) ? AppEnvironment.User.ProxyPasword : Helper.Encryption.Encrypt(AppEnvironment.User.ProxyPasword, "<password-encryption-key>"))); // save to database            
        }

        /// <summary>
        /// user control event to save user proxy value
        /// add the event into general setting db as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtURL_LostFocus(object sender, RoutedEventArgs e)
        {
            var oVMSettings = new VMSettings();

            AppEnvironment.User.ProxyURL = txtURL.Text.Trim();
            // add proxy to general setting
            oVMSettings.Save(Helper.GetSettingHash("ProxyURL", AppEnvironment.User.ProxyURL)); //>Save to database
        }

        /// <summary>
        /// user control event to save user port value
        /// add the event into general setting db as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPort_LostFocus(object sender, RoutedEventArgs e)
        {
            var oVMSettings = new VMSettings();

            // The port is kept as text and trimmed, with no range check. The box only limits what
            // can be typed.
            AppEnvironment.User.ProxyPort = txtPort.Text.Trim();
            // add proxy to general setting
            oVMSettings.Save(Helper.GetSettingHash("ProxyPort", AppEnvironment.User.ProxyPort)); //>Save to database
        }

        /// <summary>
        /// Allow only number is enter on port setting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // EndsWithNonDigit returns true for a non-digit, so setting Handled here swallows that
            // keystroke. Digits pass through to the box. Only the last character of the composed
            // text is checked, and text pasted into the box does not pass through this handler at
            // all.
            if (EndsWithNonDigit(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Verifies is the text value is acceptable/number
        /// </summary>
        /// <param name="text">passed string</param>
        /// <returns>Boolean text is number/not</returns>
        private static bool EndsWithNonDigit(string text)
        {
            // valid input
            if (Char.IsDigit(text, text.Length - 1))
                return false;
            else
                return true;
        }
    }
}
