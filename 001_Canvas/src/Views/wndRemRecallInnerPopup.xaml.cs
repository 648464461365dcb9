/*
 * Shows a popup list of key/value items titled for either remembering or recalling values, with a
 * link that toggles all items on or off. The constructor hands the list and its context to the
 * embedded list control. It then sets the title from the toolbar tab type, resets the toolbar's
 * selection and hides the select-all link when there are no items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;
using Canvas.UserControls;
using Canvas.Common;
using Canvas.BusinessLayer.Services;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for wndRemRecallInnerPopup.xaml
    /// </summary>
    public partial class wndRemRecallInnerPopup : Window
    {
        public event EventHandler ApplyFilterEvent;
        /// <summary>
        /// Records whether the last select-all click turned items on; it starts false, so the first
        /// click activates everything.
        /// </summary>
        private bool IsRemRecallSelected = false;

        protected virtual void OnApplyFilterEvent(EventArgs e)
        {
            if (ApplyFilterEvent != null)
                ApplyFilterEvent(this, e);
        }

        public wndRemRecallInnerPopup(List<KeyValueData> list, ucCanvasAppViewer parent = null, ApplicationEnums.ToolBarTabType toolbartype = ApplicationEnums.ToolBarTabType.None, ucMainToolBar toolBar = null)
        {
            InitializeComponent();

            this.oUcRemRecallList.UpdateList(list,parent,toolbartype,this,toolBar);
            // The title depends on the enum's name: "Remember" gives Remember Values, and every
            // other type, None included, gives Recall Values.
            if (toolbartype.ToString().Equals("Remember"))
                this.remRecallTitle.Text = "Remember Values";
            else
                this.remRecallTitle.Text = "Recall Values";

            if (toolBar != null)
                toolBar.SelectedOption = ApplicationEnums.ToolBarTabType.None;

            if (this.oUcRemRecallList.ListData.Count == 0)
                txtSelectAll.Visibility = Visibility.Hidden;
        }

        private void btnClose_Click_1(object sender, RoutedEventArgs e)
        {
            IsRemRecallSelected = false;
            this.Close();
        }

        private void selectAlllink_Click(object sender, RoutedEventArgs e)
        {
            // Example: the first click sets every item's IsActive to true and the flag to true,
            // and the second click sets them all false again.
            this.oUcRemRecallList.ListData.ForEach(d => {d.IsActive = !IsRemRecallSelected; });
            IsRemRecallSelected = !IsRemRecallSelected;
        }   
    }
}
