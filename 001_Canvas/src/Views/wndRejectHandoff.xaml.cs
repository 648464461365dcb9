/*
 * Collects a rejection note for a handoff and records the rejection on the response being handled.
 * The OK button requires a non-blank note. It then moves the current response to its parent when
 * one is found, stamps the rejection fields, marks it Submitted and saves it. Both buttons close
 * the optional oWindow, when set, before closing this dialog. A response with no parent GUID is
 * not changed, and OK just closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Canvas.MessageServices;
using Canvas.BusinessLayer.Services;
using Canvas.BusinessLayer.Model;
using System.Globalization;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for wndRejectHandoff.xaml
    /// </summary>
    public partial class wndRejectHandoff : Window
    {
        /// <summary>
        /// Companion window that both buttons close, when set, before this dialog closes.
        /// </summary>
        Window oWindow;

        public wndRejectHandoff()
        {
            this.InitializeComponent();
            // Focus is given on Loaded so the caret starts in the note box without a click.
            this.Loaded += new RoutedEventHandler(wndRejectHandoff_Loaded);
        }

        void wndRejectHandoff_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtRejectNote.Focus();
        }
        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (oWindow != null)
                oWindow.Close();

            // The main window's overlay is switched off before this dialog closes.
            AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window stays shown: hiding it would end the caller's ShowDialog. On an empty or
            // whitespace-only note the message box shows over it, the overlay stays on and focus
            // goes back in the note.
            if (this.txtRejectNote.Text.Trim().Length == 0)
            {
                MessageService.ShowMessage("Rejection Note Required", "A note describing the reason you are rejecting this handoff is required.", MessageServices.ExMsgStyling.MB_OK, null, MessageBoxSize.SIZE_SMALL);
                AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);
                txtRejectNote.Focus();
                return;
            }
            // Only a response with a parent GUID gets the rejection recorded; with an empty GUID
            // this block is skipped and nothing is saved.
            if (ResponseManager.CurrentResponse.ResponseParentGUID.Length > 0)
            {
                // When the parent lookup returns null, CurrentResponse is left as it was, so the
                // child response itself is marked rejected.
                ResponseViewModel parentResponse = ResponseManager.GetResponseByID(ResponseManager.CurrentResponse.ResponseParentGUID, true);
                if (parentResponse != null)
                    ResponseManager.CurrentResponse = parentResponse;
                if (ResponseManager.CurrentResponse != null)
                {
                    // UTC time formatted with the invariant culture, so the stored text does not
                    // depend on the user's locale settings.
                    ResponseManager.CurrentResponse.ResponseDT = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
                    ResponseManager.CurrentResponse.ResponseHandOffRejected = 1;
                    ResponseManager.CurrentResponse.ResponseHandOffRejectNote = this.txtRejectNote.Text;
                    // The name is taken from CurrentResponse after the switch above, so it is the
                    // parent's name whenever a parent was found.
                    ResponseManager.CurrentResponse.ResponseHandOffRejectName = ResponseManager.CurrentResponse.ResponseName;
                    ResponseManager.CurrentResponse.ResponseStatus = (int)Canvas.Common.Enumeration.ResponseStatus.Submitted;
                    ResponseManager.CurrentResponse.Save(true, false, true, false, true);
                    AppEnvironment.AutoSaved = String.Empty;
                    AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
                }
            }
            if (oWindow != null)
                oWindow.Close();

            Close();
        }
    }
}
