using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.ControlFactory.Common;
using Canvas.FieldFactory.Common;
using Canvas.FieldFactory.Implementation;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// The rows of a multi-entry sheet: one row per key response (the sheet's first entry) under
    /// the parent response, with the values of the detail section's first sheet beside the key.
    /// "Add" raises AddKeyRow with a key field for a new row; a click on a key raises AddNewClick
    /// (open the row), on a detail cell GridColumnClick (edit that cell).
    /// </summary>
    public class ucSimpleListControl : CanvasFieldBase
    {
        private const int MaxDetailColumns = 4;
        private readonly ResponseDataViewModel parentResponseData;
        private readonly Window parentWindow;
        private readonly Action<object, RoutedEventArgs> imageDownLoadAction;
        private readonly List<VMEntry> detailEntries;
        private readonly ListBox rows = new ListBox { HorizontalContentAlignment = HorizontalAlignment.Stretch };
        private int rowCount;

        public ucSimpleListControl(double width, ResponseDataViewModel parentResponseData, bool editable = true, VMSheet vmSheet = null,
            VMSection vmSection = null, Window parentWindow = null, Action<object, RoutedEventArgs> imageDownLoadAction = null)
            : base(vmSheet.EntryList[0], parentResponseData, editable)
        {
            this.parentResponseData = parentResponseData;
            this.parentWindow = parentWindow;
            this.imageDownLoadAction = imageDownLoadAction;
            detailEntries = vmSection != null && vmSection.SheetList.Count > 0
                ? vmSection.SheetList[0].EntryList.Where(e => e.IsVisible).Take(MaxDetailColumns).ToList()
                : new List<VMEntry>();
            MaxWidth = width;

            Button addButton = new Button { Content = "Add", HorizontalAlignment = HorizontalAlignment.Left, Visibility = editable ? Visibility.Visible : Visibility.Collapsed };
            addButton.Click += (s, e) => AddRow();
            StackPanel view = new StackPanel();
            view.Children.Add(rows);
            view.Children.Add(addButton);
            SetFieldControl(rows, view);
            rows.IsEnabled = true;
            RefreshListAction = RefreshList;
            PrepareListControl();
        }

        /// <summary>
        /// RefreshList of the list built or clicked last, for callers that have no hold of it.
        /// </summary>
        public static Action<ResponseDataViewModel, bool> RefreshListAction { get; set; }

        /// <summary>
        /// Raised with CustomEventArgs&lt;CanvasFieldBase&gt;: the key field of a new row.
        /// </summary>
        public event EventHandler AddKeyRow;

        /// <summary>
        /// Raised with LoopKeyEventArgs: the key of the row to open.
        /// </summary>
        public event EventHandler AddNewClick;

        /// <summary>
        /// Raised with GridColumnEventArgs: the cell to edit.
        /// </summary>
        public event EventHandler GridColumnClick;

        /// <summary>
        /// The list itself is always part of the sheet.
        /// </summary>
        public override bool Displayed
        {
            get { return true; }
            set { }
        }

        public override bool IsRememberSupported()
        {
            return false;
        }

        protected override bool IsEmpty()
        {
            return rowCount == 0;
        }

        public override void UpdateControl()
        {
        }

        public override void RefreshControl()
        {
            PrepareListControl();
        }

        /// <summary>
        /// Builds the rows from the key responses under the parent response.
        /// </summary>
        public void PrepareListControl()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(PrepareListControl));
                return;
            }
            rows.Items.Clear();
            List<ResponseDataViewModel> keys = ResponseManager.CurrentResponse.GetResponseValuesForEntryKeyValue(Entry.ID, parentResponseData)
                ?? new List<ResponseDataViewModel>();
            rowCount = keys.Count;
            rows.Items.Add(CreateRow(null));
            foreach (ResponseDataViewModel key in keys)
                rows.Items.Add(CreateRow(key));
        }

        /// <summary>
        /// Shows a row's new values, or removes the row (and its key response) when deleted.
        /// </summary>
        public void RefreshList(ResponseDataViewModel responseData, bool isDelete)
        {
            if (isDelete && responseData != null)
                ResponseManager.CurrentResponse.RemoveResponseData(responseData);
            PrepareListControl();
        }

        /// <summary>
        /// A row of the key and detail values; null gives the header of entry labels.
        /// </summary>
        private Grid CreateRow(ResponseDataViewModel key)
        {
            Grid row = new Grid();
            List<VMEntry> columns = new List<VMEntry> { Entry };
            columns.AddRange(detailEntries);
            for (int i = 0; i < columns.Count; i++)
            {
                VMEntry entry = columns[i];
                row.ColumnDefinitions.Add(new ColumnDefinition());
                TextBlock cell = new TextBlock { Margin = new Thickness(2), TextTrimming = TextTrimming.CharacterEllipsis };
                if (key == null)
                {
                    cell.Text = entry.DisplayLabel;
                    cell.FontWeight = FontWeights.Bold;
                }
                else
                {
                    ResponseDataViewModel cellData = i == 0 ? key : ResponseManager.CurrentResponse.GetTreeResponseForEntryID(entry.ID, key.RespDataID);
                    cell.Text = cellData != null ? cellData.RespDataValue : string.Empty;
                    cell.Background = Brushes.Transparent;
                    cell.MouseLeftButtonUp += (s, e) => CellClick(key, entry, cellData, i == 0);
                }
                Grid.SetColumn(cell, i);
                row.Children.Add(cell);
            }
            return row;
        }

        private void CellClick(ResponseDataViewModel key, VMEntry entry, ResponseDataViewModel cellData, bool isKey)
        {
            // The row clicked is refreshed through RefreshListAction after its edit, so it is this
            // list's, not that of a child list built since.
            RefreshListAction = RefreshList;
            if (!isKey && cellData != null && cellData.RespDataValue == "No Change" && imageDownLoadAction != null)
            {
                imageDownLoadAction(this, new ImageDownloadEventArgs(ImageDownloadEvent)
                {
                    ImageID = cellData.RespDataSysValueID,
                    ImageIndexes = string.Join(",", cellData.ResponseDataExtras.Select(x => x.RespExtraIndex)),
                    ImageDownloadCallBack = ShowImages,
                    KeyResponseDataViewModel = key
                });
            }
            else if (!isKey && cellData != null && IsEditable && GridColumnClick != null)
            {
                GridColumnClick(this, new GridColumnEventArgs(cellData, entry));
            }
            else if (AddNewClick != null)
            {
                AddNewClick(this, new LoopKeyEventArgs(key, false, isKey ? 0 : entry.ID));
            }
        }

        private void ShowImages(Hashtable images)
        {
            if (images == null || images.Count == 0)
                return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StackPanel panel = new StackPanel();
                foreach (object image in images.Values)
                    panel.Children.Add(new Image { Source = FileField.ToImage(image.ToString()), MaxHeight = 400, Margin = new Thickness(5) });
                new Window { Content = new ScrollViewer { Content = panel }, Owner = parentWindow, Width = 500, Height = 500 }.ShowDialog();
            }));
        }

        /// <summary>
        /// Starts a new row: a key response under the parent and its field, raised by AddKeyRow.
        /// </summary>
        private void AddRow()
        {
            ResponseDataViewModel keyResponse = ResponseManager.InitializeResponseData(Entry, parentResponseData);
            CanvasFieldBase keyControl = CanvasFieldFactory.GetControl(default(Canvas.Common.ApplicationEnums.LayoutStyle), Entry, keyResponse, true);
            if (AddKeyRow != null)
                AddKeyRow(this, new CustomEventArgs<CanvasFieldBase>(keyControl));
        }
    }
}
