/*
 * Shows a form one sheet at a time: it builds a field control for each entry into a grid, then
 * moves forward and back through sheets and sections while it validates and saves the shared
 * current response. The navigation state is held in CurrentSectionIndex, CurrentSheetIndex and
 * CurrentSheetCounter. ShowSheet turns that state into a sheet and rolls over into the next or
 * previous standard section when the index leaves the current one. When the sheets run out, or a
 * workflow hand-off matches the sheet being left, the sheet grid is swapped for a completion
 * screen. Its Submit runs ProcessSubmit, which waits for hidden GPS capture, finalises the
 * response and then either syncs or raises AppClosing. A multi-entry sheet shows a single list
 * control, and its rows open nested loop-mode viewers inside one static popup window whose events
 * refresh the list.
 */
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using static Canvas.Common.ApplicationEnums;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;
using Canvas.ControlFactory.Common;
using Canvas.Extensions;
using Canvas.FieldFactory;
using Canvas.FieldFactory.Common;
using Canvas.FieldFactory.ExTextBoxesControl;
using Canvas.MessageServices;
using Canvas.Providers;
using Canvas.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucCanvasAppViewer.xaml
    /// </summary>
    public partial class ucCanvasAppViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Entry whose control LoadData focuses and scrolls to. Only the loop-screen constructor
        /// path sets it, and zero means no entry is focused.
        /// </summary>
        private long SetFocustoEntryId { get; set; }
        /// <summary>
        /// When true, a successful save and a submission both delete the submission stored under
        /// AppEnvironment.LastPendingSubmID.
        /// </summary>
        private bool isEditingCompletedSubm = false;
        /// <summary>
        /// Key row response this viewer is bound to. It is passed to condition checks, control
        /// loading and saving, and a grid Back or Next replaces it.
        /// </summary>
        private ResponseDataViewModel _keyFieldResponseData = null;
        private VMForm vmFormloaded;
        /// <summary>
        /// Static and reassigned by every constructor, so it always points at the most recently
        /// built viewer's item_ImageDownload. List controls receive it through
        /// GetMultipleEntryControl.
        /// </summary>
        public static Action<object, RoutedEventArgs> ImageDownloadAction { get; set; }

        /// <summary>
        /// Holds the result of starting the sync in ucCompleteSubmission_SyncClick. The
        /// sync-completed handler does its reset and close work only when this is true.
        /// </summary>
        private bool isSubmissionSuccess = false;
        /// <summary>
        /// True while the hand-off completion screen is shown. In that state Next submits instead
        /// of validating, and Back does not decrement the sheet index.
        /// </summary>
        bool isHandOffSubmission = false;
        private bool isResponseSaved = false;
        private static Control myParent;
        /// <summary>
        /// Completion screen control. OpenSubmitScreen reuses it unless it was built for a
        /// hand-off.
        /// </summary>
        private ucCompleteSubmission ucCompleteSubmission;
        private ucSynchronizeProgress ucSynchronizeProcess;
        /// <summary>
        /// Sibling key responses of the current key row, in store order, used by the grid Back and
        /// Next buttons.
        /// </summary>
        private List<ResponseDataViewModel> allGridKeys;
        /// <summary>
        /// Static, so nested loop viewers attach into one shared popup. It is null whenever no
        /// popup is open, and it is cleared after ShowDialog returns, on PopupClosing and on
        /// closing.
        /// </summary>
        private static wndLoopScreenPopup owndLoopScreenPopup = null;

        public bool IsEditingCompletedSubm
        {
            get
            {
                return isEditingCompletedSubm;
            }
            set
            {
                isEditingCompletedSubm = value;
            }
        }

        /// <summary>
        /// Controls of the shown sheet. Every LoadData replaces it, and for a multi-entry sheet it
        /// holds only the list control.
        /// </summary>
        public List<CanvasFieldBase> allControlList { get; set; }
        public ResponseDataViewModel KeyFieldResponseData
        {
            get
            {
                return _keyFieldResponseData;
            }
        }

        private bool _isLoopScreen;
        /// <summary>
        /// Fixed by the constructor. A loop screen reports completion through LoopResponseCompleted
        /// instead of opening the submit screen or prompting to save.
        /// </summary>
        public bool isLoopScreen
        {
            get { return _isLoopScreen; }
        }

        /// <summary>
        /// Raised when a loop viewer leaves its loop section. The second argument of
        /// LoopResponseArgs is true when Next ran past the last sheet and false when Back ran
        /// before the first.
        /// </summary>
        public event EventHandler LoopResponseCompleted;

        protected virtual void OnLoopResponseComplete(LoopResponseArgs e)
        {
            if (LoopResponseCompleted != null)
                LoopResponseCompleted(this, e);
        }

        public event EventHandler SelectedSheetChanged;

        protected virtual void OnSelectedSheetChange(DataEventArgs e)
        {
            if (SelectedSheetChanged != null)
                SelectedSheetChanged(this, e);
        }

        /// <summary>
        /// One-based position of the shown sheet across the whole form, used only for the progress
        /// bar. Next increments it, Back decrements it, and the submit screen sets it to the total.
        /// </summary>
        public int CurrentSheetCounter { get; set; }
        public bool IsResponseSaved
        {
            get
            {
                return isResponseSaved;
            }
            set
            {
                isResponseSaved = value;
            }
        }
        /// <summary>
        /// With no sheet loaded (submit screen), it returns (SHEET_TYPE)9999 instead of reading a
        /// null sheet.
        /// </summary>
        public SHEET_TYPE SheetType
        {
            get
            {
                if (currentSheet != null)
                    return currentSheet.Type;
                else
                    return (SHEET_TYPE)9999;
            }
        }

        private bool _isGridBackButtonEnable;
        public bool IsGridBackButtonEnable
        {
            get
            {
                return _isGridBackButtonEnable;
            }
            set
            {
                _isGridBackButtonEnable = value;
                NotifyPropertyChanged("IsGridBackButtonEnable");
            }
        }

        private bool _isGridNextButtonVisible;
        public bool IsGridNextButtonVisible
        {
            get
            {
                return _isGridNextButtonVisible;
            }
            set
            {
                _isGridNextButtonVisible = value;
                NotifyPropertyChanged("IsGridNextButtonVisible");
            }
        }

        private bool _isGridNextButtonEnable;
        public bool IsGridNextButtonEnable
        {
            get
            {
                return _isGridNextButtonEnable;
            }
            set
            {
                _isGridNextButtonEnable = value;
                NotifyPropertyChanged("IsGridNextButtonEnable");
            }
        }
        public bool IsCanvasWindowClosed { get; set; }
        public VMSection CurrentSection { get; set; }
        public int CurrentSectionIndex { get; set; }
        public int CurrentSheetIndex { get; set; }
        /// <summary>
        /// Non-null only on a multi-entry sheet, where LoadData makes the list control the only
        /// element of allControlList.
        /// </summary>
        public ucSimpleListControl ListControl
        {
            get
            {
                ucSimpleListControl lControl = null;
                if (currentSheet != null && currentSheet.Type == SHEET_TYPE.MULTIENTRY)
                {
                    lControl = allControlList[0] as ucSimpleListControl;
                }
                return lControl;
            }
        }
        /// <summary>
        /// Null while the submit screen is shown. GetNextSheet and GetPreviousSheet both test for
        /// that.
        /// </summary>
        public VMSheet currentSheet = null;
        /// <summary>
        /// Hand-off matched by GetNextSheet for the sheet being left. ProcessSubmit writes its ID
        /// into the response, and Back or a jump clears it.
        /// </summary>
        public VMHandOff currentHandoff;

        public event RoutedEventHandler AppClosing
        {
            add { AddHandler(AppClosingEvent, value); }
            remove { RemoveHandler(AppClosingEvent, value); }
        }
        /// <summary>
        /// Direct routing: the event is raised only on this control, so handlers must be attached
        /// to the viewer itself.
        /// </summary>
        public static readonly RoutedEvent AppClosingEvent = EventManager.RegisterRoutedEvent(
      "AppClosing",
      RoutingStrategy.Direct,
      typeof(RoutedEventHandler),
      typeof(ucCanvasAppViewer));

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion

        /// <summary>
        /// Stays -1 when the key response is not found in allGridKeys, because that is what IndexOf
        /// returns.
        /// </summary>
        int currentIndex = -1;  //Will be initialized after loading the key response

        public ucCanvasAppViewer(VMForm vmForm, ResponseDataViewModel keyFieldResponse, int currentSectionIndex = 0, int currentSheetIndex = 0, bool isLoopScreen = false, long focusableEntryId = 0)
        {
            // Set before anything else, so list controls built during LoadData already receive
            // this viewer's download handler.
            ImageDownloadAction = new Action<object, RoutedEventArgs>(item_ImageDownload);
           
            
            InitializeComponent();
            _keyFieldResponseData = keyFieldResponse;

            // Ctrl+S anywhere inside the viewer saves the response.
            this.KeyDown += new KeyEventHandler(CanvasAppsForm_KeyDown);

            bool IsHandOffSheetSubmission = false;
            this.CurrentSheetCounter = 1;
            this.vmFormloaded = vmForm;

            // The form name goes into Tag. item_AddKeyRow later reads Tag as a Control.
            this.Tag = vmForm.Name;

            this._isLoopScreen = isLoopScreen;

            // A loop viewer opens at the section and sheet its caller found. The main form resumes
            // at the position stored by the last save, where -1 means no stored position.
            if (_isLoopScreen)
            {
                CurrentSectionIndex = currentSectionIndex;
                CurrentSheetIndex = currentSheetIndex;
                SetFocustoEntryId = focusableEntryId;
            }
            else
            {
                if (ResponseManager.CurrentResponse.ResponseSavedSectionIndex != -1)
                {
                    CurrentSectionIndex = ResponseManager.CurrentResponse.ResponseSavedSectionIndex;
                    CurrentSheetIndex = ResponseManager.CurrentResponse.ResponseSavedSheetIndex;
                }
                else
                {
                    CurrentSectionIndex = 0;
                    CurrentSheetIndex = 0;
                }
            }

            // A section index beyond the form falls back to the start. For example, a saved
            // section 5 in a three-section form opens section 0, sheet 0.
            if (vmFormloaded.SectionList.Count > CurrentSectionIndex)
            {
                this.CurrentSection = vmFormloaded.SectionList[CurrentSectionIndex];
            }
            else
            {
                this.CurrentSection = vmFormloaded.SectionList.First();
                CurrentSectionIndex = 0;
                CurrentSheetIndex = 0;
            }

            // A sheet index past the end of the section, or a form manager already in hand-off
            // submission mode, opens the submit screen directly. The counter is set to the total
            // so the bar shows full.
            if (!FormManager.IsHandoffSubmissionScreen)
            {
                if (CurrentSection.SheetList.Count > CurrentSheetIndex)
                {
                    currentSheet = CurrentSection.SheetList[CurrentSheetIndex];
                    // The counter comes from the section's place in the form, not from the sheet
                    // index, so the bar counts sheets of earlier sections too.
                    CurrentSheetCounter = FormUtility.GetIndexForProgressBar(CurrentSection, vmForm);

                    UpdateProgressBar();
                }
                else
                {
                    IsHandOffSheetSubmission = true;
                    CurrentSheetCounter = FormManager.TotSheetCount;
                }
            }
            else
            {
                IsHandOffSheetSubmission = true;
                CurrentSheetCounter = FormManager.TotSheetCount;
            }

            if (IsHandOffSheetSubmission)
                OpenSubmitScreen();
            else
                LoadData(currentSheet);

            UpdateControls(0);

            // Lets the XAML bind to the IsGrid* properties, whose setters raise PropertyChanged.
            this.DataContext = this; 

            // Runs last because it needs the key response, and it sets the initial grid button
            // states.
            FetchAllGridKeys(keyFieldResponse);
        }

        /// <summary>
        /// Rebinds the same sheet to another key row. The section and sheet indices stay as they
        /// are.
        /// </summary>
        void RefreshWithNewValue(ResponseDataViewModel responseDataViewModel)
        {
            _keyFieldResponseData = responseDataViewModel;
            LoadData(currentSheet);
            UpdateControls(0);
        }

        void CanvasAppsForm_KeyDown(object sender, KeyEventArgs e)
        {
      
            // Equality, not a mask test, so Ctrl must be the only modifier: Ctrl+Shift+S does
            // nothing.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
    		{
                SaveData(); 
            }
        }

        /// <summary>
        /// Handler to save the response data from the input box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void InputBox_InputFormClose(object sender, RoutedEventArgs e)
        {
            // Handles the result of the name or close prompt shown by ShowSavePopup. It runs while
            // that dialog is still modal.
            InputBoxEventArgs inputBoxArgs = e as InputBoxEventArgs;
            // Cleared here because only CloseAppOnSubmit sets it; a save or discard close is not
            // an upload.
            CommonLibrary.AppEnvironment.IsSubmUploadedOrCompleted = false;
            IsResponseSaved = inputBoxArgs.IsSaveChanges;
            IsCanvasWindowClosed = inputBoxArgs.IsClosed;

            if (inputBoxArgs.IsSaveChanges)
            {
                // In edit-submission mode a save choice writes nothing and returns here, before
                // any AppClosing is raised.
                if (Helper.IsEditSubmission()) return;

                ResponseManager.CurrentResponse.ResponseName = inputBoxArgs.SubmissionName;
                // When the viewer stays open a copy is made, so later edits go to a fresh copy;
                // when it closes, no copy is made.
                SaveCurrentSubmission(!inputBoxArgs.IsClosed);
            }
            // Closing raises AppClosing with the prompt's discard choice, whether or not a save
            // happened.
            if (inputBoxArgs.IsClosed)
            {
                AppClosingEventArga args = new AppClosingEventArga(AppClosingEvent);
                args.IsDiscardResponse = inputBoxArgs.IsDiscardResponse;
                this.RaiseEvent(args);
            }
            else if (inputBoxArgs.IsSaveChanges && !inputBoxArgs.IsClosed)
            {                
                    // The list is rebuilt because the save can replace
                    // ResponseManager.CurrentResponse with a copy.
                    if (ListControl != null && ResponseManager.CurrentResponse != null)
                        ListControl.PrepareListControl();
            }
        }


        #region Response Save and MUlti Sheet Loop
        /// <summary>
        /// Saves the current Submission by Version
        /// </summary>
        /// <param name="makeCopy">make a copy of the saved responses for reference</param>
        /// <param name="isDeleteSiblings">Delete Sibling Submissions? Ex:Versions, Copies</param>
        public void SaveCurrentSubmission(bool makeCopy, bool isDeleteSiblings = true)
        {
            // Stores the resume position for the constructor. A negative sheet index, left after
            // Back ran before the first sheet, is stored as 0.
            ResponseManager.CurrentResponse.ResponseSavedSectionIndex = CurrentSectionIndex;
            ResponseManager.CurrentResponse.ResponseSavedSheetIndex = CurrentSheetIndex < 0
                                                                       ? 0 : CurrentSheetIndex;
            ResponseManager.CurrentResponse.UpdateResponseSaveDT();

            // The answers of the other sheets and of loop rows are held only by the current
            // response, so the whole response is stored, not only the shown sheet's fields.
            bool isDBSaved = FormManager.SaveResponse(vmFormloaded, allControlList, ResponseManager.CurrentResponse, KeyFieldResponseData)
                             && ResponseManager.CurrentResponse.Save(true, false, false, false, true) > 0;
            // True only when both the form-level save and the store write succeed. On failure no
            // siblings are deleted and no copy is made.
            if (isDBSaved)
            {
                if(isDeleteSiblings)  //Delete siblings anyway irrespective of the app closed.. to avoid duplciations.. these are old versions.
                    ResponseManager.CurrentResponse.DeleteSiblings();
                // The completed submission this copy was opened from is replaced by its saved draft.
                if (IsEditingCompletedSubm)
                    ResponseManager.Delete(CommonLibrary.AppEnvironment.LastPendingSubmID);

                if (makeCopy)
                    ResponseManager.CurrentResponse = ResponseManager.CopyResponse(ResponseManager.CurrentResponse, System.DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region CanvasAppsForm_Closing
        /// <summary>
        /// Clears the static image upload data and the shared loop popup reference, but only when
        /// the main window is a CanvasWindow.
        /// </summary>
        private void CanvasAppsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CanvasWindow parentWindow = Application.Current.MainWindow as CanvasWindow;
            if (parentWindow != null)
            {
                AppFunctions.ImageUploadData = null;
                owndLoopScreenPopup = null;
            }
        }

        #endregion

        #region Touch Keyboard methods

        /// <summary>
        /// Passes the shown sheet and hand-off so the main window can close the toolbar popup tied
        /// to them.
        /// </summary>
        private void CloseToolBarPopup()
        {
            CanvasWindow parentWindow = Application.Current.MainWindow as CanvasWindow;
            if (parentWindow != null)
            {
                parentWindow.CloseToolbarPopup(currentSheet, currentHandoff);
            }
        }
        /// <summary>
        /// Returns a collapsable control list
        /// </summary>
        /// <param name="editable"></param>
        /// <returns></returns>
        private ucSimpleListControl GetMultipleEntryControl(VMSheet sheet, ResponseDataViewModel parentResponseData, bool editable)
        {
            VMSection detailSection = null;
            if (sheet.MultiSectionID > 0)
            {
                detailSection = FindDetailSection(sheet.MultiSectionID);
            }
            return new ucSimpleListControl(CommonLibrary.AppEnvironment.GetMainWindow.ActualWidth, parentResponseData, editable: editable,
                                                               vmSheet: sheet, vmSection: detailSection,
                                                               parentWindow: CommonLibrary.AppEnvironment.GetMainWindow,
                                                               imageDownLoadAction: ImageDownloadAction);
        }

        /// <summary>
        ///  Finds the loop section with given section id
        /// </summary>
        /// <param name="multiSecID">MultiSection ID</param>
        /// <returns>Selected Section</returns>
        private VMSection FindDetailSection(long multiSecID)
        {
            // Searches FormManager.UserForm rather than vmFormloaded, and returns null when no
            // section has that ID.
            return (from sec in CommonLibrary.FormManager.UserForm.SectionList
                    where (sec.ID == multiSecID)
                    select sec).FirstOrDefault();
        }


        /// <summary>
        /// The text box's Tag holds its map image, set in LoadData. Text boxes without one are
        /// ignored.
        /// </summary>
        private void ctrl_textChange(object sender, EventArgs e)
        {
            ExTextBoxBase control = (ExTextBoxBase)sender;
            var mapImage = control.Tag as Image;
            if (mapImage == null)
                return;

            DataEventArgs args = e as DataEventArgs;

            // Only non-blank text enables the link. For example, "   " trims to length 0 and
            // disables it.
            EnableDisableMapLink(mapImage, args.Data.ToString().Trim().Length > 0);
        }

        /// <summary>
        /// Swaps the icon and sets IsEnabled. A disabled WPF element receives no mouse input, so a
        /// disabled icon cannot start navigation.
        /// </summary>
        private void EnableDisableMapLink(Image img, bool isEnabled)
        {
            if (isEnabled)
            {
                img.Source = new BitmapImage(new Uri("\\Images\\navigation.png", UriKind.RelativeOrAbsolute));
                img.IsEnabled = true;
            }
            else
            {
                img.Source = new BitmapImage(new Uri("\\Images\\navigation_disable.png", UriKind.RelativeOrAbsolute));
                img.IsEnabled = false;
            }
        }


        /// <summary>
        /// The image goes into the field's own grid row, right-aligned at 32x32, so it sits over
        /// the field's right edge. The row is read and never changed.
        /// </summary>
        private static Image GetMapImage(ref int row)
        {
            Image img = new Image();
            BitmapImage src = new BitmapImage(new Uri("\\Images\\navigation.png", UriKind.RelativeOrAbsolute));
            img.Source = src;
            img.SetValue(Grid.RowProperty, row);
            img.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            img.Width = 32;
            img.Height = 32;
            return img;
        }

        private void img_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = sender as Image;
                // The address is built from the response data stored in the image's Tag, together
                // with the whole response, so related address parts can be found.
                string addressString = EntryGroup.GetAddressString(img.Tag as ResponseDataViewModel, ResponseManager.CurrentResponse.ResponseDataList);
                // Escaped address becomes the destination of a Google Maps directions link with an
                // empty start. Process.Start hands the link to the system's default handler.
                string navLink = "http://maps.google.com/maps?saddr= &daddr=" + Uri.EscapeDataString(addressString);
                System.Diagnostics.Process.Start(navLink);
            }
            catch (Exception ex)
            {
                // Any failure, including a null Tag or address, shows a message and is logged
                // instead of propagating.
                MessageService.ShowMessage("Error", "Error in opening map link", ExMsgStyling.NoButtons);
                Logging.LogException("ucCanvasAppViewer.cs", "img_PreviewMouseLeftButtonDown", ex);
            }
        }

        private void item_KeyDown(object sender, KeyEventArgs e)
        {
            // Return moves focus forward; the Ctrl and Shift alternatives are also Return, so any
            // Return press qualifies.
            if (e.Key == Key.Return || (e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                        (e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                var fieldControl = sender as CanvasFieldBase;

                if (fieldControl != null)
                {
                    // The sender is found by its inner FieldControl reference, not by the wrapper.
                    int controlIndex = allControlList.FindIndex(x => x.FieldControl == fieldControl.FieldControl);

                    if (controlIndex >= 0 && allControlList != null)
                    {
                        bool IsFocusable = false;
                        // Scans the controls after the sender and focuses the first TEXT, NUMERIC,
                        // PHOTO or AUDIO one. Other types are skipped, and if none follows, focus
                        // stays where it is.
                        for (int oCounter = controlIndex + 1; oCounter < allControlList.Count; oCounter++)
                        {

                            switch (allControlList[oCounter].Entry.Type)
                            {
                                case ENTRY_TYPE.TEXT:
                                case ENTRY_TYPE.NUMERIC:
                                case ENTRY_TYPE.PHOTO:
                                case ENTRY_TYPE.AUDIO:

                                    {

                                        allControlList[oCounter].SetFocus();
                                        IsFocusable = true;
                                        break;
                                    }
                                default:

                                    break;

                            }

                            if (IsFocusable) { return; }
                        }
                    }
                }
            }
        }


        private void FieldControl_LostFocus(object sender, RoutedEventArgs e)
        {
            HideTouchKeyboard();
        }

        private void FieldControl_GotFocus(object sender, RoutedEventArgs e)
        {
            ShowTouchKeyboard();
        }
        #endregion

        /// <summary>
        /// Starts adding a loop row. A drop-down key opens its list over the open loop popup, or
        /// over the main window when none is open. Any other key type is edited inside the shared
        /// popup, shown modally.
        /// </summary>
        void item_AddKeyRow(object sender, EventArgs e)
        {
            var ctrlArgs = e as Canvas.FieldFactory.Common.CustomEventArgs<CanvasFieldBase>;
            CanvasFieldBase entry = ctrlArgs.Data;
            myParent = Tag as Control;
            // A second argument of true tells the add-row control the sheet has a loop section
            // behind it.
            ucAddNewRowToList oucAddNewRowToList = new ucAddNewRowToList(entry, currentSheet.MultiSectionID > 0);
            oucAddNewRowToList.NextClick += new RoutedEventHandler(oucAddNewRowToList_NextClick);
            if (oucAddNewRowToList.KeyControlType == ENTRY_TYPE.DROP_DOWN)
            {
                Window oWindow;
                if (owndLoopScreenPopup != null) { oWindow = owndLoopScreenPopup; }
                else { oWindow = CommonLibrary.AppEnvironment.GetMainWindow; }

                oucAddNewRowToList.OpenList(oWindow);

            }
            else
            {
                if (owndLoopScreenPopup == null)
                {
                    owndLoopScreenPopup = new wndLoopScreenPopup(entry.ResponseData);
                    owndLoopScreenPopup.PopupClosing += new EventHandler(owndLoopScreenPopup_PopupClosing);
                }

                // Hidden first because WPF's ShowDialog throws on a window that is already
                // visible.
                owndLoopScreenPopup.Hide();
                owndLoopScreenPopup.AttachChild(oucAddNewRowToList, true);

                CommonLibrary.AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);
                // Blocks until the popup closes. Nested viewers built by AddNewClick attach into
                // this same window meanwhile.
                owndLoopScreenPopup.ShowDialog();

                // Cleared after the modal loop ends, so the next add builds a new popup.
                owndLoopScreenPopup = null;
            }
        }



        /// <summary>
        /// Refreshes this viewer's list with the returned key row, removing it when the delete flag
        /// is set, then drops the static popup reference.
        /// </summary>
        void owndLoopScreenPopup_PopupClosing(object sender, EventArgs e)
        {
            LoopResponseArgs loopResponseArgs = e as LoopResponseArgs;
            if(loopResponseArgs != null && loopResponseArgs.KeyResponseData != null)
            {                
                RefreshList(loopResponseArgs.KeyResponseData, loopResponseArgs.IsKeyDelete);
            }

            owndLoopScreenPopup = null;            
        }

        /// <summary>
        /// The add-row control's Next carries the chosen key row on to the loop sheets.
        /// </summary>
        void oucAddNewRowToList_NextClick(object sender, RoutedEventArgs e)
        {
            RoutedLoopKeyEventArgs loopKeyEventArgs = e as RoutedLoopKeyEventArgs;
            if(loopKeyEventArgs != null)
            {
                this.AddNewClick(loopKeyEventArgs.ResponseDataObject, loopKeyEventArgs.IsNewKeyAdded);
            }
            
        }

        /// <summary>
        /// Re-runs UpdateControls after a field change, but only when the changed control's data
        /// object is part of the current response. The passed index is ignored by UpdateControls,
        /// so all controls are refreshed.
        /// </summary>
        void Control_FieldChanged(object sender, EventArgs e)
        {
            ControlEventArgs ctrlArgs = e as ControlEventArgs;

            if (ctrlArgs != null)
            {
                ICanvasControlBase ctrl = ctrlArgs.Control;
                var currentResponse = ResponseManager.CurrentResponse.GetResponseObject(ctrl.ResponseData.RespDataID);
                if (currentResponse != null)
                {
                    UpdateControls(ctrl.Entry.Index);


                    UpdateControls(ctrl.Entry.Index);
                }
            }
        }


        /// <summary>
        /// Disbles the sheets if the previous data already uploaded.
        /// </summary>
        /// <param name="sheet"></param>
        private void CanUserEditPreviousData(VMSheet sheet)
        {
            if (!ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID))
            {
                txtReadOnly.Visibility = Visibility.Visible;
                disableRectangle.Visibility = Visibility.Visible;
                txtTapViewDetail.Visibility = Visibility.Visible;

                foreach (CanvasFieldBase fb in allControlList)
                {
                    switch (fb.Entry.Type)
                    {
                        case ENTRY_TYPE.DATE_DISPLAY:
                        case ENTRY_TYPE.HUBDATE:
                        case ENTRY_TYPE.AUTODATE:
                            {
                                // Date display fields stay enabled only when they hold something.
                                // An empty value with no content GUID disables them, while a value
                                // or a GUID keeps them enabled.
                                fb.IsEnabled = !(String.IsNullOrEmpty(fb.ResponseData.RespDataValue.Trim()) && (String.IsNullOrEmpty(fb.ResponseData.RespDataContentGUID)));
                                break;
                            }
                        default:
                            {
                                // List controls stay enabled in read-only sheets; every other
                                // field is disabled.
                                if (!fb.GetType().Equals(typeof(ucSimpleListControl)))
                                    fb.IsEnabled = false;

                                break;
                            }
                    }
                }
            }
            else
            {
                txtReadOnly.Visibility = Visibility.Collapsed;
                disableRectangle.Visibility = Visibility.Collapsed;
                txtTapViewDetail.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Records the requested image ID and indexes in the app environment and shows progress. It
        /// then passes itself to FormManager.ImageDownloadRequest as the callback.
        /// </summary>
        private void item_ImageDownload(object sender, RoutedEventArgs e)
        {
            CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(true);
            ImageDownloadEventArgs downloadArgs = e as ImageDownloadEventArgs;
            CommonLibrary.AppEnvironment.ImageIDToDownload = downloadArgs.ImageID;
            CommonLibrary.AppEnvironment.ImageIndexesToDownload = downloadArgs.ImageIndexes;
            CommonLibrary.FormManager.ImageDownloadRequest(downloadArgs, item_ImageDownload);

        }
        /// <summary>
        /// Response data of the last grid cell clicked.
        /// </summary>
        ResponseDataViewModel cellResponseData = null;
        /// <summary>
        /// Opens a modal popup for the clicked grid cell's response and entry, and returns only
        /// after it closes.
        /// </summary>
        private void Item_GridColumnClick(object sender, EventArgs e)
        {
            GridColumnEventArgs ctrlArgs = e as GridColumnEventArgs;

            if (ctrlArgs != null)
            {
                cellResponseData = ctrlArgs.CellResponseDataViewModel;
                var vmEntry = ctrlArgs.CellVMEntry;

                wndGridColumnPopup ocolumnPopup = new wndGridColumnPopup(cellResponseData, vmEntry);

                ocolumnPopup.ShowDialog();
            }
        }

        /// <summary>
        /// Grid row clicks forward the entry to scroll to, so the loop viewer opens at that cell.
        /// </summary>
        void AddNewClickEvent(object sender, EventArgs e)
        {
            var ctrlArgs = e as LoopKeyEventArgs;
            if(ctrlArgs != null)
            {
                this.AddNewClick(ctrlArgs.ResponseDataObject, ctrlArgs.IsNewKeyAdded, ctrlArgs.ScrollToEntryIdOnGridCellClick);
            }
        }
        /// <summary>
        /// Opens the loop sheets for a key row. With a loop section and a sheet valid for the key,
        /// a new loop viewer is attached to the shared popup. Otherwise the key row alone is saved
        /// through the open popup, or this viewer's list is refreshed when no popup is open.
        /// </summary>
        void AddNewClick(ResponseDataViewModel responseDataViewModel, bool isNewKeyAdded, long entryIdForSettingScroll = 0)
        {
            ResponseDataViewModel keyResponse = responseDataViewModel;
            if (keyResponse != null)
            {
                if (currentSheet.MultiSectionID > 0)
                {
                    VMSection vmSecToLoad = FormManager.GetSectionByID(FormManager.UserForm, currentSheet.MultiSectionID);
                    // Null when no sheet in the loop section is valid for this key, which falls to
                    // the key-only path below.
                    VMSheet nextSheet = FormManager.FindValidLoopSheet(this.vmFormloaded, vmSecToLoad, keyResponse);

                    if (nextSheet != null)
                    {
                        bool isAlreadyOpen = true;
                        if (owndLoopScreenPopup == null)
                        {
                            isAlreadyOpen = false;
                            owndLoopScreenPopup = new wndLoopScreenPopup(keyResponse);
                            // Rows that already existed open in edit mode.
                            owndLoopScreenPopup.IsResponseEdit = !isNewKeyAdded;
                            owndLoopScreenPopup.PopupClosing += new EventHandler(owndLoopScreenPopup_PopupClosing);
                        }

                        // The nested viewer runs in loop mode from the loop section's index and
                        // the found sheet, focusing the requested entry.
                        ucCanvasAppViewer ucCanvasAppsForm = new ucCanvasAppViewer(this.vmFormloaded, keyResponse, vmSecToLoad.SecIndex, nextSheet.SheetIndex, true, entryIdForSettingScroll);
                        // The grid Next button shows only when an existing row is edited and the
                        // loop section has a single sheet, so stepping between rows never skips
                        // sheets.
                        ucCanvasAppsForm.IsGridNextButtonVisible = !isNewKeyAdded && vmSecToLoad.SheetList.Count == 1;
                        owndLoopScreenPopup.SetKeyLabel(keyResponse.RespDataValue); //Label
                        ucCanvasAppsForm.pbBar.Visibility = Visibility.Collapsed;
                        ucCanvasAppsForm.btnNext.Style = Application.Current.Resources["ExplicitDefaultButtonStyle_New"] as Style;
                        ucCanvasAppsForm.btnBack.Style = Application.Current.Resources["SecondaryButtonStyle"] as Style;
                        ucCanvasAppsForm.tbSheetName.Visibility = Visibility.Collapsed;
                        owndLoopScreenPopup.tbSheetName.Visibility = Visibility.Visible;
                        // The nested viewer's own sheet name, set by its LoadData, moves into the
                        // popup header.
                        owndLoopScreenPopup.tbSheetName.Text = ucCanvasAppsForm.tbSheetName.Text;
                        owndLoopScreenPopup.ToolBarButtonsState(ucCanvasAppsForm.currentSheet);
                        owndLoopScreenPopup.AttachChild(ucCanvasAppsForm, false);

                        // An already open popup is in ShowDialog further up the call stack, so the
                        // new viewer only needs attaching.
                        if (!isAlreadyOpen)
                        {
                            owndLoopScreenPopup.ShowDialog();
                        }
                    }
                    else //Only Key  Response Data with Description
                    {
                        if (owndLoopScreenPopup != null)
                        {
                            owndLoopScreenPopup.SaveResponseWithoutMultisection(keyResponse);
                            return;
                        }

                        RefreshList(keyResponse);
                    }
                }
                else //Only Key  Response Data with Description
                {
                    if (owndLoopScreenPopup != null)
                    {
                        owndLoopScreenPopup.SaveResponseWithoutMultisection(keyResponse);
                        return;
                    }

                    RefreshList(keyResponse);
                }
            }
        }

        /// <summary>
        /// Star widths are proportional. With side 1 and center 4 there are six stars, so each side
        /// gets one sixth of the width and the center four sixths.
        /// </summary>
        public void SetCollumnMargins(double sideMargin, double centerMargin)
        {
            ColumnCenterMargin.Width = new GridLength(centerMargin, GridUnitType.Star);
            SideMarginLeft.Width = new GridLength(sideMargin, GridUnitType.Star);
            SideMarginRight.Width = new GridLength(sideMargin, GridUnitType.Star);
        }
        #region Update Controls
        /// <summary>
        /// Update the list of controls
        /// </summary>
        /// <param name="changedControlIndex"></param>
        private void UpdateControls(int changedControlIndex)
        {
            changedControlIndex = 0; // Reset to zero: the visibility of every control is updated each time.
            if (allControlList != null)
            {
                for (int oCounter = changedControlIndex; oCounter < allControlList.Count; oCounter++)
                {
                    CanvasFieldBase eachControl = allControlList[oCounter];
                    if (eachControl != null)
                    {
                        eachControl.UpdateControl();

                        // The map icon is reached through the field control's Tag, which LoadData
                        // sets only for MAP_LINK text boxes.
                        if (eachControl.FieldControl != null && eachControl.FieldControl.Tag != null)
                        {
                            if (eachControl.Entry != null && eachControl.Entry.AddressEntryType == AddressEntryType.MAP_LINK)
                            {
                                Image mapImage = eachControl.FieldControl.Tag as Image;
                                if (mapImage != null)
                                    mapImage.Visibility = eachControl.Visibility;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Quick Bar Clicks

        /// <summary>
        /// Steps back, then closes any toolbar popup tied to the sheet being left.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            GetPreviousSheet();
            CloseToolBarPopup();
        }
        void GetPreviousSheet()
        {
            // Contents-menu forms, outside admin edit, block Back on an invalid standard sheet and
            // mark it in error. Other forms always step back and only record the left sheet's
            // state, for sections after the first.
            if (CommonLibrary.FormManager.UserForm.ShowMenu && !Helper.IsAdminEdit())  //Section specific

            {
                if (currentSheet != null && currentSheet.SectionType == SECTION_TYPE.STANDARD && CurrentSheetIndex >= 0)
                {
                    bool isComplete = FormManager.ValidateControls(allControlList, currentSheet);
                    if (!isComplete)
                    {
                        currentSheet.SetState(ValidationState.ERROR, ResponseManager.CurrentResponse);
                        return;
                    }
                    else
                    {
                        currentSheet.SetState(ValidationState.CLEAN, ResponseManager.CurrentResponse);
                    }
                }

                // The hand-off screen opens without advancing CurrentSheetIndex, so Back from it
                // shows the sheet the hand-off belongs to again.
                if (!isHandOffSubmission)
                    CurrentSheetIndex--;

                currentHandoff = null;
                isHandOffSubmission = false;
            }
            else
            {
                if (!isHandOffSubmission)
                    CurrentSheetIndex--;

                currentHandoff = null;
                isHandOffSubmission = false;

                if (currentSheet != null && this.CurrentSectionIndex > 0)
                {
                    bool isComplete = FormManager.ValidateControls(allControlList, currentSheet);
                    if (!isComplete)
                    {
                        currentSheet.SetState(ValidationState.ERROR, ResponseManager.CurrentResponse);
                    }
                    else
                    {
                        currentSheet.SetState(ValidationState.CLEAN, ResponseManager.CurrentResponse);
                    }
                }
            }

            // Can move CurrentSection to the previous standard section. When nothing is there it
            // returns null and leaves the index negative.
            currentSheet = this.ShowSheet();

            // Show prevoious screen if the sheet or section doesnt exist
            if (currentSheet == null && (CurrentSheetIndex) < 0)
            {
                // Before the first sheet, a loop viewer reports completion backwards. The main
                // form prompts to save or close, then puts the index back on the first sheet.
                if (_isLoopScreen)
                {
                    OnLoopResponseComplete(new LoopResponseArgs(this.KeyFieldResponseData, false, false));
                }
                else
                {
                    // The modal prompt raises AppClosing itself when the user chooses to close.
                    SaveData(string.Empty, true, true);
                    CurrentSheetIndex++;
                    currentSheet = this.ShowSheet();
                }
            }
            else if (currentSheet != null) //If the sheet exists do as usual
            {
                // Each skipped hidden sheet passes through here again, so it is uncounted as well.
                CurrentSheetCounter--;

                //If the section is first section and the secid is 0 control should be moved to the TOC
                bool isSystemSection = ((CurrentSection.Type == SECTION_TYPE.STANDARD && CurrentSection.SecIndex == 0));

                // Sheets whose conditions fail are skipped: their hidden entries are saved and
                // Back repeats from that sheet. Sheets of the first standard section are shown
                // regardless of conditions.
                if (!(isSystemSection) && !FormUtility.IsConditionsMet(currentSheet.ConditionList, KeyFieldResponseData))
                {
                    CommonLibrary.FormManager.SaveHiddenSheetResponse(vmFormloaded, currentSheet, KeyFieldResponseData);
                    this.GetPreviousSheet();
                    return;
                }
                else
                {
                    LoadData(currentSheet);

                    grdCompleteSubmission.Visibility = Visibility.Collapsed;
                    grdSheet.Visibility = Visibility.Visible;
                }
            }




            // The submit screen sets the Next label to "Submit", so any step back restores the
            // label, style and progress for the main form.
            if (!_isLoopScreen)
            {
                //Reset the next button style for all navigation options on away.
                btnNext.Style = Application.Current.Resources["ExplicitDefaultButtonStyle_New"] as Style; ;
                tbNext.Text = "Next";
                UpdateProgressBar();
            }
            sViewer.ScrollToHome();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // On the submit screen, an address typed but not yet added to the email list must be
            // valid; an empty box passes. The GUID is kept for the PDF download after sync.
            if (this.ucCompleteSubmission != null && tbNext.Text.Equals("Submit"))
            {
                if (ucCompleteSubmission.emailListControl.m_searchTextBox.Text.Length > 0 && !Validations.EmailAddressCheck(ucCompleteSubmission.emailListControl.m_searchTextBox.Text))
                {
                    MessageService.ShowMessage("Invalid Email", "Please update any invalid email addresses or remove them from the email list.", ExMsgStyling.NoButtons);
                    return;
                }
                else
                {
                    CommonLibrary.AppEnvironment.SubmissionGUID = ResponseManager.CurrentResponse.SubmissionGUID;
                }
            }
            GetNextSheet();
            CloseToolBarPopup();
        }

        /// <summary>
        /// The check and save Next makes for the sheet it leaves; false keeps the user on that
        /// sheet.
        /// </summary>
        bool CheckAndSaveSheet()
        {
            #region Validation
            // Validation runs on the controls of the shown sheet only.
            bool isComplete = FormManager.ValidateControls(allControlList, currentSheet);
            if (!isComplete)
            {
                currentSheet.SetState(ValidationState.ERROR, ResponseManager.CurrentResponse);
                // Sheets with a non-zero SheetStyle also get a message about rows. For the rest,
                // only the sheet state shows the error.
                if (currentSheet.SheetStyle != 0)
                    MessageService.ShowMessage("Required Fields Missing", "You are missing required fields in some rows.", ExMsgStyling.NoButtons);

                return false; //Validation
            }
            else
            {
                currentSheet.SetState(ValidationState.CLEAN, ResponseManager.CurrentResponse);
            }
            #endregion

            #region NON LOOP SCREEN

            // Only the main form on single-entry sheets writes the response to the store on
            // each Next or jump. A failed write stops navigation on the current sheet. Loop
            // screens and multi-entry sheets only store recall values here.
            if (!isLoopScreen && this.currentSheet.Type != SHEET_TYPE.MULTIENTRY)
            {

                foreach (CanvasFieldBase fb in allControlList)
                {
                    // UpdateControl runs before SaveRecallValue, so the stored recall value is the
                    // latest one.
                    fb.UpdateControl(); //Update before saving
                    fb.SaveRecallValue();
                }

                bool response = FormManager.SaveResponse(vmFormloaded, allControlList, ResponseManager.CurrentResponse, KeyFieldResponseData);
                if (!response)
                {
                    return false; //Error in saving response
                }
            }
            else
            {
                foreach (CanvasFieldBase fb in allControlList)
                {
                    fb.SaveRecallValue();
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Advances one sheet. On the submit or hand-off screen it submits instead. Otherwise the
        /// sheet being left must pass CheckAndSaveSheet before a hand-off, the next shown sheet, or
        /// the submit screen follows.
        /// </summary>
        void GetNextSheet()
        {
            if (this.currentSheet == null || isHandOffSubmission)
            {
                ProcessSubmit();
            }
            else if (CheckAndSaveSheet())
            {
                #region UI_OPERATIONS

                // Hand-offs apply only when the left sheet's own conditions are met, the form has
                // a workflow, and this is not an admin edit.
                if (FormUtility.IsConditionsMet(currentSheet.ConditionList, KeyFieldResponseData) && CommonLibrary.FormManager.UserForm.Workflow != null
                    && !Helper.IsAdminEdit())
                {
                    VMHandOff vMHandOff = null;
                    foreach (VMHandOff handOff in CommonLibrary.FormManager.UserForm.Workflow.ListOfHandoffs)
                    {
                        // The first hand-off in list order with an ID above the response's current
                        // hand-off and attached to this sheet wins. For example, with current ID 3
                        // and hand-offs 2, 5, 4 on the sheet, hand-off 5 is chosen.
                        if (handOff.ID > ResponseManager.CurrentResponse.ResponseHandOffID 
                            && handOff.SheetID == currentSheet.SheetID)
                        {
                            vMHandOff = handOff;
                            break;
                        }
                    }
                    currentHandoff = vMHandOff;

                    if (vMHandOff != null)
                    {
                        isHandOffSubmission = true;

                        grdSheet.Visibility = Visibility.Collapsed;

                        grdCompleteSubmission.Visibility = Visibility.Visible;
                        this.ucCompleteSubmission = new ucCompleteSubmission(vMHandOff);
                        grdCompleteSubmission.Children.Clear();
                        grdCompleteSubmission.Children.Add(this.ucCompleteSubmission);
                        // The completion screen counts as one more sheet, but CurrentSheetIndex
                        // stays on the sheet the hand-off belongs to.
                        pbBar.Value = 100;
                        tbNext.Text = "Submit";
                        btnNext.Style = Application.Current.Resources["ExplicitDefaultButtonStyle_New"] as Style; ;
                        this.ucCompleteSubmission.SyncClick += new RoutedEventHandler(ucCompleteSubmission_SyncClick);
                        CurrentSheetCounter++;
                        return;
                    }
                }

                CurrentSheetCounter++;
                CurrentSheetIndex++;

                Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "ShowSheet", ApplicationEnums.LOG_LEVEL.INFO);
                // Past the section's end, ShowSheet moves into the next standard section, or
                // returns null when none is left.
                currentSheet = ShowSheet();
                Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "ShowSheet end", ApplicationEnums.LOG_LEVEL.INFO);
                if (currentSheet != null)
                {
                    if (!FormUtility.IsConditionsMet(currentSheet.ConditionList, KeyFieldResponseData))
                    {
                        // IsConditionMet records on the sheet whether it was shown or skipped.
                        currentSheet.IsConditionMet = false;
                        FormManager.SaveHiddenSheetResponse(vmFormloaded, currentSheet, KeyFieldResponseData); //Save the rest of the hidden entries, that dont have transactional processing - Ex: Location Entries

                        // The recursive call repeats the check and save and advances again, so
                        // each skipped sheet also raises CurrentSheetCounter.
                        GetNextSheet();
                    }
                    else
                    {
                        currentSheet.IsConditionMet = true;
                        Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "LoadNext", ApplicationEnums.LOG_LEVEL.INFO);
                        LoadNextSheetData(CurrentSheetCounter);
                        Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "GetNextSheet", "LoadNext end", ApplicationEnums.LOG_LEVEL.INFO);
                        sViewer.ScrollToHome();
                    }
                }
                else
                {
                    // After the last sheet, a loop viewer reports completion forwards and the main
                    // form opens the submit screen.
                    if (_isLoopScreen)
                    {
                        OnLoopResponseComplete(new LoopResponseArgs(this.KeyFieldResponseData, true, false));
                    }
                    else
                        this.OpenSubmitScreen();
                }
                #endregion

            }

        }


        /// <summary>
        /// Shows whatever currentSheet already holds. Callers set it first, as JumpToSheet does
        /// through UpdateCurrentSectionSheet.
        /// </summary>
        public void LoadNextSheetData(int screenCounter)
        {
            this.CurrentSheetCounter = screenCounter;

            grdCompleteSubmission.Visibility = Visibility.Collapsed;
            grdSheet.Visibility = Visibility.Visible;

            //Reset the next button style for all navigation options on away.
            btnNext.Style = Application.Current.Resources["ExplicitDefaultButtonStyle_New"] as Style; ;
            tbNext.Text = "Next";

            LoadData(this.currentSheet);

            UpdateProgressBar();
            sViewer.ScrollToHome();
        }
        /// <summary>
        /// Opens the submit screen from the contents for a section. CurrentSheetIndex ends at 1, so
        /// a later Back steps to 0 and ShowSheet returns the first sheet of CurrentSection.
        /// </summary>
        public void SubmitFromTOC(int secIndex)
        {
            this.CurrentSectionIndex = secIndex;
            this.CurrentSheetIndex = 0;

            // secIndex counts standard sections only. For example, 1 picks the second standard
            // section even if other sections come between.
            List<VMSection> list = this.vmFormloaded.SectionList.FindAll(delegate (VMSection x) { return x.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD); });
     
            this.CurrentSection = list[secIndex];

            this.CurrentSheetCounter = CommonLibrary.FormManager.TotSheetCount;
            this.currentSheet = null;
            OpenSubmitScreen();

            CurrentSheetIndex++;
        }



        #endregion

        #region Sync
        /// <summary>
        /// Replaces the whole viewer with a new sync progress control and starts uploading.
        /// ProcessSubmit calls it with null arguments, and the freemium UI can call it again.
        /// </summary>
        public void ucCompleteSubmission_SyncClick(object sender, RoutedEventArgs e)
        {
            CanvasWindow parentWindow = Application.Current.MainWindow as CanvasWindow;
            if (parentWindow != null)
            {
                parentWindow.HideToolBar();
            }
            ucSynchronizeProcess = new ucSynchronizeProgress();
            grdNextPrev.Visibility = Visibility.Collapsed;
            rowNextPrev.Height = GridLength.Auto;
            brdApp.BorderThickness = new Thickness(0);

            // Subscribed before the sync starts, so the completion event cannot be missed.
            ucSynchronizeProcess.SyncProgressCompleted += new RoutedEventHandler(ucCompleteSubmission_SyncProgressCompleted);
            if (grdSyncProgress.Children.Contains(ucSynchronizeProcess))
                grdSyncProgress.Children.Remove(ucSynchronizeProcess);
            grdSyncProgress.Children.Add(ucSynchronizeProcess);

            grdSyncProgress.Visibility = Visibility.Visible;
            grdMainWrapper.Visibility = Visibility.Collapsed;
            if (grdCompleteSubmission.Children.Contains(this.ucCompleteSubmission))
                grdCompleteSubmission.Children.Remove(this.ucCompleteSubmission);

            // This only starts the upload (true unless starting it failed); the sync's own result
            // comes with the completion event (SyncEventArgs.IsSyncSuccess).
            isSubmissionSuccess = ucSynchronizeProcess.SyncSubmission();

        }

     /// <summary>
     /// The capture event may arrive on another thread, so the work is marshalled to the UI thread.
     /// Submission resumes only while the submit or hand-off screen is still shown.
     /// </summary>
     void HiddenGPSLocationInstance_AllHiddenGPSCaptureEvent(object sender, EventArgs e)
        {
            //To check if any of the hidden entries is still pending
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(false); 
                
                if (this.currentSheet == null || isHandOffSubmission)
                {
                    ProcessSubmit();
                }
            }));

        }

        /// <summary>
        /// Finalises the response. If hidden GPS entries are still pending, it subscribes, shows
        /// progress and returns, and the capture event calls it again. Then it validates for
        /// contents-menu forms, fills the submission fields, saves, and either syncs or closes.
        /// </summary>
        void ProcessSubmit()
        {
            if (!HiddenGPSLocation.GetInstance.IsAllHiddenGPSCaptured)
            {
                HiddenGPSLocation.GetInstance.AllHiddenGPSCaptureEvent += HiddenGPSLocationInstance_AllHiddenGPSCaptureEvent;
                Canvas.CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(true);
                return;
            }
            // Unsubscribed once capture is complete, so a later capture event does not resubmit.
            HiddenGPSLocation.GetInstance.AllHiddenGPSCaptureEvent -= HiddenGPSLocationInstance_AllHiddenGPSCaptureEvent;

            // The completion screen's choices are copied to the app environment for use after the
            // response is cleared.
            CommonLibrary.AppEnvironment.SyncOnComplete = FormManager.IsSyncSubmission;
            CommonLibrary.AppEnvironment.PDFOnComplete = FormManager.IsShowPDF;
            CommonLibrary.AppEnvironment.EmailMeOnComplete = FormManager.IsEmailCopy;

            AppConfiguration.SaveUserResponse();

            if (this.ucCompleteSubmission != null)
                FormManager.EmailList = this.ucCompleteSubmission.GetEmailList();

            bool isValidSubmission = true;

            if (vmFormloaded.ShowMenu && !Helper.IsAdminEdit())
            {
                // In table-of-contents forms, the whole response is validated first, a hand-off's
                // up to its sheet (the next user fills the rest). Only when that passes are all
                // standard sheets marked clean.
                isValidSubmission = FormUtility.BuildResponseForTOC(CurrentSectionIndex, this.vmFormloaded, isHandOffSubmission ? currentHandoff.SheetID : 0);
                if (isValidSubmission)
                {
                    foreach (VMSection sec in vmFormloaded.SectionList)
                    {
                        if (sec.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                        {
                            foreach (VMSheet sht in sec.SheetList)
                            {
                                sht.SetState(ValidationState.CLEAN, ResponseManager.CurrentResponse);
                            }
                        }
                    }
                }
            }
            if (isValidSubmission)
            {
                // The list exists even when the completion screen gave none. The user's own
                // address is added for an email copy, and response email fields are appended
                // without duplicates.
                if (FormManager.EmailList == null) FormManager.EmailList = new ArrayList();
                // Reset so the next form starts its progress count from zero.
                FormManager.TotSheetCount = 0;
                if (FormManager.IsEmailCopy)
                    FormManager.EmailList.Add(CommonLibrary.AppEnvironment.User.Username);

                ArrayList alwaysMailList = GetResponseEmailAlwaysList();
                foreach (string emailStr in alwaysMailList)
                {
                    if (!(FormManager.EmailList.Contains(emailStr)))
                        FormManager.EmailList.Add(emailStr);
                }

                // Marks the response as waiting for upload and clears any earlier hand-off
                // rejection.
                ResponseManager.CurrentResponse.ResponseStatus = Convert.ToInt32(RESPONSE_STATUS.NOT_SYNCED);
                ResponseManager.CurrentResponse.ResponseHandOffRejected = 0;
                ResponseManager.CurrentResponse.ResponseHandOffRejectNote = "";
                ResponseManager.CurrentResponse.ResponseHandOffRejectName = "";
                // For a hand-off, the recipient is the selected hand-off email item. Int32.Parse
                // throws when its ActualValue is not an integer.
                if (currentHandoff != null)
                {
                    ResponseManager.CurrentResponse.ResponseHandOffEmail = "";
                    if (this.ucCompleteSubmission.cbHandoffEmails.ValueListItemCollection.Count > 0)
                    {
                        ReferenceDataManager.IndexedDataValue val = this.ucCompleteSubmission.cbHandoffEmails.SelectedItem;
                        ResponseManager.CurrentResponse.ResponseHandOffEmail = val.Value;
                        ResponseManager.CurrentResponse.ResponseHandOffUserID = Int32.Parse(val.ActualValue);
                    }
                    ResponseManager.CurrentResponse.ResponseWorkFlowID = CommonLibrary.FormManager.UserForm.Workflow.FlowID;
                    ResponseManager.CurrentResponse.ResponseHandOffID = currentHandoff.ID;
                }
                else
                {
                    // A plain submission carries no hand-off.
                    ResponseManager.CurrentResponse.ResponseHandOffID = 0;
                    ResponseManager.CurrentResponse.ResponseHandOffEmail = "";
                }
                FormManager.SaveResponse(vmFormloaded, ResponseManager.CurrentResponse);
                // The completed submission this copy was opened from is replaced by it.
                if (IsEditingCompletedSubm)
                    ResponseManager.Delete(CommonLibrary.AppEnvironment.LastPendingSubmID);

                // With sync chosen, the upload starts at once; otherwise the app closes and the
                // response stays queued as not synced.
                if (FormManager.IsSyncSubmission)
                {
                    ucCompleteSubmission_SyncClick(null, null);
                }
                else
                {
                    CloseAppOnSubmit();
                }
            }
            else
            {
                MessageService.ShowMessage(CommonLibrary.AppSettings.APP_VALIDATION_MESSAGE_TITLE, CommonLibrary.AppSettings.APP_VALIDATION_MESSAGE, ExMsgStyling.NoButtons);
            }
        }

        /// <summary>
        /// Collects the non-empty values of displayed TEXT entries styled as email, in response
        /// order. Duplicates are left for the caller to filter.
        /// </summary>
        private ArrayList GetResponseEmailAlwaysList()
        {
            ArrayList emailIdList = new ArrayList();
            foreach (ResponseDataViewModel rdvm in ResponseManager.CurrentResponse.ResponseDataList)
            {
                VMEntry entry = ResponseManager.CurrentForm.GetEntry(rdvm.RespDataEntryID);
                if (entry.Type == ENTRY_TYPE.TEXT && entry.Style == Convert.ToInt32(TEXT_STYLE.EMAIL) && rdvm.RespDataDisplayed == Convert.ToInt32(BOOL.YES))
                {
                    if (rdvm.RespDataValue.Length > 0)
                        emailIdList.Add(rdvm.RespDataValue);
                }
            }
            return emailIdList;
        }
        void ucCompleteSubmission_SyncProgressCompleted(object sender, RoutedEventArgs e)
        {
            // Environment reset and clearing of the response happen once the upload has started;
            // Last Sync is stamped only when the sync succeeded. The pending-submission count below
            // is refreshed in every case.
            if (isSubmissionSuccess)
            {
                // The cast assumes the progress control raises SyncEventArgs.
                SyncEventArgs args = e as SyncEventArgs;
                ResetEnvironment();
                ResponseManager.CurrentResponse = null;
                if (args.IsSyncSuccess)
                    Helper.UpdateLastSyncTime(System.DateTime.UtcNow);
                // The PDF is fetched only after a successful sync with the PDF option on and a
                // GUID recorded by btnNext_Click. The download then closes the app itself.
                if (args.IsSyncSuccess && CommonLibrary.FormManager.IsShowPDF && !String.IsNullOrEmpty(CommonLibrary.AppEnvironment.SubmissionGUID))
                {
                    DownloadSubmissionPDF();
                }
                else
                {
                    bool isSupressFreemiumDialog = false;

                    //Freemium Approach
                    //The sync process failed due to freemium limit.. open the upgrade UI
                    if (CommonLibrary.AppEnvironment.IsSyncFailedDueToFreemium)
                        isSupressFreemiumDialog = CommonLibrary.AppEnvironment.GetMainWindow.OpenFreemiumUI(oLogOffButtonClick: ucCompleteSubmission_SyncClick, closed: CloseAppOnSubmit);

                    if (!isSupressFreemiumDialog)
                    {
                        CloseAppOnSubmit();
                    }


                }
                // The hand-off count in the main window is refreshed because a submitted hand-off
                // changes it.
                CommonLibrary.AppEnvironment.GetMainWindow.WorkflowHandoffCount = Canvas.Extensions.UI_WorkflowHistory.GetAllAssignedHandoffs();
            }

            CommonLibrary.AppEnvironment.GetMainWindow.SetCompleteSubmissionCount = ResponseManager.GetResponeseCount(RESPONSE_STATUS.NOT_SYNCED);
        }


        /// <summary>
        /// Runs the PDF fetch on a worker with progress shown. Completion opens the PDF and closes
        /// the app.
        /// </summary>
        private void DownloadSubmissionPDF()
        {
            BackgroundWorker oDownloadPDFBackGroundWorker = new BackgroundWorker();
            oDownloadPDFBackGroundWorker.DoWork += new DoWorkEventHandler(oDownloadPDFBackGroundWorker_DoWork);
            oDownloadPDFBackGroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(oDownloadPDFBackGroundWorker_RunWorkerCompleted);
            CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(true);
            oDownloadPDFBackGroundWorker.RunWorkerAsync();
        }

        void oDownloadPDFBackGroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(false);
                Helper.OpenPdf();
                CloseAppOnSubmit();
            }));
        }

        void oDownloadPDFBackGroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The progress control is a UI element, so it is hidden through the dispatcher; the
            // fetch itself stays on the worker thread.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                ucSynchronizeProcess.Visibility = Visibility.Collapsed;
            }));
            Helper.ShowPDFSubmissions();
        }
        #endregion

        /// <summary>
        /// Shows the completion screen in place of the sheet grid. It advances the contents panel's
        /// sheet index, clears its list selection, and raises CurrentSectionIndex by one. It
        /// assumes the main window is a CanvasWindow.
        /// </summary>
        private void OpenSubmitScreen()
        {
            CanvasWindow parentWindow = Application.Current.MainWindow as CanvasWindow;
            parentWindow.oUcTOCSidePanel.SelectedSheetIndex = parentWindow.oUcTOCSidePanel.SelectedSheetIndex + 1;
            parentWindow.oUcTOCSidePanel.lstTOC.SelectedIndex = -1;
            CurrentSectionIndex = CurrentSectionIndex + 1;

            grdSheet.Visibility = Visibility.Collapsed;
            // A completion control from an earlier plain submit is reused and only its email list
            // refreshed. One built for a hand-off is replaced by a plain one.
            if (this.ucCompleteSubmission != null && !this.ucCompleteSubmission.IsCompleteSubmissionInitialiseWithHandoff)
            {
                this.ucCompleteSubmission.UpdateEmailList();
            }
            else
            {
                this.ucCompleteSubmission = new ucCompleteSubmission(null); //Update the existing submission.. else we will be redirecting the user.. 
            }
            
            grdCompleteSubmission.Children.Clear();
            grdCompleteSubmission.Children.Add(this.ucCompleteSubmission);
            // A reused control already has the handler; it is removed first so it runs once.
            this.ucCompleteSubmission.SyncClick -= new RoutedEventHandler(ucCompleteSubmission_SyncClick);
            this.ucCompleteSubmission.SyncClick += new RoutedEventHandler(ucCompleteSubmission_SyncClick);
            grdCompleteSubmission.Visibility = Visibility.Visible;
            tbNext.Text = "Submit";
            btnNext.Style = Application.Current.Resources["ExplicitDefaultButtonStyle_New"] as Style; ;
            pbBar.Value = 100;

        }

        #region UI events

        /// <summary>
        /// Skipped for loop screens, whose bar is collapsed, and when the total is 0, which avoids
        /// dividing by zero.
        /// </summary>
        private void UpdateProgressBar()
        {
            if (CommonLibrary.FormManager.TotSheetCount == 0 || this._isLoopScreen)
                return;

            // For example, with Maximum 100, eight sheets and counter 3, the value is Floor(3 *
            // 12.5) = 37.
            pbBar.Value = Math.Floor(this.CurrentSheetCounter * (pbBar.Maximum / CommonLibrary.FormManager.TotSheetCount));
        }

        /// <summary>
        /// Raises AppClosing as a final submission that keeps the response, and flags the
        /// submission as uploaded or completed.
        /// </summary>
        private void CloseAppOnSubmit()
        {
            AppClosingEventArga args = new AppClosingEventArga(AppClosingEvent);
            args.IsDiscardResponse = false;
            args.IsFinalSubmission = true;
            CommonLibrary.AppEnvironment.IsSubmUploadedOrCompleted = true;
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Clears the submission type, email list and pending image uploads once a submission has
        /// gone.
        /// </summary>
        private void ResetEnvironment()
        {
            CommonLibrary.AppEnvironment.SubmissionType = Common.ApplicationEnums.SubmissionTypes.NA;
            CommonLibrary.FormManager.EmailList = new ArrayList();
            CommonLibrary.AppFunctions.ImageUploadData = new List<PhotoFieldModel>(); //After submit clear the image data
        }

        #endregion Process Helpers

        /// <summary>
        /// Saves on demand or on closing. msg is shown in the prompt. When closing in
        /// edit-submission mode, the prompt always gets the cancel-discard flag.
        /// </summary>
        public void SaveData(string msg = "", bool isAppClose = false, bool isCancelDiscard = false)
        {
            BackgroundWorker oBackgroundWorker = new BackgroundWorker();

            // Closing always prompts. A response saved before is re-saved silently through a
            // worker, which saves on the UI thread. A response never saved prompts for a name.
            if (isAppClose)
            {
                ShowSavePopup(new InputBox(msg, isAppClose, Helper.IsEditSubmission() ? true: isCancelDiscard));
                return;
            }
            else if (ResponseManager.CurrentResponse.IsSavedResponse())
            {
                CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(true);
                oBackgroundWorker.DoWork += new DoWorkEventHandler(oBackgroundWorker_DoWork);
                oBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(oBackgroundWorker_RunWorkerCompleted);
                oBackgroundWorker.RunWorkerAsync();
            }
            else
                ShowSavePopup(new InputBox(msg, isAppClose, false));
        }

        /// <summary>
        /// Runs after the UI-thread save; failures are logged and reported, and progress is hidden
        /// either way.
        /// </summary>
        void oBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommonLibrary.AppEnvironment.GetMainWindow.IsShowProgress(false);
            if (e.Error != null)
            {
                Logging.LogException("ucCanvasAppViewer.cs", "oBackgroundWorker_RunWorkerCompleted", e.Error);
                MessageService.ShowMessage("Error", "The response could not be saved.", ExMsgStyling.NoButtons);
            }
        }

        void oBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The save reads the sheet's controls and replaces the current response, which the UI
            // thread uses, so it runs there; an exception comes back to the worker as its error.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                SaveCurrentSubmission(true); //true: Creates a COPY of the response with the current Date (for user reference)
                if (ListControl != null) ListControl.PrepareListControl();
            }));
        }

        /// <summary>
        /// The overlay stays on for the prompt's whole modal run. InputFormClose is handled while
        /// the prompt is still open.
        /// </summary>
        private void ShowSavePopup(InputBox oInputBox)
        {
            CommonLibrary.AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(true);
            this.SetSaveWindowOwner(oInputBox);
            oInputBox.InputFormClose += InputBox_InputFormClose;
            oInputBox.ShowDialog();
            CommonLibrary.AppEnvironment.GetMainWindow.ShowOverLayWindowOnMainWindow(false);
        }

        /// <summary>
        /// Owned by the hosting window when there is one, so the prompt stays above it; with no
        /// window, no owner is set.
        /// </summary>
        private void SetSaveWindowOwner(InputBox oInputBox)
        {
            Window owner = Window.GetWindow(this);
            if (owner != null)
                oInputBox.Owner = owner;
        }

        /// <summary>
        /// Offers to remember fields that are displayed, visible and support it. The last
        /// KeyValueData argument tells whether a value is already remembered under that key.
        /// </summary>
        public List<KeyValueData> FieldsToRemember()
        {
            List<KeyValueData> rememberResponses = new List<KeyValueData>();

            foreach (CanvasFieldBase eachCanvasFieldBase in allControlList)
            {
                if (eachCanvasFieldBase.Displayed && eachCanvasFieldBase.Entry.IsVisible && eachCanvasFieldBase.IsRememberSupported())
                {
                    rememberResponses.Add(new KeyValueData(eachCanvasFieldBase.Entry.RemRecallKey, eachCanvasFieldBase.ResponseData.RespDataValue, ResponseDataType.Remember, ResponseManager.RememberedResponses.ContainsKey(eachCanvasFieldBase.Entry.RemRecallKey)) { Label = eachCanvasFieldBase.Entry.DisplayLabel });
                }
            }

            return rememberResponses;
        }

        /// <summary>
        /// Lists displayed fields that have a recalled value under their key, keeping each field's
        /// position in allControlList.
        /// </summary>
        public List<KeyValueData> FieldsToRecalled()
        {
            List<KeyValueData> recalledFields = new List<KeyValueData>();

            for (int fieldControlIndex = 0; fieldControlIndex < allControlList.Count; fieldControlIndex++)
            {
                CanvasFieldBase eachControl = allControlList[fieldControlIndex];
                
                    if (eachControl.Displayed && eachControl.Entry.IsRemRecallSupported && ResponseManager.RecalledResponses.ContainsKey(eachControl.Entry.RemRecallKey))
                    {
                        var recalled = new KeyValueData(eachControl.Entry.RemRecallKey, ResponseManager.RecalledResponses[eachControl.Entry.RemRecallKey], ResponseDataType.Recall, false);
                        recalled.FieldIndex = fieldControlIndex;
                        recalled.Label = eachControl.Entry.DisplayLabel;
                        recalledFields.Add(recalled);
                    }
            }

            return recalledFields;
        }

        /// <summary>
        /// Writes each active recalled value into every control with a matching key and resets its
        /// index to -1. All controls are refreshed after each write, so dependent fields follow the
        /// recalled value.
        /// </summary>
        public void RecallValues(List<KeyValueData> recalledFields)
        {
            int controlStartIndex = 0;
            foreach (var eachRecalledData in recalledFields)
            {
                if (eachRecalledData.IsActive)
                {
                    foreach (CanvasFieldBase eachCanvasFieldBase in allControlList)
                    {
                        if (eachCanvasFieldBase.Entry.IsRemRecallSupported && eachCanvasFieldBase.Entry.RemRecallKey.Equals(eachRecalledData.ResponseKey))
                        {
                            controlStartIndex = (eachCanvasFieldBase.Entry.Index > controlStartIndex) ? controlStartIndex : eachCanvasFieldBase.Entry.Index;

                            eachCanvasFieldBase.ResponseData.RespDataValue = eachRecalledData.ResponseData;
                            eachCanvasFieldBase.ResponseData.RespDataIndex = -1;

                            UpdateControls(controlStartIndex);

                        }
                    }
                }
            }
        }

        #region Sheet Operations
        /// <summary>
        /// Shows a sheet: its name and a control for each entry (for a multi-entry sheet its list
        /// control), wired to this viewer's handlers, with a map link beside address fields.
        /// </summary>
        private void LoadData(VMSheet sheet)
        {
            // A null sheet leaves the grid as it is, which is the case on the submit screen.
            if (sheet == null)
                return;
            tbSheetName.Text = sheet.Name;
            // Row 0 keeps the sheet name; the rows below it are rebuilt.
            for (int i = grdSheet.Children.Count - 1; i >= 0; i--)
            {
                if (grdSheet.Children[i] != tbSheetName)
                    grdSheet.Children.RemoveAt(i);
            }
            // Row definitions are rebuilt: one Auto row for the name, then one per control from
            // row 1.
            grdSheet.RowDefinitions.Clear();
            grdSheet.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            if (sheet.Type == SHEET_TYPE.MULTIENTRY)
            {
                // The list is editable only when the response allows edits of this sheet, and it
                // is prepared before it is added to the grid.
                ucSimpleListControl listControl = GetMultipleEntryControl(sheet, KeyFieldResponseData, ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID));
                listControl.AddKeyRow += item_AddKeyRow;
                listControl.AddNewClick += AddNewClickEvent;
                listControl.GridColumnClick += Item_GridColumnClick;
                listControl.PrepareListControl();
                allControlList = new List<CanvasFieldBase> { listControl };
            }
            else
            {
                allControlList = FormManager.LoadControlCollection(sheet, KeyFieldResponseData);
            }

            int row = 1;
            foreach (CanvasFieldBase control in allControlList)
            {
                grdSheet.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(control, row);
                grdSheet.Children.Add(control);
                // Assigned rather than added, so a reload replaces the callback; the event
                // handlers go onto the newly built controls.
                control.FieldChangedAction = Control_FieldChanged;
                control.KeyDown += item_KeyDown;
                control.GotFocus += FieldControl_GotFocus;
                control.LostFocus += FieldControl_LostFocus;
                control.ImageDownload += item_ImageDownload;

                ExTextBoxBase textBox = control.FieldControl as ExTextBoxBase;
                if (textBox != null && control.Entry.AddressEntryType == AddressEntryType.MAP_LINK)
                {
                    // The icon takes the field's row, and the row counter advances once per
                    // control.
                    Image mapImage = GetMapImage(ref row);
                    mapImage.Tag = control.ResponseData;
                    mapImage.PreviewMouseLeftButtonDown += img_PreviewMouseLeftButtonDown;
                    textBox.Tag = mapImage;
                    textBox.TextChange += ctrl_textChange;
                    grdSheet.Children.Add(mapImage);
                    // The icon starts disabled when the stored answer is blank or whitespace.
                    EnableDisableMapLink(mapImage, !string.IsNullOrWhiteSpace(control.ResponseData.RespDataValue));
                }
                row++;
            }

            // Visibility is settled first; CanUserEditPreviousData then disables fields of
            // read-only sheets.
            UpdateControls(0);
            CanUserEditPreviousData(sheet);

            // Only a positive SetFocustoEntryId selects a control, so main-form loads never move
            // focus.
            CanvasFieldBase focusControl = allControlList.FirstOrDefault(x => SetFocustoEntryId > 0 && x.Entry != null && x.Entry.ID == SetFocustoEntryId);
            if (focusControl != null)
            {
                focusControl.SetFocus();
                focusControl.BringIntoView();
            }
        }

        /// <summary>
        /// Turns the indices into a sheet. An index past the end moves to the next standard
        /// section's first sheet; a negative index moves to the previous section's last sheet. For
        /// example, index 3 in a three-sheet section gives sheet 0 of the next section.
        /// </summary>
        public VMSheet ShowSheet()
        {
            if ((CurrentSheetIndex) < CurrentSection.SheetList.Count && (CurrentSheetIndex >= 0))
            {
                return CurrentSection.SheetList[CurrentSheetIndex];
            }
            else
            {
                // An index of 0 or above here means past the end; a negative index means before
                // the start.
                if ((CurrentSheetIndex) > 0)
                {
                    #region Next Section

                    if (CurrentSection.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                    {
                        VMSection nextSection = CommonLibrary.FormManager.GetNextSection(CurrentSectionIndex);
                        if (nextSection != null)
                        {
                            CurrentSection = nextSection;
                            CurrentSectionIndex = CurrentSection.SecIndex;
                            CurrentSheetIndex = 0;
                            // Recursion resolves the new indices in the newly chosen section.
                            return ShowSheet();
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Previous Section
                    if (CurrentSection.SecTypeID == Convert.ToInt32(SECTION_TYPE.STANDARD))
                    {
                        VMSection prevSection = CommonLibrary.FormManager.GetPreviousSection(CurrentSectionIndex);
                        if (prevSection != null)
                        {
                            CurrentSection = prevSection;
                            CurrentSectionIndex = CurrentSection.SecIndex;
                            CurrentSheetIndex = CurrentSection.SheetList.Count - 1;
                            return ShowSheet();
                        }
                    }
                    #endregion
                }
            }
            // Null when the current section is not standard or no neighbouring section exists; the
            // out-of-range index is left for callers to test.
            return null;
        }

        #endregion Sheet Operations

        #region Edit Multientry Screen

        //Called from the wndLoopScreenPopUp Window.. when the previous response is edited.
        internal void RefreshList(ResponseDataViewModel responseData, bool isdelete = false)
        {
            if (responseData != null && ListControl != null)
            {
                ListControl.RefreshList(responseData, isdelete);

                if (this._isLoopScreen && owndLoopScreenPopup != null)
                {
                    // In a loop screen, the popup's key label and header are reset from this
                    // viewer's key row and sheet.
                    owndLoopScreenPopup.SetKeyLabel(this._keyFieldResponseData.RespDataValue);
                    owndLoopScreenPopup.tbSheetName.Text = this.currentSheet.Name;
                }
            }
        }

        /// <summary>
        /// Indexes the form's full section list directly; an index out of range throws.
        /// </summary>
        internal void UpdateCurrentSectionSheet(int selectedSection, int sheetIndex = 0)
        {
            CurrentSectionIndex = selectedSection;
            CurrentSheetIndex = sheetIndex;
            CurrentSection = vmFormloaded.SectionList[selectedSection];
            currentSheet = CurrentSection.SheetList[sheetIndex];
        }

        /// <summary>
        /// A jump through the contents. The sheet left gets the check and save of Next and stays
        /// shown when they fail; a hand-off screen left is dropped, so the next Next does not
        /// submit.
        /// </summary>
        internal void JumpToSheet(int selectedSection, int sheetIndex, int screenCounter)
        {
            // From the submit screen, where no sheet is shown, the jump needs no check.
            if (currentSheet != null && !CheckAndSaveSheet())
                return;
            currentHandoff = null;
            isHandOffSubmission = false;
            UpdateCurrentSectionSheet(selectedSection, sheetIndex);
            LoadNextSheetData(screenCounter);
        }
        #endregion

        /// <summary>
        /// Hides only the read-only notices; the disabled fields stay disabled.
        /// </summary>
        private void disableRectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            disableRectangle.Visibility = Visibility.Collapsed;
            txtReadOnly.Visibility = Visibility.Collapsed;
            txtTapViewDetail.Visibility = Visibility.Collapsed;
        }

        #region Touch Keyboard methods
        /// <summary>
        /// When the touch keyboard is up, the focused element is scrolled into view and a bottom
        /// spacer is shown so the keyboard does not cover it.
        /// </summary>
        private void ShowTouchKeyboard()
        {
            if (CommonLibrary.AppEnvironment.TouchKeyboardProviderObj.HasTouchSupport && TouchKeyboardProvider.IsKeyboardVisible())
            {
                var element = Keyboard.FocusedElement as System.Windows.FrameworkElement;

                if(element != null)                   
                {
                    Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "KEYBOARD VISIBLE", "ShowSheet", ApplicationEnums.LOG_LEVEL.DEBUG);
                    element.BringIntoView();
                    if (touchKeyBoardPanel.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "KEYBOARD VISIBLE---ad space in bottom", "ShowSheet", ApplicationEnums.LOG_LEVEL.DEBUG);
                        touchKeyBoardPanel.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// The spacer is removed only once the touch keyboard is no longer visible.
        /// </summary>
        private void HideTouchKeyboard()
        {
            if (CommonLibrary.AppEnvironment.TouchKeyboardProviderObj.HasTouchSupport && !TouchKeyboardProvider.IsKeyboardVisible())
            {
                Canvas.Common.Logging.LogMessage("ucCanvasAppViewer", "KEYBOARD HIDDEN---HIDE space in bottom", "ShowSheet", ApplicationEnums.LOG_LEVEL.DEBUG);
                touchKeyBoardPanel.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Stops the controls from calling back into this viewer on field changes.
        /// </summary>
        public void UnsubscribeResponseDataChangeEvent()
        {
            if (allControlList != null && allControlList.Count > 0)
            {
                foreach (CanvasFieldBase fb in allControlList)
                {
                    fb.FieldChangedAction = null;
                }
            }
        }

        #region Grid Next Back Button Command Functions
        /// <summary>
        /// Siblings are the responses for the same entry under the same parent row, so grid Back
        /// and Next move between rows of one list.
        /// </summary>
        void FetchAllGridKeys(ResponseDataViewModel responseDataViewModel)
        {
            if (responseDataViewModel != null)
            {
                Canvas.BusinessLayer.Model.ResponseDataViewModel parentData = ResponseManager.CurrentResponse.GetResponseObject(responseDataViewModel.RespDataParentDataID);

                allGridKeys = ResponseManager.CurrentResponse.GetResponseValuesForEntryKeyValue(responseDataViewModel.RespDataEntryID, parentData);
                SetCurrentIndex();
                SetButtonAccess();
            }
        }
        void SetCurrentIndex()
        {
            if (allGridKeys != null)
            {
                currentIndex = allGridKeys.IndexOf(KeyFieldResponseData);
            }
        }
        /// <summary>
        /// With one key or none, both buttons are off. With three keys, index 0 turns Back off,
        /// index 2 turns Next off, and index 1 leaves both on.
        /// </summary>
        void SetButtonAccess()
        {
            if (allGridKeys != null)
            {
                if (allGridKeys.Count <= 1)
                {
                    this.IsGridBackButtonEnable = false;
                    this.IsGridNextButtonEnable = false;
                }
                else
                {
                    this.IsGridBackButtonEnable = true;
                    this.IsGridNextButtonEnable = true;

                    if (currentIndex == 0)
                    {
                        this.IsGridBackButtonEnable = false;
                    }
                    else if (currentIndex == allGridKeys.Count - 1) //Last Index
                    {
                        this.IsGridNextButtonEnable = false;
                    }
                }
            }
        }

        private void btnGridBack_Click(object sender, RoutedEventArgs e)
        {
            if(currentIndex > 0)
            {
                LoadGridNextBackData(true);
            }
        }

        private void btnGridNext_Click(object sender, RoutedEventArgs e)
        {
            // Assumes allGridKeys was filled by the constructor.
            if (currentIndex < allGridKeys.Count - 1) 
            {
                LoadGridNextBackData(false);
            }
        }

        void LoadGridNextBackData(bool isBackClicked)
        {
            // The list is refreshed with the row being left before the neighbour is chosen and the
            // sheet reloaded.
            UpdatetheCurrentValue(allGridKeys[currentIndex]);
            ResponseDataViewModel selectedNewValue = isBackClicked ? allGridKeys[currentIndex - 1] : allGridKeys[currentIndex + 1];
            RefreshWithNewValue(selectedNewValue);
            SetCurrentIndex(); //Current index updated after save and refresh process..important to be done in the sequence.
            SetButtonAccess(); //Enable disable the back, forward based on the position of currentIndex
            // The popup toolbar is shown again when its delete-row button is visible but the
            // toolbar itself is collapsed.
            if(owndLoopScreenPopup != null && owndLoopScreenPopup.ucToolBar.bnDeleteRow.Visibility == Visibility.Visible && owndLoopScreenPopup.ucToolBar.Visibility == Visibility.Collapsed)
            {
                owndLoopScreenPopup.ucToolBar.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// function Updates the list control with the latest values of the ListItemGrid, if the sheet is a loop screen
        /// </summary>
        /// <param name="responseDataViewModel"></param>
        void UpdatetheCurrentValue(ResponseDataViewModel responseDataViewModel)
        {
            // Calls the list control's static refresh hook, when one is set, with the row and a
            // false delete flag.
            if (Canvas.FieldFactory.ucSimpleListControl.RefreshListAction != null)
            {
                Canvas.FieldFactory.ucSimpleListControl.RefreshListAction(responseDataViewModel, false);
            }
        }
        #endregion

    }
}
