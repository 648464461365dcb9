/*
 * Feedback panel. The click handler stores the trimmed comments in AppEnvironment.UserFeedback,
 * shows progress and starts SubmitFeedback on a new ucSynchronizeProgress. The completion handler
 * hides progress, clears UserFeedback and acts on the result. Success or an ordinary failure shows
 * a message, clears the text and selects the My Apps tab, while a freemium failure may open the
 * license UI instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Canvas.CommonLibrary;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.MessageServices;
using Canvas.Extensions;
using static Canvas.Common.ApplicationEnums;
using Canvas.Views;

namespace Canvas.UserControls
{
	/// <summary>
	/// Interaction logic for ucFeedback.xaml
	/// </summary>
	public partial class ucFeedback : UserControl
	{
		public ucFeedback()
		{
			this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(ucFeedback_Loaded);
		}

        /// <summary>
        /// Focus goes to the comment box only when a current user is set.
        /// </summary>
        void ucFeedback_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppEnvironment.User.CurrentUser))
                this.txtComments.Focus();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            AppEnvironment.UserFeedback = this.txtComments.Text.Trim();
            AppEnvironment.GetMainWindow.IsShowProgress(true);
            ucSynchronizeProgress ucSyncPro = new ucSynchronizeProgress();
            // A new progress control and a new subscription are created on each click, so each
            // submission raises its own completion event.
            ucSyncPro.SyncProgressCompleted += new RoutedEventHandler(ucSyncPro_SyncProgressCompleted);
            ucSyncPro.SubmitFeedback();
        }

        void ucSyncPro_SyncProgressCompleted(object sender, RoutedEventArgs e)
        {
            AppEnvironment.GetMainWindow.IsShowProgress(false);
            AppEnvironment.UserFeedback = "";
            // Only SyncEventArgs carry the result. Any other event args leave the text and the
            // selected tab unchanged once progress is hidden.
            SyncEventArgs arg = e as SyncEventArgs;
            if (arg != null)
            {
                if (arg.IsSyncSuccess)
                {
                    MessageService.ShowMessage("Feedback", "Feedback submitted successfully.");
                    ClearTextAndSelectMyAppTab();
                }

                else if (!arg.IsSyncSuccess && AppEnvironment.IsSyncFailedDueToFreemium && Application.Current.MainWindow is CanvasWindow)
                {
                    // Reached only when the failure is flagged as freemium and the main window is
                    // a CanvasWindow; any other failure gets the generic error message below.
                    CanvasWindow mainWindow = Application.Current.MainWindow as CanvasWindow;

                    //Open license expired UI
                    bool showFreemiumLicensePanel = mainWindow.OpenFreemiumUI(btnBack_Click);

                    // OpenFreemiumUI receives this click handler. When it reports that no panel
                    // was shown, the comments are cleared but the current tab stays selected.
                    if (!showFreemiumLicensePanel)
                    {
                        //Subscription UI not open
                        txtComments.Text = "";
                        txtComments.Focus();
                    }
                }

                else
                {
                    MessageService.ShowMessage("Error", "Some error occurred while submitting feedback.");
                    ClearTextAndSelectMyAppTab();
                }
            }
        }

        /// <summary>
        /// If user selects non-freemium section flow, then app will show message & erase comments. After this flow completes, user will be directed to MyApp tab
        /// </summary>
        private void ClearTextAndSelectMyAppTab()
        {
            txtComments.Text = "";
            txtComments.Focus();
            AppEnvironment.GetMainWindow.tbitmMyApps.IsSelected = true;
        }

    }
}
