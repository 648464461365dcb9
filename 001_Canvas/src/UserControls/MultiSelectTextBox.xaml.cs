using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Canvas.UserControls
{
    /// <summary>
    /// A text box that collects several entries, such as e-mail addresses. Each entry typed and
    /// ended with Enter, ',' or ';' (or picked from the suggestions of AvailableList) is added to
    /// SelectedList and shown as a removable item before the text box.
    /// </summary>
    public partial class MultiSelectTextBox : UserControl
    {
        /// <summary>
        /// Creates the list item for the text the user entered.
        /// </summary>
        public delegate object CreateObjectDelegate(string displayName);

        /// <summary>
        /// Creates the items for entered text; without it typed text adds nothing.
        /// </summary>
        public CreateObjectDelegate m_createObjectDelegate;

        public static readonly RoutedEvent ItemCreatedEvent = EventManager.RegisterRoutedEvent(
            "ItemCreated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiSelectTextBox));

        /// <summary>
        /// Raised after an item made from the entered text was added to SelectedList.
        /// </summary>
        public event RoutedEventHandler ItemCreated
        {
            add { AddHandler(ItemCreatedEvent, value); }
            remove { RemoveHandler(ItemCreatedEvent, value); }
        }

        private IList _selectedList;

        public MultiSelectTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Items offered as suggestions while typing.
        /// </summary>
        public IList AvailableList { get; set; }

        /// <summary>
        /// The chosen items, shown in the control.
        /// </summary>
        public IList SelectedList
        {
            get { return _selectedList; }
            set
            {
                _selectedList = value;
                icSelected.ItemsSource = value;
            }
        }

        private void m_searchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = AddEnteredText();
            }
        }

        private void m_searchTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == "," || e.Text == ";")
            {
                AddEnteredText();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds an item for the trimmed text, if any, and clears the text box.
        /// </summary>
        private bool AddEnteredText()
        {
            string text = m_searchTextBox.Text.Trim();
            object item = text.Length > 0 && m_createObjectDelegate != null ? m_createObjectDelegate(text) : null;
            if (item == null || SelectedList == null)
            {
                return false;
            }
            SelectedList.Add(item);
            m_searchTextBox.Clear();
            RaiseEvent(new RoutedEventArgs(ItemCreatedEvent));
            return true;
        }

        private void m_searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = m_searchTextBox.Text.Trim();
            List<object> matches = new List<object>();
            if (text.Length > 0 && AvailableList != null)
            {
                matches = AvailableList.Cast<object>().Where(x => (SelectedList == null || !SelectedList.Contains(x))
                    && GetDisplayText(x).StartsWith(text, System.StringComparison.OrdinalIgnoreCase)).ToList();
            }
            lbSuggestions.ItemsSource = matches;
            popSuggestions.IsOpen = matches.Count > 0;
        }

        private void lbSuggestions_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lbSuggestions.SelectedItem != null && SelectedList != null)
            {
                SelectedList.Add(lbSuggestions.SelectedItem);
                m_searchTextBox.Clear();
            }
            popSuggestions.IsOpen = false;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedList != null)
            {
                SelectedList.Remove(((FrameworkElement)sender).DataContext);
            }
        }

        /// <summary>
        /// The DisplayText of an item, or its text when it has none.
        /// </summary>
        private static string GetDisplayText(object item)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)["DisplayText"];
            object value = property != null ? property.GetValue(item) : item;
            return value == null ? string.Empty : value.ToString();
        }
    }
}
