using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.FieldFactory.ExDropDownControl;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A single choice entry in an ExComboBox, or a multiple choice entry in a list box whose
    /// chosen values are kept comma separated. The values are the entry's reference list (ListID
    /// above 0) or its own values. An entry that allows other values takes typed text too.
    /// </summary>
    public class ChoiceField : CanvasFieldBase
    {
        private const string Separator = ",";
        private readonly ExComboBox combo;
        private readonly ListBox list;

        public ChoiceField(VMEntry entry, ResponseDataViewModel response, bool isEditable, bool isMultiple)
            : base(entry, response, isEditable)
        {
            ObservableCollection<ReferenceDataManager.IndexedDataValue> values = GetValues(entry, response);
            if (isMultiple)
            {
                list = new ListBox { ItemsSource = values, DisplayMemberPath = "Value", SelectionMode = SelectionMode.Multiple };
                list.SelectionChanged += (s, e) =>
                {
                    if (!isRefreshing)
                        WriteValue(string.Join(Separator, list.SelectedItems.Cast<ReferenceDataManager.IndexedDataValue>().Select(v => v.Value)));
                };
                SetFieldControl(list);
            }
            else
            {
                combo = new ExComboBox { ValueListItemCollection = values, IsEditable = entry.IsAllowOther() };
                combo.SelectionChanged += (s, e) =>
                {
                    if (isRefreshing || combo.SelectedItem == null)
                        return;
                    WriteValue(combo.SelectedItem.Value);
                    if (OpenDetailScreenAction != null)
                        OpenDetailScreenAction(this, EventArgs.Empty);
                };
                combo.LostFocus += (s, e) =>
                {
                    if (combo.IsEditable && ResponseData != null && ResponseData.RespDataValue != combo.Text)
                        WriteValue(combo.Text);
                };
                SetFieldControl(combo);
            }
            RefreshControl();
        }

        /// <summary>
        /// The entry's values; a list entry's rows chosen by its parent entry's answer under the
        /// same key answer as the response.
        /// </summary>
        private static ObservableCollection<ReferenceDataManager.IndexedDataValue> GetValues(VMEntry entry, ResponseDataViewModel response)
        {
            ResponseDataViewModel key = response != null && ResponseManager.CurrentResponse != null
                ? ResponseManager.CurrentResponse.GetResponseObject(response.RespDataParentDataID) : null;
            if (entry.ListID > 0)
                return new ObservableCollection<ReferenceDataManager.IndexedDataValue>(ReferenceDataManager.GetReferenceDataValues(entry, key, true, ""));
            int index = 0;
            return new ObservableCollection<ReferenceDataManager.IndexedDataValue>(
                entry.ValueList.Select(v => new ReferenceDataManager.IndexedDataValue(index++, v.Value)));
        }

        public override void RefreshControl()
        {
            isRefreshing = true;
            string value = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
            // A cascading list offers the rows of its parent entry's answer, which may have changed.
            if (Entry.ListID > 0 && Entry.ParentEntryID > 0)
            {
                if (list != null)
                    list.ItemsSource = GetValues(Entry, ResponseData);
                else
                    combo.ValueListItemCollection = GetValues(Entry, ResponseData);
            }
            if (list != null)
            {
                HashSet<string> chosen = new HashSet<string>(value.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries));
                list.SelectedItems.Clear();
                foreach (ReferenceDataManager.IndexedDataValue item in list.Items)
                {
                    if (chosen.Contains(item.Value))
                        list.SelectedItems.Add(item);
                }
            }
            else
            {
                combo.SelectedItem = combo.ValueListItemCollection.FirstOrDefault(v => v.Value == value);
                if (combo.IsEditable)
                    combo.Text = value;
            }
            isRefreshing = false;
        }
    }
}
