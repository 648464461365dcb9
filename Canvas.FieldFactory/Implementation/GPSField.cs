using System;
using System.Windows;
using System.Windows.Controls;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A GPS entry: the location ("latitude,longitude") is read from the Windows location service
    /// when the user asks; an entry that is not shown is captured in the background by
    /// HiddenGPSLocation once the field is created.
    /// </summary>
    public class GPSField : CanvasFieldBase
    {
        private readonly Button captureButton = new Button { Content = "Capture location", HorizontalAlignment = HorizontalAlignment.Left };
        private readonly TextBlock valueText = new TextBlock();

        public GPSField(VMEntry entry, ResponseDataViewModel response, bool isEditable)
            : base(entry, response, isEditable)
        {
            captureButton.Click += (s, e) => Capture();
            StackPanel view = new StackPanel();
            view.Children.Add(captureButton);
            view.Children.Add(valueText);
            SetFieldControl(captureButton, view);
            RefreshControl();
            if (!entry.IsVisible && response != null && string.IsNullOrEmpty(response.RespDataValue))
                HiddenGPSLocation.GetInstance.Capture(entry, response);
        }

        private void Capture()
        {
            captureButton.IsEnabled = false;
            valueText.Text = "Locating...";
            HiddenGPSLocation.Locate(Entry, value => Dispatcher.BeginInvoke(new Action(() =>
            {
                captureButton.IsEnabled = IsEditable;
                if (value != null)
                    WriteValue(value);
                RefreshControl();
                if (value == null)
                    valueText.Text = "The location is not available.";
            })));
        }

        public override void RefreshControl()
        {
            valueText.Text = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
        }
    }
}
