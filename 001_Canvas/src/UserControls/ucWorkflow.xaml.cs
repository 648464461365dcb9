/*
 * Shows the workflow history list, lets the user filter, refresh and page through it, and passes
 * row actions up to whatever hosts the control. The constructor loads the first set of rows
 * through UI_WorkflowHistory and turns the row count into a page number. Filtering opens a modal
 * host window around ucFilterWorkflowHistory; applying the filter closes that window and reloads.
 * Reloads and further pages are requested by raising SyncClick. The scroll handler then disables
 * the scroller and shows progress, and only RefreshWorkflowList turns both back. Paging state
 * lives in UI_WorkflowHistory's static members, and the filter label is read from the static
 * VMWorkflowHistory.FilterText.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.Extensions;
using Canvas.FieldFactory.Common;
using Canvas.ViewModel;

namespace Canvas.UserControls
{
	/// <summary>
	/// Interaction logic for ucWorkflow.xaml
	/// </summary>
	public partial class ucWorkflow : UserControl
	{
		#region properties & variables -------

		//variable
		ucFilterWorkflowHistory ucFilterWorkflow = null;
		/// <summary>
		/// Kept so CloseFilterScreen can close the same window that btnWorkflowFilter_Click opened.
		/// </summary>
		Views.wndUCHostWindow owndUCHostWindow = null;
		/// <summary>
		/// Raises no change notification, so bindings only see the value it holds when DataContext
		/// is assigned in the constructor.
		/// </summary>
		public ObservableCollection<VMWorkflowHistory> workflowHistoryCollection { get; set; }

		#endregion

		#region Routed Events ------

		/// <summary>
		///  List Of Evvents(RoutedEvents)
		/// </summary>
		///
		//Handle Event To OwnerControl
		public static RoutedEvent AppOpeningEvent = EventManager.RegisterRoutedEvent("AppOpening", RoutingStrategy.Bubble, typeof(Canvas.Extensions.ApplistEventArgs), typeof(ucWorkflow));
		public event RoutedEventHandler AppOpening
		{
			add { AddHandler(AppOpeningEvent, value); }
			remove { RemoveHandler(AppOpeningEvent, value); }
		}

		/// <summary>
		/// Bubbles to ancestors. It is raised after ReloadWorkflow clears the collections and after
		/// the scroll handler advances the page, so a listener sees UI_WorkflowHistory's state as
		/// it is at that moment.
		/// </summary>
		public static RoutedEvent SyncClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucWorkflow));
		public event RoutedEventHandler SyncClick
		{
			add { AddHandler(SyncClickEvent, value); }
			remove { RemoveHandler(SyncClickEvent, value); }
		}

		/// <summary>
		/// Direct routing means only handlers attached to this control itself receive it; the
		/// payload is an IDInformation built from the clicked row.
		/// </summary>
		public static RoutedEvent EditSubmissionEvent = EventManager.RegisterRoutedEvent("EditSubmission", RoutingStrategy.Direct, typeof(RoutedCustomEventArgs), typeof(ucWorkflow));
		public event RoutedEventHandler EditSubmission
		{
			add { AddHandler(EditSubmissionEvent, value); }
			remove { RemoveHandler(EditSubmissionEvent, value); }
		}

		/// <summary>
		/// Direct like EditSubmission, but the payload is only the row's GUID.
		/// </summary>
		public static RoutedEvent ShowTheFlowClickEvent = EventManager.RegisterRoutedEvent("ShowTheFlowClick", RoutingStrategy.Direct, typeof(RoutedCustomEventArgs), typeof(ucWorkflow));
		public event RoutedEventHandler ShowTheFlowClick
		{
			add { AddHandler(ShowTheFlowClickEvent, value); }
			remove { RemoveHandler(ShowTheFlowClickEvent, value); }
		}
		#endregion

		#region Init -------------------------
		/// <summary>
		/// LoadWorkFlow runs before DataContext is set, so the collection is already assigned when
		/// bindings first read it.
		/// </summary>
		public ucWorkflow()
		{
			InitializeComponent();
			LoadWorkFlow();
			DataContext = this;
		}


		/// <summary>
		/// Resets the page to 1, loads with no existing collection, then derives the page from the
		/// row count at 25 per page. For example, 60 rows give 60/25 = 2 with remainder 10, so page
		/// 3. Exactly 50 rows give page 2. An empty result leaves page 1.
		/// </summary>
		void LoadWorkFlow()
		{
			SetFilterText();
			UI_WorkflowHistory.WorkflowHistoryCurrentPage = 1;
			workflowHistoryCollection = UI_WorkflowHistory.LoadWorkflowHistory(null);
			if (workflowHistoryCollection.Count > 0)
			{
				int pages = workflowHistoryCollection.Count / 25;
				UI_WorkflowHistory.WorkflowHistoryCurrentPage = workflowHistoryCollection.Count % 25 == 0 ? pages : pages + 1;
			}
		}
		#endregion

		#region Actions ----------------------
		/// <summary>
		/// Dims the main window to half opacity while the filter is open. The filter control is
		/// hosted in a fresh 200 by 330 window owned by the main window, spanning both grid columns
		/// and offset 25 px from the top.
		/// </summary>
		private void btnWorkflowFilter_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.Opacity = 0.5;

			ucFilterWorkflow = new ucFilterWorkflowHistory();
			ucFilterWorkflow.ApplyingFilter += new RoutedEventHandler(ucFilterWorkflow_ApplyingFilter);
			Grid.SetRow(ucFilterWorkflow, 0);
			owndUCHostWindow = new Views.wndUCHostWindow();
			owndUCHostWindow.Owner = AppEnvironment.GetMainWindow;
			owndUCHostWindow.Width = 200;
			owndUCHostWindow.Height = 330;
			owndUCHostWindow.grdMain.Children.Add(ucFilterWorkflow);
			owndUCHostWindow.grdMain.SetValue(Grid.ColumnSpanProperty, 2);
			ucFilterWorkflow.SetValue(Grid.ColumnSpanProperty, 2);
			ucFilterWorkflow.Margin = new Thickness(0, 25, 0, 0);

			// ShowDialog blocks until the host window closes, either by the user or through
			// CloseFilterScreen, so full opacity is restored only afterwards.
			owndUCHostWindow.ShowDialog();
			Application.Current.MainWindow.Opacity = 1;
		}

		/// <summary>
		/// Closes the host window, then detaches the filter control from its grid and drops the
		/// reference. If the control is no longer in the grid, the field keeps its old value.
		/// </summary>
		void CloseFilterScreen()
		{
			if (owndUCHostWindow != null)
			{
				owndUCHostWindow.Close();
				if (owndUCHostWindow.grdMain.Children.Contains(ucFilterWorkflow))
				{
					owndUCHostWindow.grdMain.Children.Remove(ucFilterWorkflow);
					ucFilterWorkflow = null;
				}
			}
		}

		/// <summary>
		/// Leaves the label untouched when FilterText is null or whitespace. The two assignment
		/// constants map to readable labels, and any other filter value is shown verbatim.
		/// </summary>
		void SetFilterText()
		{
			if (!string.IsNullOrWhiteSpace(VMWorkflowHistory.FilterText))
			{
				if (VMWorkflowHistory.FilterText == ucFilterWorkflowHistory.ASSIGNED_TO_ME)
					tbFilterText.Text = "Assigned to me";
				else if (VMWorkflowHistory.FilterText == ucFilterWorkflowHistory.ASSIGNED_TO_SOMEONE_ELSE)
					tbFilterText.Text = "Assigned to someone else";
				else
					tbFilterText.Text = VMWorkflowHistory.FilterText;
			}
		}
		/// <summary>
		/// The dialog is closed first so ShowDialog returns and opacity is restored before the
		/// reload is requested.
		/// </summary>
		private void ucFilterWorkflow_ApplyingFilter(object sender, RoutedEventArgs e)
		{
			CloseFilterScreen();
			ReloadWorkflow();
		}

		private void btnWorkflowRefresh_Click(object sender, RoutedEventArgs e)
		{
			this.ReloadWorkflow();
		}

		/// <summary>
		/// Acts only when the sender is a Button whose DataContext is a workflow row. Any other
		/// sender does nothing.
		/// </summary>
		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button && (sender as Button).DataContext is VMWorkflowHistory)
			{
				var workflow = (sender as Button).DataContext as VMWorkflowHistory;
				// The edit flag and the progress indicator are set before the event is raised, so
				// the handler can already see them.
				UI_WorkflowHistory.IsWorkflowEditClick = true;
				AppEnvironment.GetMainWindow.IsShowProgress(true);
				this.RaiseEvent(new RoutedCustomEventArgs(EditSubmissionEvent,
					new IDInformation
					{
						FormID = workflow.FormID,
						GUID = workflow.GUID,
						AppName = workflow.AppName
					}));
			}
		}

		/// <summary>
		/// Same sender check as btnEdit_Click, but it raises ShowTheFlowClick with only the row's
		/// GUID and leaves the edit flag alone.
		/// </summary>
		private void btnShowtheflow_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button && (sender as Button).DataContext is VMWorkflowHistory)
			{
				var workflow = (sender as Button).DataContext as VMWorkflowHistory;
				AppEnvironment.GetMainWindow.IsShowProgress(true);
				this.RaiseEvent(new RoutedCustomEventArgs(ShowTheFlowClickEvent, workflow.GUID));
			}
		}
		#endregion

		#region Pagingation
		void workflowHistory_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			var scroller = (ScrollViewer)sender;
			var offset = scroller.ScrollableHeight - scroller.VerticalOffset;
			// This only fires within 50 px above the bottom, the bottom itself (0) included. For
			// example, ScrollableHeight 800 with VerticalOffset 770 leaves 30. A list that fits
			// without scrolling loads nothing, and no request starts while the adorner shows or
			// once the last page is reached.
			if (scroller.ScrollableHeight > 0 &&
				offset < 50 &&
				!ucLoadingAdorner.IsAdornerVisible &&
				UI_WorkflowHistory.WorkflowHistoryCurrentPage < UI_WorkflowHistory.WorkflowHistoryTotalPages)
			{
				// Disabling the scroller stops further scroll events from requesting more pages
				// until RefreshWorkflowList re-enables it. The page is incremented before
				// SyncClick so the listener sees the new page number.
				scroll.IsEnabled = false;
				UI_WorkflowHistory.WorkflowHistoryCurrentPage++;
				AppEnvironment.GetMainWindow.IsShowProgress(true);
				this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
			}
		}

		/// <summary>
		/// Clears the loaded collections, then asks the host to sync again. The page number is not
		/// reset here.
		/// </summary>
		public void ReloadWorkflow()
		{
			UI_WorkflowHistory.ClearCollections();
			this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
		}

		/// <summary>
		/// Passes the bound collection back to LoadWorkflowHistory and ignores the return value, so
		/// workflowHistoryCollection keeps pointing at the collection the view is bound to. It then
		/// hides progress and undoes the scroller lock set by the scroll handler.
		/// </summary>
		public void RefreshWorkflowList()
		{
			UI_WorkflowHistory.LoadWorkflowHistory(workflowHistoryCollection);
			AppEnvironment.GetMainWindow.IsShowProgress(false);
			scroll.IsEnabled = true;
		}
		#endregion
	}

	/// <summary>
	/// Payload of EditSubmission, copied from the clicked VMWorkflowHistory row.
	/// </summary>
	public class IDInformation
	{
		public long FormID { get; set; }
		public string GUID { get; set; }
		public string AppName { get; set; }
	}
}
