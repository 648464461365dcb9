using System;
using System.Web;
using System.Windows;
using System.Windows.Navigation;
using Canvas.CommonLibrary;
using Canvas.Helpers;

namespace Canvas.Views
{
    /// <summary>
    /// The single sign-on dialog. It shows the service's sign-in page for the current user; when
    /// the page sends the browser on to an address carrying a token, the token becomes the user's
    /// credential (AppEnvironment.User.CurrentPassword) and the dialog returns true.
    /// </summary>
    public partial class wndSSOSignIn : Window
    {
        public wndSSOSignIn()
        {
            InitializeComponent();
            // The sign-in keeps its cookies to this process and starts without an earlier
            // session, so another user's sign-in is never reused.
            WinInetHelper.SupressCookiePersist();
            WinInetHelper.EndBrowserSession();
            this.Loaded += new RoutedEventHandler(wndSSOSignIn_Loaded);
        }

        /// <summary>
        /// The sign-in page of the sync service for the current user and the ID verified before.
        /// </summary>
        private static string SignInURL
        {
            get
            {
                return "https://" + AppEnvironment.WebServicesURL + "/sso/signin?email=" + HttpUtility.UrlEncode(AppEnvironment.User.CurrentUser)
                    + "&id=" + HttpUtility.UrlEncode(AppEnvironment.User.ID);
            }
        }

        void wndSSOSignIn_Loaded(object sender, RoutedEventArgs e)
        {
            wbSignIn.Navigate(new Uri(SignInURL));
        }

        private void wbSignIn_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            e.Cancel = TakeToken(e.Uri);
        }

        /// <summary>
        /// A redirect sent by the server raises no Navigating; the address it ends on comes here.
        /// </summary>
        private void wbSignIn_Navigated(object sender, NavigationEventArgs e)
        {
            TakeToken(e.Uri);
        }

        private bool TakeToken(Uri uri)
        {
            string token = uri == null ? null : HttpUtility.ParseQueryString(uri.Query)["token"];
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            AppEnvironment.User.CurrentPassword = token;
            DialogResult = true;
            return true;
        }
    }
}
