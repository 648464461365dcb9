/*
 * A WPF toolbar control that raises a routed Save event when its save button is clicked and shows
 * or collapses its buttons according to a mode. SetTabBarButtonVisibility reads the flag
 * properties on every call, so set them first, either through the two-argument constructor or
 * directly. Changing a flag afterwards has no effect until that method runs again.
 */
using Canvas.Common;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Canvas.UserControls
{
	/// <summary>
	/// Interaction logic for ucMainToolBar.xaml
	/// </summary>
	public partial class ucMainToolBar : UserControl
	{
		public event RoutedEventHandler SaveEvent
		{
			add { AddHandler(Save, value); }
			remove { RemoveHandler(Save, value); }
		}
		/// <summary>
		/// Registered with Direct routing, so only handlers attached to this control through
		/// SaveEvent receive it, and it does not bubble to parent elements.
		/// </summary>
		public static readonly RoutedEvent Save = EventManager.RegisterRoutedEvent("SaveEvent",
			RoutingStrategy.Direct,
			typeof(RoutedEventArgs), typeof(ucMainToolBar));
		public event RoutedEventHandler RememberEvent
		{
			add { AddHandler(Remember, value); }
			remove { RemoveHandler(Remember, value); }
		}
		public static readonly RoutedEvent Remember = EventManager.RegisterRoutedEvent("RememberEvent",
			RoutingStrategy.Direct,
			typeof(RoutedEventArgs), typeof(ucMainToolBar));

		/// <summary>
		/// Read only inside SetTabBarButtonVisibility, where false collapses Recall and Remember
		/// whatever mode is chosen.
		/// </summary>
		public bool IsRemRecallEnabled { get; set; }
        public bool IsWorkFlowEnabled { get; set; }
        public bool HideSaveOption { get; set; }

		private ApplicationEnums.ToolBarTabType _selectedTab;
		/// <summary>
		/// A plain backing field with no change notification, so bindings to this property are not
		/// updated when it is set.
		/// </summary>
		public ApplicationEnums.ToolBarTabType SelectedOption
		{
			get { return _selectedTab; }
			set { _selectedTab = value; }
		}

		public ucMainToolBar()
		{
			InitializeComponent();
		}

		public ucMainToolBar(bool isRemRecallEnabled,bool hideSave)
		{
			this.IsRemRecallEnabled = isRemRecallEnabled;
			this.HideSaveOption = hideSave;
			InitializeComponent();
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			this.RaiseEvent(new RoutedEventArgs(Save));
		}

		private void btnRememb_Click_1(object sender, RoutedEventArgs e)
		{
		}

		private void btnTOC_Click_1(object sender, RoutedEventArgs e)
		{
			
		}

		public void SetTabBarButtonVisibility(ApplicationEnums.ToolBarButtonsVisibility type, bool editable)
		{
			SetTabBarButtonVisibility(type, editable, true);
		}

		/// <summary>
		/// The switch sets a baseline for each mode, and the checks after it override that baseline
		/// in order, so the later rules win. For example, Edit with IsRemRecallEnabled false first
		/// shows Recall and Remember, then collapses them. A mode not listed leaves those buttons
		/// as they were but still gets the overrides.
		/// </summary>
		public void SetTabBarButtonVisibility(ApplicationEnums.ToolBarButtonsVisibility type, bool editable, bool showDelete) 
		{
			switch (type) 
			{
                case ApplicationEnums.ToolBarButtonsVisibility.Edit:
					btnRecall.Visibility = Visibility.Visible;
					btnRememb.Visibility = Visibility.Visible;
					btnSave.Visibility = Visibility.Visible;
					btnReview.Visibility = Visibility.Visible;
					btnClose.Visibility = Visibility.Visible;
					break;
                // The loop popup's modes: it handles Remember, Recall, Delete Row and History alone.
                case ApplicationEnums.ToolBarButtonsVisibility.FORMTAB_IMAGE:
                case ApplicationEnums.ToolBarButtonsVisibility.IMAGETAB:
                case ApplicationEnums.ToolBarButtonsVisibility.Review:
					btnRecall.Visibility = Visibility.Visible;
					btnRememb.Visibility = Visibility.Visible;
					btnReject.Visibility = Visibility.Collapsed;
					btnSave.Visibility = Visibility.Collapsed;
					btnReview.Visibility = Visibility.Collapsed;
					btnClose.Visibility = Visibility.Collapsed;
					break;
                case ApplicationEnums.ToolBarButtonsVisibility.New:
					btnRecall.Visibility = Visibility.Collapsed;
					btnRememb.Visibility = Visibility.Collapsed;
					btnSave.Visibility = Visibility.Visible;
					btnReview.Visibility = Visibility.Visible;
					btnClose.Visibility = Visibility.Visible;
					break;
                case ApplicationEnums.ToolBarButtonsVisibility.ReadOnly:
					btnRecall.Visibility = Visibility.Collapsed;
					btnRememb.Visibility = Visibility.Collapsed;
					btnSave.Visibility = Visibility.Collapsed;
					btnReview.Visibility = Visibility.Collapsed;
					btnClose.Visibility = Visibility.Collapsed;
					break;
			}

            if (!IsRemRecallEnabled)
            {
                btnRecall.Visibility = Visibility.Collapsed;
                btnRememb.Visibility = Visibility.Collapsed;
                
            }

            if(HideSaveOption)
                btnSave.Visibility = Visibility.Collapsed ; 
			// When not editable, Delete Row is collapsed. When editable but showDelete is false,
			// it is only Hidden, which keeps its layout space. Delete Row is never made visible
			// here.
			if (!editable) 
			{
				btnRecall.Visibility = Visibility.Collapsed;
				btnRememb.Visibility = Visibility.Collapsed;
				bnDeleteRow.Visibility = Visibility.Collapsed;
			}
            else if (!showDelete)
            {
                bnDeleteRow.Visibility = Visibility.Hidden;
            }
            // History is set on every call from IsWorkFlowEnabled alone, independent of the mode.
            btnHistory.Visibility = IsWorkFlowEnabled ? Visibility.Visible : Visibility.Collapsed; 
            
		}

		/// <summary>
		/// Write-only. The Review, IMAGETAB and FORMTAB_IMAGE modes collapse Reject, so set this
		/// after SetTabBarButtonVisibility or those modes override it.
		/// </summary>
		public bool ShowRejectHandoffButton
		{
			set
			{
				if (value == true)
				{
					btnReject.Visibility = Visibility.Visible;
				}
				else
				{
					btnReject.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// The tunneling preview event reaches this control before its child buttons, so any mouse
		/// press inside it makes the control focusable and gives it keyboard focus.
		/// </summary>
		private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Focusable = true;
			this.Focus();
		}
		
	}
}
