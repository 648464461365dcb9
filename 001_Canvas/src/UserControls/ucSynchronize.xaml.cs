/*
 * Shows the last sync time and turns the sync button's click into a bubbling SyncClick routed
 * event that an ancestor handles. SetSyncStatus must be called to fill the label; the constructor
 * does not call it.
 */
#region

using System.Windows;
using System.Windows.Controls;
using Canvas.CommonLibrary;
using Canvas.Extensions;
using Canvas.Views;
using Canvas.Common.Enumeration;

#endregion

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucSynchronize.xaml
    /// </summary>
    public partial class ucSynchronize : UserControl
    {
        #region Private

        private SYNC_STATUS _eSyncStatus;

        #endregion

        #region Constructor

        public ucSynchronize()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void SetSyncStatus()
        {
            // GetTimeLabel receives LastSyncTime as a string, so its display format depends on
            // that string conversion.
            lblLastSync.Text = "Last Sync: " + UI_Common.GetTimeLabel(AppEnvironment.User.LastSyncTime.ToString());
        }

        public event RoutedEventHandler SyncClick
        {
            add { AddHandler(SyncClickEvent, value); }
            remove { RemoveHandler(SyncClickEvent, value); }
        }

        /// <summary>
        /// Registered as "Click" with this control as owner, separate from ucSubmissionHistory's
        /// same-named event, so listeners must attach to ucSynchronize.SyncClickEvent.
        /// </summary>
        public static RoutedEvent SyncClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
                                             typeof (ucSynchronize));

        #region Events

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
        }

        public SYNC_STATUS SyncStatus
        {
            get { return _eSyncStatus; }
        }

        private void Synchronize_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #endregion
    }
}
