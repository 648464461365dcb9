using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Canvas.ControlFactory.Common;
using Canvas.BusinessLayer.Model;
using Canvas.FieldFactory;
using Canvas.CommonLibrary;
using Canvas.BusinessLayer.Services;
using Canvas.UserControls;
using Canvas.Common.Enumeration;
using Canvas.MessageServices;
using static Canvas.Common.ApplicationEnums;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for wndLoopScreenPopup.xaml
    /// </summary>
    public partial class wndLoopScreenPopup : Window
    {
        #region Events
        /// <summary>
        /// Occurs when [popup closing].
        /// </summary>
        public event EventHandler PopupClosing;
        /// <summary>
        /// Called when [popup closing].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnPopupClosing(LoopResponseArgs e)
        {
            if (PopupClosing != null)
            {
                PopupClosing(this, e);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether this instance is response edit.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is response edit; otherwise, <c>false</c>.
        /// </value>
        public bool IsResponseEdit { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is details screen menu show.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is details screen menu show; otherwise, <c>false</c>.
        /// </value>
        public bool IsDetailsScreenMenuShow { get; set; }
        #endregion

        #region Private Members
        private Canvas.UserControls.ucAddNewRowToList oucAddNewRowToList;
        private Canvas.UserControls.ucCanvasAppViewer oucCanvasAppViewer;
        private ResponseDataViewModel rootKeyResponseData;
        private ResponseDataViewModel keyResponseData;
        private bool isDeleteKey = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="wndLoopScreenPopup" /> class.
        /// </summary>
        /// <param name="keyResponseData">The key response data.</param>
        public wndLoopScreenPopup(ResponseDataViewModel keyResponseData)
        {
            // Kept as the row created for this popup; CancelResponseValues removes it from the
            // current response when a new entry is abandoned.
            rootKeyResponseData = keyResponseData;
            InitializeComponent();

            // The owner must be set before sizing, because SetHeightAndWidth reads the main
            // window's actual size.
            SetPopupParent();
            ucToolBar.IsRemRecallEnabled = FormManager.UserForm.RememberRecallEnabled;
            ucToolBar.IsWorkFlowEnabled = (ResponseManager.CurrentResponse != null) && ((ResponseManager.CurrentResponse.ResponseHandOffID > 0) || ResponseManager.CurrentResponse.ResponseHandOffRejected == 1);
            ucToolBar.bnDeleteRow.Click += new RoutedEventHandler(bnDeleteRow_Click);
            ucToolBar.btnRememb.Click += new RoutedEventHandler(btnRememb_Click);
            ucToolBar.btnRecall.Click += new RoutedEventHandler(btnRecall_Click);
            ucToolBar.btnHistory.Click += new RoutedEventHandler(AppEnvironment.GetMainWindow.ShowResponseFlow);
            ucToolBar.Height = 60;
            IsDetailsScreenMenuShow = true;
            ucToolBar.DataContext = this;

            SetHeightAndWidth();
        }

        void bnDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            if (MessageService.ShowMessage("Delete Row?", "Are you sure you wish to delete this row?", ExMsgStyling.YES_NO, new List<string>() { "Delete", "Cancel" }, MessageBoxSize.EXECUTION, this) == MessageBoxResult.Yes)
            {
                isDeleteKey = true;
                // Deletion goes through the same completion path as a finished row, with isDelete
                // so the list below drops the row instead of refreshing it.
                ResponseCompleted(new LoopResponseArgs(oucCanvasAppViewer.KeyFieldResponseData, true, false), true);
                // Cleared so a later close does not report the deleted row as the popup's result.
                keyResponseData = null;
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Sets the parent of popup to main detials screen.
        /// </summary>
        private void SetPopupParent()
        {
            this.Owner = AppEnvironment.GetMainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        /// <summary>
        /// Sets the height and width of popup on 80 percent of main window.
        /// </summary>
        private void SetHeightAndWidth()
        {
            // Sized to 80% of the main window: a 1000 x 700 main window gives a 560 high, 800 wide
            // popup.
            this.Height = (AppEnvironment.GetMainWindow.ActualHeight) * 0.8;
            this.Width = (AppEnvironment.GetMainWindow.ActualWidth) * 0.8;
        }

        /// <summary>
        /// Generates the controls.
        /// </summary>
        /// <param name="keyCtrl">The key CTRL.</param>
        private void GenerateControls(CanvasFieldBase keyCtrl)
        {
            // Create a new row
            RowDefinition oRow = new RowDefinition();
            // A default GridLength is one star, so the new row takes the remaining height.
            oRow.Height = new GridLength();

            // Add the row to the Grid
            this.grdSheet.RowDefinitions.Add(oRow);

            // Set the values for the left, top, and height margins.
            ((FrameworkElement)keyCtrl).Margin = new Thickness(0, 10, 0, 0);
        }

        /// <summary>
        /// Handles the Closing event of the wndLoopScreenPopup control. It show the window on main window 
        /// by enabling its overlay window and fires the Popup Closing event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void wndLoopScreenPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removes the overlay added on Loaded before the closing event is raised.
            AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
            // keyResponseData is null after a delete or cancel, and set only when the last screen
            // completes with a key added or saves without multisection.
            OnPopupClosing(new LoopResponseArgs(keyResponseData, false, isDeleteKey));
        }

        /// <summary>
        /// Handles the Loaded event of the wndLoopScreenPopup control. It sets the modal view of the popup
        /// by enabling the overlay window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void wndLoopScreenPopup_Loaded(object sender, RoutedEventArgs e)
        {
            AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClose_Click_1(object sender, RoutedEventArgs e)
        {
            //if KeyField Page then Close this Popup And Return to Canvas Home
            if (grdSheet.Children != null)
            {
                // grdSheet works as a stack of screens; only the topmost child is checked.
                var addNewRowControl = grdSheet.Children[grdSheet.Children.Count - 1] as ucAddNewRowToList;
                if (addNewRowControl != null)
                {
                    // Leaving the add-row screen discards its entries, then the list screen
                    // beneath is shown again.
                    addNewRowControl.ClearResponseOnCloseClick();
                    grdSheet.Children.Remove(addNewRowControl);
                    if (grdSheet.Children != null && grdSheet.Children.Count > 0)
                    {
                        var userControl = grdSheet.Children[grdSheet.Children.Count - 1] as ucCanvasAppViewer;
                        if (userControl != null)
                        {
                            userControl.Visibility = System.Windows.Visibility.Visible;
                            tbKeyField.Visibility = System.Windows.Visibility.Visible;
                            oucCanvasAppViewer = userControl;
                            // AttachChild already attached the handler to this screen; it is
                            // removed first, so completion reaches this popup once.
                            userControl.LoopResponseCompleted -= new EventHandler(oucCanvasAppViewer_LoopResponseCompleted);
                            userControl.LoopResponseCompleted += new EventHandler(oucCanvasAppViewer_LoopResponseCompleted);

                            // closeWindow if this is result screen
                            btnClose.Visibility = IsResponseEdit ? Visibility.Collapsed : Visibility.Visible;
                            ucToolBar.bnDeleteRow.Visibility = System.Windows.Visibility.Visible;
                            ucToolBar.Visibility = System.Windows.Visibility.Visible;
                            tbSheetName.Text = userControl.tbSheetName.Text;
                        }
                    }
                    else
                    {
                        // When no screen is left, the popup closes and a newly created root row is
                        // removed.
                        CancelResponseValues();
                        Close();
                    }
                }
                else
                {
                    CancelResponseValues();
                    Close();
                }
            }
            else
            {
                CancelResponseValues();
                Close();
            }


        }

        /// <summary>
        /// Cancels the response values.
        /// </summary>
        private void CancelResponseValues()
        {
            // Rows opened for editing are never removed; only a new root row is.
            if (this.rootKeyResponseData != null && IsResponseEdit == false)
            {
                ResponseManager.CurrentResponse.RemoveResponseData(this.rootKeyResponseData);
            }
        }
        #endregion

        #region Popup UI Control Operation

        /// <summary>
        /// Attaches the child.
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        public void AttachChild(Control ctrl, bool isKeyField = false)
        {
            if (ctrl != null)
            {
                if (isKeyField)
                {
                    // The key-field screen hides the key label and toolbar, since no row exists
                    // yet to delete, remember or recall.
                    this.oucAddNewRowToList = ctrl as ucAddNewRowToList;
                    tbKeyField.Visibility = System.Windows.Visibility.Collapsed;
                    ucToolBar.bnDeleteRow.Visibility = System.Windows.Visibility.Hidden;
                    ucToolBar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if (this.oucCanvasAppViewer != null)
                    {
                        this.oucCanvasAppViewer.Visibility = System.Windows.Visibility.Visible;
                    }

                    tbKeyField.Visibility = System.Windows.Visibility.Visible;
                    // Opening a row screen removes the add-row screen from the stack first.
                    grdSheet.Children.Remove(oucAddNewRowToList);

                    this.oucCanvasAppViewer = ctrl as ucCanvasAppViewer;
                    this.oucCanvasAppViewer.LoopResponseCompleted += new EventHandler(oucCanvasAppViewer_LoopResponseCompleted); ;
                    btnClose.Visibility = IsResponseEdit ? Visibility.Collapsed : Visibility.Visible;

                    ucToolBar.Visibility = System.Windows.Visibility.Visible;
                }
                // A control already in the grid is not added twice; the title is set only when the
                // add-row screen is first added.
                if (!grdSheet.Children.Contains(ctrl))
                {
                    if (isKeyField)
                        tbSheetName.Text = "Add New Row";
                    grdSheet.Children.Add(ctrl);
                }
            }
        }

        /// <summary>
        /// Sets the position of key window.
        /// </summary>
        /// <param name="win">The win.</param>
        private void SetKeyWindowPosition(Window win)
        {
            win.WindowStartupLocation = WindowStartupLocation.Manual;
            double physicalScreenWidth = SystemParameters.PrimaryScreenWidth;
            double physicalScreenHeight = SystemParameters.PrimaryScreenHeight;

            double windowWidth = win.Width;
            double windowHeight = win.Height;
            // Centers on the primary screen: a 800 x 600 window on 1920 x 1080 goes to Left 560,
            // Top 240.
            win.Left = physicalScreenWidth / 2 - windowWidth / 2;
            win.Top = physicalScreenHeight / 2 - windowHeight / 2;
        }

        /// <summary>
        /// Handles the LoopResponseCompleted event of the oucCanvasAppViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void oucCanvasAppViewer_LoopResponseCompleted(object sender, EventArgs e)
        {
            ResponseCompleted(e as LoopResponseArgs);
        }

        /// <summary>
        /// Responses the completed.
        /// </summary>
        /// <param name="args">The <see cref="LoopResponseArgs"/> instance containing the event data.</param>
        private void ResponseCompleted(LoopResponseArgs args, bool isDelete = false)
        {
            // Pops the finished screen; if another remains it becomes the current one and its list
            // is refreshed with the result.
            grdSheet.Children.Remove(oucCanvasAppViewer);
            if (grdSheet.Children.Count > 0)
            {
                oucCanvasAppViewer = grdSheet.Children[grdSheet.Children.Count - 1] as ucCanvasAppViewer;
                if (oucCanvasAppViewer != null)
                {
                    btnClose.Visibility = IsResponseEdit ? Visibility.Collapsed : Visibility.Visible;
                    ToolBarButtonsState(oucCanvasAppViewer.currentSheet);
                    if (args.IsKeyAdded)
                        oucCanvasAppViewer.RefreshList(args.KeyResponseData, isDelete);
                }
            }
            else
            {
                if (args.IsKeyAdded)
                {
                    // With the last screen gone, the result is kept only when a key was added;
                    // otherwise the new root row is discarded.
                    keyResponseData = args.KeyResponseData;
                }
                else
                {
                    CancelResponseValues();
                }
                this.Close();
            }
            // The delete flag is reset here, so it can reach the closing event only if this call
            // closed the popup.
            isDeleteKey = false;
            ucToolBar.bnDeleteRow.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Saves the response without multisection.
        /// </summary>
        /// <param name="keyResponse">The key response.</param>
        public void SaveResponseWithoutMultisection(ResponseDataViewModel keyResponse)
        {
            // Same pop as ResponseCompleted, but for the add-row screen when the row has no
            // multiple sections.
            grdSheet.Children.Remove(oucAddNewRowToList);
            if (grdSheet.Children.Count > 0)
            {
                if (oucCanvasAppViewer != null)
                {
                    btnClose.Visibility = IsResponseEdit ? Visibility.Collapsed : Visibility.Visible;
                    oucCanvasAppViewer.RefreshList(keyResponse, false);
                    tbKeyField.Visibility = System.Windows.Visibility.Visible;
                    ucToolBar.Visibility = System.Windows.Visibility.Visible;
                    ucToolBar.bnDeleteRow.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                this.keyResponseData = keyResponse;
                this.Close();
            }
        }

        /// <summary>
        /// Detach child from popup.
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        public void DetechChild(Control ctrl)
        {
            if (ctrl != null)
            {
                // The reference is kept even after removal, so AttachChild and
                // SaveResponseWithoutMultisection can still remove it from the grid.
                this.oucAddNewRowToList = ctrl as ucAddNewRowToList;
                if (grdSheet.Children.Contains(ctrl))
                {
                    grdSheet.Children.Remove(ctrl);
                }
            }
        }

        /// <summary>
        /// Sets the popup's key label.
        /// </summary>
        public void SetKeyLabel(string key)
        {
            tbKeyField.Text = key;
        }

        /// <summary>
        /// Sets the Sheet Name
        /// </summary>
        /// <param name="sheetName"></param>
        public void SetSheetName(string sheetName)
        {
            tbSheetName.Text = sheetName;
        }
        #endregion

        /// <summary>
        /// Toolbars the buttons state.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        public void ToolBarButtonsState(VMSheet sheet)
        {
            Common.Enumeration.SHEET_TYPE sheetType = sheet.Type;

            ucToolBar.IsRemRecallEnabled = FormManager.UserForm.RememberRecallEnabled;
            ucToolBar.IsWorkFlowEnabled = (ResponseManager.CurrentResponse != null) && ((ResponseManager.CurrentResponse.ResponseHandOffID > 0) || ResponseManager.CurrentResponse.ResponseHandOffRejected == 1);
            // The toolbar shows only when remember/recall or workflow is enabled.
            ucToolBar.Visibility = ucToolBar.IsRemRecallEnabled || ucToolBar.IsWorkFlowEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            ucToolBar.bnDeleteRow.Visibility = System.Windows.Visibility.Visible;

            // Image sheets use the image toolbar layout, and their delete rule is not taken from
            // backdoors.
            if (sheetType != Common.Enumeration.SHEET_TYPE.IMAGE)
            {
                bool doesBackdoorAllowsDelete = true;

                if (rootKeyResponseData != null)
                {
                    // A GRID_NO_DELETE or NO_DELETE backdoor on the root entry hides delete; with
                    // no root row or entry, delete stays allowed.
                    var instanceEntry = ResponseManager.CurrentForm.GetEntry(rootKeyResponseData.RespDataEntryID);
                    if (instanceEntry != null)
                    {
                        doesBackdoorAllowsDelete = ((instanceEntry.HasBackdoor("GRID_NO_DELETE") == false) && (instanceEntry.HasBackdoor("NO_DELETE") == false));
                    }
                }
                ucToolBar.SetTabBarButtonVisibility(ToolBarButtonsVisibility.FORMTAB_IMAGE, ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID), doesBackdoorAllowsDelete);
            }
            else
            {
                ucToolBar.SetTabBarButtonVisibility(ToolBarButtonsVisibility.IMAGETAB, ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID));
            }
        }

        #region Recall Remember
        private void btnRecall_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves off the field first, so the value being edited is committed before the
            // fields to recall are read.
            tbKeyField.Focus();
            List<KeyValueData> remDataList = oucCanvasAppViewer.FieldsToRecalled();
            OpenRememberRecallDialog(remDataList, ToolBarTabType.Recall);
        }

        private void btnRememb_Click(object sender, RoutedEventArgs e)
        {
            List<KeyValueData> remDataList = oucCanvasAppViewer.FieldsToRemember();
            OpenRememberRecallDialog(remDataList, ToolBarTabType.Remember);
        }

        private void OpenRememberRecallDialog(List<KeyValueData> data, ToolBarTabType toolBarTabType)
        {
            wndRemRecallInnerPopup popup = new wndRemRecallInnerPopup(data, oucCanvasAppViewer, toolBarTabType, ucToolBar);
            popup.Owner = this;
            // The popup is dimmed while the modal dialog is open; Opacity is clamped to 1, so 10
            // restores full opacity.
            this.Opacity = 0.5;
            popup.ShowDialog();
            this.Opacity = 10;
        }

        private void btnCloseRemRecallPopup_Click(object sender, RoutedEventArgs e)
        {
            brdRemRecall.Visibility = Visibility.Collapsed;
            ucToolBar.SelectedOption = ToolBarTabType.Close;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (ucToolBar.SelectedOption == ToolBarTabType.Remember)
            {
                ResponseManager.UpdateRememberData(oUcRemRecallList.ListData);

            }
            else
            {
                oucCanvasAppViewer.RecallValues(oUcRemRecallList.ListData);
            }
            ucToolBar.SelectedOption = ToolBarTabType.Close;
        }



        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing only deactivates every listed item; nothing is removed or saved until
            // Apply.
            oUcRemRecallList.ListData.ForEach(d => d.IsActive = false);
        }
        #endregion

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Moving focus to the close button on any click takes it from the active field, so
            // that field commits its value.
            this.Focusable = true;
            btnClose.Focus();
        }
    }
}
