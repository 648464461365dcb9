/*
 * A WPF dialog that asks for a name under which to save the current response, or asks the user to
 * confirm saving or discarding it, and reports the choice to its owner. The constructor reads
 * ResponseManager.CurrentResponse and the two mode flags to choose between an editable name box
 * and a fixed message, and to set the button captions. Each button handler fills InputBoxEventArgs
 * with the IsClosed, IsDiscardResponse and IsSaveChanges flags, raises the direct InputFormClose
 * event and then closes the window. IsValidInput runs on every text change and again before a
 * save.
 */
using Canvas.BusinessLayer.Services;
using Canvas.Extensions;
using System.Windows;
using System.Windows.Media;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox : Window
    {

        #region Events
        // Create a custom routed event by first registering a RoutedEventID 
        // This event uses the direct routing strategy
        public static readonly RoutedEvent InputFormClosedEvent = EventManager.RegisterRoutedEvent(
            "InputFormClose", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(InputBox));

        // Provide CLR accessors for the event
        public event RoutedEventHandler InputFormClose
        {
            // Direct routing means only handlers attached to this InputBox instance receive the
            // event, so the owner must subscribe before any button is clicked.
            add { AddHandler(InputFormClosedEvent, value); }
            remove { RemoveHandler(InputFormClosedEvent, value); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Copied into args.IsClosed by the save and exit buttons; when true, the exit button reads
        /// "Don't Save" instead of "Cancel".
        /// </summary>
        public bool IsAppClosed
        {
            get;
            set;
        }

        /// <summary>
        /// Switches to discard-confirmation mode, in which the save button reads "Cancel" and skips
        /// name validation.
        /// </summary>
        public bool IsCancelDiscard
        {
            get;
            set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// No TextChanged hook is attached here, so validation runs only when save is clicked.
        /// </summary>
        public InputBox()
        {
            InitializeComponent();
        }

        public InputBox(string label, bool appClosed = false, bool isCancelDiscard = false)
        {
            InitializeComponent();
            IsAppClosed = appClosed;
            IsCancelDiscard = isCancelDiscard;
            btnExit.Style = Application.Current.Resources["MediumSizeCancelButton"] as Style;
            this.tbLabel.Text = label;
            this.txtResponse.Focus();

            // An empty or auto-saved name counts as not yet named by the user. Otherwise the
            // textbox is hidden but still holds the current name, so save passes it back as
            // SubmissionName.
            if (string.IsNullOrEmpty(ResponseManager.CurrentResponse.ResponseName) || ResponseManager.CurrentResponse.ResponseName.Contains("Auto-saved"))
            {
                if (!IsCancelDiscard)
                {
                    this.txtResponse.Text = ResponseManager.GetResponseNameForSave();
                    this.tbSavedMsg.Visibility = Visibility.Hidden;
                    this.tbLabel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.txtResponse.Visibility = Visibility.Hidden;
                    this.tbSavedMsg.Visibility = Visibility.Visible;
                    this.tbLabel.Visibility = Visibility.Hidden;
                    this.txtResponse.Text = ResponseManager.CurrentResponse.ResponseName;
                }
            }
            else
            {
                this.txtResponse.Visibility = Visibility.Hidden;
                this.tbSavedMsg.Visibility = Visibility.Visible;
                this.tbLabel.Visibility = Visibility.Hidden;
                this.txtResponse.Text = ResponseManager.CurrentResponse.ResponseName;
            }

            // For example, appClosed=true with isCancelDiscard=false gives "Don't Save" in the
            // secondary style, and the height becomes 230 when the message is shown.
            if (appClosed == false)
            {
                // Change button text when the application is not being closed.
                this.btnExit.Content = "Cancel";
            }
            else
            {
                if (!this.IsCancelDiscard)
                {
                    btnExit.Style = Application.Current.Resources["MediumSizeButtonSecondary"] as Style;
                    this.btnExit.Content = "Don't Save";
                    if (this.tbSavedMsg.Visibility == Visibility.Visible)
                    {
                        this.Height = 230;
                    }
                }
            }

            // Discard mode runs last, so its captions override the ones set above whatever
            // appClosed is.
            if (IsCancelDiscard)
            {
                this.tbHeading.Text = "Discard Changes?";
                this.tbSavedMsg.Text = "Are you sure you want to discard your changes?";
                this.btnSaveContinue.Content = "Cancel";
                this.btnExit.Content = "Discard";
                this.Height = 230;
            }

            // Selecting all lets typing replace the suggested name, and hooking TextChanged after
            // the text is set keeps the prefill from triggering validation.
            txtResponse.SelectAll();
            // Hooks on any text changes inside the textbox for any validations.
            txtResponse.TextChanged += new System.Windows.Controls.TextChangedEventHandler(txtResponse_TextChanged);
            // Points the XAML bindings at this window's own properties.
            DataContext = this;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Save button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // In discard mode this button bypasses validation and reports neither save nor close,
            // so it acts as a way to back out.
            if (IsValidInput() || IsCancelDiscard)
            {
                InputBoxEventArgs args = new InputBoxEventArgs(InputFormClosedEvent);
                args.IsClosed = this.IsAppClosed;
                args.IsDiscardResponse = false;
                args.IsSaveChanges = true;
                if (IsCancelDiscard)
                {
                    args.IsSaveChanges = false;
                    args.IsClosed = false;
                }
                args.SubmissionName = this.txtResponse.Text.Trim();

                // Raise the save event back to the main form.
                RaiseEvent(args);
                // RaiseEvent runs the handlers synchronously, so the owner sees the args before
                // the window closes.
                this.Close();
            }
        }

        /// <summary>
        /// Exit button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            InputBoxEventArgs args = new InputBoxEventArgs(InputFormClosedEvent);
            // Discard is decided by the caption text, so only "Discard" or "Don't Save" yield
            // true. Renaming those captions in the constructor changes this result.
            args.IsDiscardResponse = ((System.Windows.Controls.Button)sender).Content.Equals("Discard") || ((System.Windows.Controls.Button)sender).Content.Equals("Don't Save");
            args.IsClosed = this.IsAppClosed;
            args.IsSaveChanges = false; // Save logic is implemented in main form, not here.

            // Raise the exit event back to the main form.
            RaiseEvent(args);
            this.Close();
        }

        /// <summary>
        /// Reports all flags false in every mode.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            InputBoxEventArgs args = new InputBoxEventArgs(InputFormClosedEvent);
            args.IsDiscardResponse = false;
            args.IsClosed = false;
            args.IsSaveChanges = false;
            RaiseEvent(args);
            this.Close();
        }

        private void txtResponse_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The result is ignored; this call only refreshes the error label and border.
            IsValidInput();
        }

        private bool IsValidInput()
        {
            //name validation logic not required where previously saved is not changed.
            if (ResponseManager.CurrentResponse.IsSavedResponse())
            {
                return true;
            }
            // Whitespace-only input counts as empty.
            if (this.txtResponse.Text.Trim() != string.Empty)
            {
                lblError.Visibility = Visibility.Hidden;
                txtResponse.BorderBrush = Brushes.Gray;
                return true;
            }
            else
            {
                lblError.Visibility = Visibility.Visible;
                txtResponse.BorderBrush = Brushes.Red;
                txtResponse.BorderThickness = new Thickness(1);
                return false;
            }
        }
        #endregion


    }
}
