/*
 * Edits one cell of a list row in its own window. The field comes from CanvasFieldFactory for the
 * cell's entry and response. OK validates the value, saves that single response and refreshes the
 * list through ucSimpleListControl.RefreshListAction, which CellClick points at the list that was
 * clicked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// A dialog that edits one cell of a list row: the cell entry's field and OK. OK saves a valid
    /// value and refreshes the list.
    /// </summary>
    public class wndGridColumnPopup : Window
    {
        public wndGridColumnPopup(ResponseDataViewModel cellResponseData, VMEntry cellEntry)
        {
            Title = cellEntry.DisplayLabel;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current != null ? Application.Current.MainWindow : null;

            CanvasFieldBase field = CanvasFieldFactory.GetControl(default(Canvas.Common.ApplicationEnums.LayoutStyle), cellEntry, cellResponseData, true);
            Button ok = new Button { Content = "OK", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) =>
            {
                // An invalid value keeps the window open and saves nothing.
                if (!field.IsValid(false, false))
                    return;
                ResponseDataViewModel.SaveResponses(new List<ResponseDataViewModel> { cellResponseData });
                // The cell's parent response is the row key passed to RefreshList; if it is not
                // found, the list is not refreshed.
                ResponseDataViewModel key = ResponseManager.CurrentResponse.GetResponseObject(cellResponseData.RespDataParentDataID);
                if (ucSimpleListControl.RefreshListAction != null && key != null)
                    ucSimpleListControl.RefreshListAction(key, false);
                Close();
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(field);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
