using System;
using System.Globalization;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// An entry the user does not type (a date display, a calculated value): shows the response's
    /// value. An automatic date takes today's date when it has none.
    /// </summary>
    public class LabelField : CanvasFieldBase
    {
        private readonly Label label = new Label { Padding = new System.Windows.Thickness(0) };

        public LabelField(VMEntry entry, ResponseDataViewModel response, bool isEditable, bool isAutoDate)
            : base(entry, response, isEditable)
        {
            if (isAutoDate && response != null && string.IsNullOrEmpty(response.RespDataValue))
                response.RespDataValue = DateTime.Today.ToString(DateField.DateFormat, CultureInfo.InvariantCulture);
            SetFieldControl(label);
            label.IsEnabled = true;
            RefreshControl();
        }

        public override void RefreshControl()
        {
            label.Content = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
        }
    }
}
