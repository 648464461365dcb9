/*
 * A filter selector for workflow history that keeps four boolean options in step with the
 * FilterText value on ViewModel.VMWorkflowHistory. Setting an option to true writes its key (or an
 * empty string for "all") into FilterText and raises the bubbling ApplyingFilter routed event so
 * an ancestor can refresh. On construction the control reads the existing FilterText back into the
 * matching option, then binds to itself and loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucFilterWorkflowHistory.xaml
    /// </summary>
    public partial class ucFilterWorkflowHistory : UserControl
    {
        /// <summary>
        /// These keys are both written to FilterText by the setters and compared against it in
        /// LoadFilterDetails, so each must stay distinct; an empty FilterText stands for the "all"
        /// option.
        /// </summary>
        public static string ASSIGNED_TO_ME = "AssignedToMe";
        public static string ASSIGNED_TO_SOMEONE_ELSE = "AssignedToSomeoneElse";
        public static string COMPLETED = "Completed";

        /// <summary>
        /// Setting true clears FilterText and raises ApplyingFilter. Setting false only stores the
        /// flag, so unchecking an option never changes FilterText or raises the event.
        /// </summary>
        public bool IsAll
        {
            get { return _isAll; }
            set 
            {
                _isAll = value;
                if (_isAll)
                {
                    ViewModel.VMWorkflowHistory.FilterText = string.Empty;
                    ApplyFilter();
                }
            }
        }
        private bool _isAll = false;

        public bool IsAssignedToMe
        {
            get { return _isAssignedToMe; }
            set 
            {
                _isAssignedToMe = value;
                if (_isAssignedToMe)
                {
                    ViewModel.VMWorkflowHistory.FilterText = ASSIGNED_TO_ME;
                    ApplyFilter();
                }
            }
        }
        private bool _isAssignedToMe = false;

        public bool IsAssignedToSomeoneElse
        {
            get { return _isAssignedToSomeoneElse; }
            set 
            {
                _isAssignedToSomeoneElse = value;
                if (_isAssignedToSomeoneElse)
                {
                    ViewModel.VMWorkflowHistory.FilterText = ASSIGNED_TO_SOMEONE_ELSE;
                    ApplyFilter();
                }
            }
        }
        private bool _isAssignedToSomeoneElse = false;

        public bool IsCompeleted
        {
            get { return _isCompleted; }
            set 
            {
                _isCompleted = value;
                if (_isCompleted)
                {
                    ViewModel.VMWorkflowHistory.FilterText = COMPLETED;
                    ApplyFilter();
                }
            }
        }
        private bool _isCompleted = false;

        /// <summary>
        /// The Bubble strategy means any ancestor element can handle a filter change by listening
        /// for this event.
        /// </summary>
        public static RoutedEvent ApplyingFilterEvent = EventManager.RegisterRoutedEvent("ApplyingFilterEvent", 
                                                                                      RoutingStrategy.Bubble, 
                                                                                      typeof(RoutedEventHandler), 
                                                                                      typeof(ucFilterWorkflowHistory));
        public event RoutedEventHandler ApplyingFilter
        {
            add { AddHandler(ApplyingFilterEvent, value); }
            remove { RemoveHandler(ApplyingFilterEvent, value); }
        }

        public ucFilterWorkflowHistory()
        {
            // This runs first, so the matching setter raises ApplyingFilter while the control is
            // still being constructed, before any handler can be added through the ApplyingFilter
            // event on this instance.
            LoadFilterDetails();
            // The DataContext is set before InitializeComponent so that XAML bindings resolve
            // against this control's own properties.
            this.DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// For example, a FilterText of "Completed" sets IsCompeleted, and a null or whitespace
        /// FilterText sets IsAll. Any other text sets no flag and raises no event.
        /// </summary>
        private void LoadFilterDetails()
        {
            if(string.IsNullOrWhiteSpace(ViewModel.VMWorkflowHistory.FilterText))
            {
                this.IsAll = true;
            }
            else if(ViewModel.VMWorkflowHistory.FilterText == ASSIGNED_TO_ME)
            {
                this.IsAssignedToMe = true;
            }
            else if(ViewModel.VMWorkflowHistory.FilterText == ASSIGNED_TO_SOMEONE_ELSE)
            {
                this.IsAssignedToSomeoneElse = true;
            }
            else if (ViewModel.VMWorkflowHistory.FilterText == COMPLETED)
            {
                this.IsCompeleted = true;
            };
        }

        private void ApplyFilter()
        {
            this.RaiseEvent(new RoutedEventArgs(ucFilterWorkflowHistory.ApplyingFilterEvent));
        }
    }
}
