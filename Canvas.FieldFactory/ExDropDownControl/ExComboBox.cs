/*
 * Shows a list of IndexedDataValue items by their Value, both inline and in a modal picker window.
 * Setting ValueListItemCollection also makes it the ItemsSource, so the field and the shown items
 * stay the same collection. SelectedItem hides the base property with a typed one.
 * OpenDropDownPopup builds a ListBox over the same collection, preselects the item that matches
 * the response's value, and copies the user's pick into SelectedItem only when the dialog ends
 * with true.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;

namespace Canvas.FieldFactory.ExDropDownControl
{
    /// <summary>
    /// A drop-down of list values (ReferenceDataManager.IndexedDataValue, shown by Value).
    /// </summary>
    public class ExComboBox : ComboBox
    {
        /// <summary>
        /// Backing store of ValueListItemCollection; it is kept equal to ItemsSource by the setter.
        /// </summary>
        private ObservableCollection<ReferenceDataManager.IndexedDataValue> valueListItemCollection;

        public ExComboBox()
        {
            DisplayMemberPath = "Value";
            // Starts with an empty collection, so OpenDropDownPopup and RefreshControl find a list
            // before any values are set.
            ValueListItemCollection = new ObservableCollection<ReferenceDataManager.IndexedDataValue>();
        }

        /// <summary>
        /// The values to choose from.
        /// </summary>
        public ObservableCollection<ReferenceDataManager.IndexedDataValue> ValueListItemCollection
        {
            get { return valueListItemCollection; }
            set
            {
                valueListItemCollection = value;
                // Replacing the collection rebinds the items shown; the old selection is not
                // carried over.
                ItemsSource = value;
            }
        }

        /// <summary>
        /// The chosen value.
        /// </summary>
        public new ReferenceDataManager.IndexedDataValue SelectedItem
        {
            // Yields null when nothing is selected or the item is of another type.
            get { return base.SelectedItem as ReferenceDataManager.IndexedDataValue; }
            set { base.SelectedItem = value; }
        }

        /// <summary>
        /// Shows the values in a dialog over the parent window, the response's value chosen; the
        /// value the user picks becomes SelectedItem.
        /// </summary>
        public void OpenDropDownPopup(object parent, ResponseDataViewModel responseData)
        {
            ListBox list = new ListBox { ItemsSource = ValueListItemCollection, DisplayMemberPath = "Value", Margin = new Thickness(10) };
            if (responseData != null && ValueListItemCollection != null)
            {
                foreach (ReferenceDataManager.IndexedDataValue item in ValueListItemCollection)
                {
                    // Values are matched by text; the loop does not stop, so when two items share
                    // the value, the last one is selected.
                    if (item.Value == responseData.RespDataValue)
                        list.SelectedItem = item;
                }
            }
            // Owner is set only when parent is a Window; any other parent, or null, gives a window
            // centred on the screen.
            Window popup = new Window
            {
                Content = list,
                Width = 320,
                Height = 400,
                WindowStyle = WindowStyle.ToolWindow,
                Owner = parent as Window,
                WindowStartupLocation = parent is Window ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Title = string.Empty
            };
            // A mouse-up closes the dialog only when an item is selected, so a click on empty list
            // space keeps it open.
            list.MouseUp += (s, e) =>
            {
                if (list.SelectedItem != null)
                    popup.DialogResult = true;
            };
            // Only the MouseUp handler sets DialogResult true; closing the window otherwise leaves
            // SelectedItem unchanged.
            if (popup.ShowDialog() == true)
                SelectedItem = list.SelectedItem as ReferenceDataManager.IndexedDataValue;
        }
    }
}
