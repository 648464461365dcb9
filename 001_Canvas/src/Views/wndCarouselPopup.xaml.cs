/*
 * A WPF window that walks a user through five carousel pages (welcome, app list, typing a
 * submission, submitting it, ready), with one boolean flag per page exposed for binding. The
 * window is its own DataContext, so each flag setter raises PropertyChanged and the bound view
 * updates. Clicking an ellipse jumps straight to a page, the Next link moves one page forward in
 * fixed order and closes the window from the last page, and Skip closes it at once. Every page
 * change first clears all flags and then sets one, so after any handler exactly one flag is true.
 */
namespace Canvas.Views {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for wndCarouselPopup.xaml
    /// </summary>
    public partial class wndCarouselPopup : Window, INotifyPropertyChanged {

        #region Fields
        /// <summary>
        /// Welcome starts true so the first page is shown when the window opens, before any click.
        /// </summary>
        private bool _isWelcomeActive = true;
        private bool _isApplistActive;
        private bool _isSubmissionTypingActive;
        private bool _isSubmissionSubmitActive;
        private bool _isReadyActive;
        #endregion

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsWelcomeActive {
            get { return _isWelcomeActive; }
            set {
                _isWelcomeActive = value;
                NotifyPropertyChanged("IsWelcomeActive");
            }
        }

        public bool IsAppListActive {
            get { return _isApplistActive; }
            set {
                _isApplistActive = value;
                NotifyPropertyChanged("IsAppListActive");
            }
        }
        public bool IsSubmissionTypingActive {
            get { return _isSubmissionTypingActive; }
            set {
                _isSubmissionTypingActive = value;
                NotifyPropertyChanged("IsSubmissionTypingActive");
            }
        }
        public bool IsSubmissionSubmitActive {
            get { return _isSubmissionSubmitActive; }
            set {
                _isSubmissionSubmitActive = value;
                NotifyPropertyChanged("IsSubmissionSubmitActive");
            }
        }
        public bool IsReadyActive {
            get { return _isReadyActive; }
            set {
                _isReadyActive = value;
                NotifyPropertyChanged("IsReadyActive");
            }
        }

        public string UserName { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// UserName is assigned before the XAML is loaded.
        /// </summary>
        public wndCarouselPopup(string userName) {
            UserName = userName;
            this.DataContext = this;
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// PropertyChanged is null until something subscribes, such as a binding, and the check
        /// skips raising the event in that case.
        /// </summary>
        private void NotifyPropertyChanged(String propName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region Events
        private void WelcomeEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            SetAllInActive();
            IsWelcomeActive = true;
        }

        private void ApplistEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            SetAllInActive();
            IsAppListActive = true;
        }

        private void SubmissionTypingEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            SetAllInActive();
            IsSubmissionTypingActive = true;
        }

        private void SubmissionSubmitEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            SetAllInActive();
            IsSubmissionSubmitActive = true;
        }
        private void ReadyEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            SetAllInActive();
            IsReadyActive = true;
        }

        /// <summary>
        /// The checks run in page order and each returns after one step, so a click advances
        /// exactly one page. For example, with the app list active it clears all flags and sets the
        /// typing page. With the ready page active the window closes, and with no flag set nothing
        /// happens.
        /// </summary>
        private void NextHyperlink_Click(object sender, RoutedEventArgs e) {
            if (IsWelcomeActive) {
                SetAllInActive();
                IsAppListActive = true;
                return;
            }

            if (IsAppListActive) {
                SetAllInActive();
                IsSubmissionTypingActive = true;
                return;
            }

            if (IsSubmissionTypingActive) {
                SetAllInActive();
                IsSubmissionSubmitActive = true;
                return;
            }

            if (IsSubmissionSubmitActive) {
                SetAllInActive();
                IsReadyActive = true;
                return;
            }

            if (IsReadyActive) { Close(); return; }
        }

        /// <summary>
        /// Each setter raises its own notification, so this fires five PropertyChanged events,
        /// including for flags that were already false.
        /// </summary>
        private void SetAllInActive() {
            IsWelcomeActive = false;
            IsAppListActive = false;
            IsSubmissionTypingActive = false;
            IsSubmissionSubmitActive = false;
            IsReadyActive = false;
        }
        #endregion

        /// <summary>
        /// Closes the window without visiting the remaining pages.
        /// </summary>
        private void SkipHyperlink_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
