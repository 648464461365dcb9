/*
 * A WPF user control that lists key-value entries for remembering or recalling field values and
 * lets the user apply, clear or dismiss them. UpdateList must run first: it binds the list and
 * stores the owning viewer, tab type, container and toolbar that the button handlers later read.
 * Apply either saves the list through ResponseManager or passes it to the owner's RecallValues,
 * then hides the container and resets the toolbar. Clear deactivates every entry, and OK closes
 * the popup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Canvas.Common;
using Canvas.CommonLibrary;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;


namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucRemRecallList.xaml
    /// </summary>
    public partial class ucRemRecallList : UserControl
    {
        #region "Member Variables and Constants"

        private const string noValuesToRecallHeader = "No values to recall.";
        private const string noValuesToRememberHeader = "No values to remember.";

        private const string noValuesToRecallDetails = "Only remembered values can be recalled.";
        private const string noValuesToRememberDetails = "Only certain field types can be remembered.";

        /// <summary>
        /// These fields are set only by UpdateList, so until it runs they keep their defaults of
        /// null or the first enum value.
        /// </summary>
        private ucCanvasAppViewer parentControl;
        public List<KeyValueData> ListData { get; set; }
        private ApplicationEnums.ToolBarTabType toolbarType;
        private UIElement container;
        private ucMainToolBar toolBar;
        #endregion

        public ucRemRecallList()
        {
            InitializeComponent();
        }


        public void UpdateList(List<KeyValueData> list, ucCanvasAppViewer parent = null, ApplicationEnums.ToolBarTabType toolbartype = ApplicationEnums.ToolBarTabType.None, UIElement container = null, ucMainToolBar toolBar = null)
        {
            if (container != null)
            {
                // The container passed in is shown before the list is bound, so a popup host
                // appears even when the list is empty.
                container.Visibility = Visibility.Visible;
            }
            this.ListData = list;
            this.lstResponseData.ItemsSource = this.ListData;
            // Forces the list box to lay out its new items at once rather than on the next layout
            // pass.
            lstResponseData.UpdateLayout();
            this.parentControl = parent;
            this.toolbarType = toolbartype;
            this.container = container;
            this.toolBar = toolBar;

            // A null list and an empty list both fall through to the message view, so a count of 0
            // hides the buttons and scroller.
            if (this.ListData != null && this.ListData.Count > 0)
            {
                grdButtons.Visibility = Visibility.Visible;
                scroller.Visibility = Visibility.Visible;
                grdMsg.Visibility = Visibility.Collapsed;
                
            }
            else
            {
                grdButtons.Visibility = Visibility.Collapsed;
                scroller.Visibility = Visibility.Collapsed;
                grdMsg.Visibility = Visibility.Visible;

                // Only the Remember tab shows the remember message; every other tab type, None
                // included, shows the recall message.
                if (toolbartype == ApplicationEnums.ToolBarTabType.Remember)
                {
                    tbNoValueHeader.Text = noValuesToRememberHeader;
                    tbNoValueMsg.Text = noValuesToRememberDetails;
                }
                else
                {
                    tbNoValueHeader.Text = noValuesToRecallHeader;
                    tbNoValueMsg.Text = noValuesToRecallDetails;

                }

            }
        }

        

        private void btnApply_Click_1(object sender, RoutedEventArgs e)
        {
          

            // The Remember tab saves ticks as remembered values; any other tab type recalls
            // values into the owner control, which must then have been passed to UpdateList.
            if (this.toolbarType == ApplicationEnums.ToolBarTabType.Remember)
            {
                ResponseManager.UpdateRememberData(this.ListData);
            }
            else
            {
                
                parentControl.RecallValues(this.ListData);
                

            }
            // Container and toolbar are optional in UpdateList, so each is touched only when one
            // was supplied.
            if (container != null)
            {
                container.Visibility = Visibility.Collapsed;
            }
            if (toolBar != null)
            {
                toolBar.SelectedOption = ApplicationEnums.ToolBarTabType.None;
            }
        }

        private void btnClear_Click_1(object sender, RoutedEventArgs e)
        {
            // The flag is set to false first and then copied into each entry, so every item ends
            // inactive and the window flag agrees with them.
            AppEnvironment.GetMainWindow.IsRemRecallSelected = false;

            this.ListData.ForEach(d => d.IsActive = AppEnvironment.GetMainWindow.IsRemRecallSelected);
        }

        private void btnOK_Click_1(object sender, RoutedEventArgs e)
        {
            if (parentControl != null)
            {
                // On a loop screen the container is hidden and its reference dropped, so a later
                // Apply skips hiding it; otherwise the main window closes the popup for the
                // owner's current sheet and handoff.
                if (parentControl.isLoopScreen == true)
                {
                    this.container.Visibility = Visibility.Collapsed;
                    this.container = null;
                }
                else
                    AppEnvironment.GetMainWindow.CloseToolbarPopup(parentControl.currentSheet,parentControl.currentHandoff);
                    
            }            
        }

    }
}
