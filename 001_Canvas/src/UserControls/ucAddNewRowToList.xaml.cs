using System;
using System.Windows;
using System.Windows.Controls;
using Canvas.FieldFactory;
using Canvas.Common;
using Canvas.ControlFactory.Common;
using Canvas.BusinessLayer.Services;
using Canvas.BusinessLayer.Model;
using Canvas.FieldFactory.ExDateControl;
using ENTRY_TYPE = Canvas.Common.Enumeration.ENTRY_TYPE;

namespace Canvas.UserControls
{
    /// <summary>
    /// A user control which adds new row on loop controls keys fields
    /// </summary>
    public partial class ucAddNewRowToList : UserControl
    {
        #region Routed Events

        /// <summary>
        /// Event which will be raised when user clicks on next button
        /// </summary>
        public static readonly RoutedEvent NextClickEvent = EventManager.RegisterRoutedEvent("NextClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ucAddNewRowToList));

        /// <summary>
        /// Raised when user clicks on next button
        /// </summary>
        public event RoutedEventHandler NextClick
        {
            add { this.AddHandler(NextClickEvent, value); }
            remove { this.RemoveHandler(NextClickEvent, value); }
        }
        #endregion

        /// <summary>
        /// Object of CanvasControlBase
        /// </summary>
        CanvasFieldBase keyField;

        public ucAddNewRowToList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constrcutor
        /// </summary>
        /// <param name="keyControl">Object of CanvasFieldBase</param>
        /// <param name="hasMultisection">true if has multisection control form</param>
        public ucAddNewRowToList(CanvasFieldBase keyControl, bool hasMultisection = true)
        {
            InitializeComponent();
            this.keyField = keyControl;
            // For list, drop-down, date and time keys the value is picked rather than typed, so the Next/Done
            // bar is hidden and the field opens the detail screen itself through
            // OpenDetailScreenAction.
            if (this.IsKeyFieldSelectiveType(keyControl))
            {
                //Set date control as IsKeyField=true
                if (this.KeyControlType == ENTRY_TYPE.DATE)
                {
                    // The as-cast yields null if a DATE entry is not backed by an
                    // ExDatePickerControl, and the next line would then throw.
                    ExDatePickerControl ctrl = this.keyField.FieldControl as ExDatePickerControl;
                    ctrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    ctrl.IsKeyField = true;
                }
                else if (this.KeyControlType == ENTRY_TYPE.TIME)
                {
                    // The same as-cast rule applies to TIME entries and ExTimePickerControl.
                    ExTimePickerControl ctrl = this.keyField.FieldControl as ExTimePickerControl;
                    ctrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    ctrl.IsKeyField = true;
                    ctrl.ControlClosedEvent += new EventHandler(ctrl_ControlClosedEvent);
                }
                keyControl.OpenDetailScreenAction = new Action<object, EventArgs>(keyControl_OpenDetailScreen);
                this.grdNextPrev.Visibility = Visibility.Collapsed;
            }
            // Set for every key type, so each response change refreshes the field control.
            keyControl.FieldChangedAction = new Action<object, EventArgs>(keyControl_ResponseDataChanged);

            this.Focus();

            //Set the focus on field control
            this.keyField.SetFocus();
            
            // The field control is added to the grid after SetFocus is called on it.
            grdKeyControl.Children.Add(this.keyField);
            btnNext.Click += new RoutedEventHandler(btnNext_Click);
            // Without multiple sections there is no further section to move to, so the button
            // reads Done; the Click handler is the same either way.
            if (!hasMultisection)
            {
                tbNext.Text = "Done";
            }
            else
            {
                tbNext.Text = "Next";
            }
        }

        void ctrl_ControlClosedEvent(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Open the list popup
        /// </summary>
        /// <param name="parent"></param>
        public void OpenList(Window parent = null)
        {
            // Only combo-box key fields have a popup; for any other field type this call does
            // nothing.
            if (this.keyField.FieldControl is Canvas.FieldFactory.ExDropDownControl.ExComboBox)
            {
                Canvas.FieldFactory.ExDropDownControl.ExComboBox combo = this.keyField.FieldControl as Canvas.FieldFactory.ExDropDownControl.ExComboBox;
                if (combo != null)
                {
                    combo.OpenDropDownPopup(parent, this.keyField.ResponseData);
                }
            }
        }
       
        /// <summary>
        /// When user press enter in key control
        /// open detail screen to enter data and add row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyControl_OpenDetailScreen(object sender, EventArgs e)
        {
            this.OpenDetailScreen();
        }
       
        public bool IsKeyFieldSelectiveType(CanvasFieldBase keyControl)
        {
            return keyControl.Entry.Type == ENTRY_TYPE.LIST
                  || keyControl.Entry.Type == ENTRY_TYPE.DROP_DOWN
                  || keyControl.Entry.Type == ENTRY_TYPE.DATE
                  || keyControl.Entry.Type == ENTRY_TYPE.TIME;
        }

        public ENTRY_TYPE KeyControlType
        { get { return this.keyField.Entry.Type; } }

        void keyControl_ResponseDataChanged(object sender, EventArgs e)
        {
            this.keyField.FieldControlInterface.RefreshControl();
        }

        /// <summary>
        /// When user clicks on next button
        /// Open detail screen to enter data and add new row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.OpenDetailScreen();
        }

        /// <summary>
        /// Open detail screen to enter data and add new row
        /// </summary>
        private void OpenDetailScreen()
        {
            // Validation gates everything below; when it fails no response data is removed and no
            // NextClick is raised, so the caller stays on the key screen.
            if (this.keyField.IsValid(true, false))
            {
                bool isNewKeyAdded = true;
                // A non-null result means an allowed duplicate already exists; the newly entered
                // response is removed and the existing one takes its place, so the key row is
                // reused rather than added twice.
                ResponseDataViewModel duplicateResponse =this.keyField.GetDuplicateResponseIfAllowed();
                //If duplicate response is found if allowed
                //Remove response data and pass the duplicate to this.keyField.ResponseData
                if (duplicateResponse != null)
                {
                    //remove new response
                    ResponseManager.CurrentResponse.RemoveResponseData(this.keyField.ResponseData);
                    //Pass old duplicate response
                    this.keyField.ResponseData = duplicateResponse;
                    // Tells the NextClick handler that the detail screen opens on an existing row,
                    // not a newly added one.
                    isNewKeyAdded = false;
                }
                // The args carry whichever response is current after the duplicate swap, so
                // handlers must read the response from the args rather than keep an earlier
                // reference.
                var args = new RoutedLoopKeyEventArgs(NextClickEvent, this.keyField.ResponseData);
                args.IsNewKeyAdded = isNewKeyAdded;
                this.RaiseEvent(args);
            }
        }

        /// <summary>
        /// Discards the key answer when the user closes the control. The guard makes a repeat call
        /// or a call with no answer a no-op.
        /// </summary>
        public void ClearResponseOnCloseClick()
        { 
            //Delete Answer on loop key if user click on cross (close)
            if (this.keyField != null && this.keyField.ResponseData != null)
            {
                //Remove response data
                ResponseManager.CurrentResponse.RemoveResponseData(this.keyField.ResponseData);
                // Clearing the reference keeps a later OpenDetailScreen or close from working on
                // response data that has already been removed.
                this.keyField.ResponseData = null;
            }
        }
    }
}
