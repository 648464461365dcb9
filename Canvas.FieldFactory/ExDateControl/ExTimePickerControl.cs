using System;
using System.Globalization;
using System.Windows.Controls;

namespace Canvas.FieldFactory.ExDateControl
{
    /// <summary>
    /// The time picker of time fields: an editable drop-down of the quarter hours of the day in
    /// which any time may be typed. ControlClosedEvent is raised when the drop-down closes; as the
    /// key of a loop row (IsKeyField) that finishes the key.
    /// </summary>
    public class ExTimePickerControl : ComboBox
    {
        public const string TimeFormat = "hh:mm tt";

        public ExTimePickerControl()
        {
            IsEditable = true;
            for (int minutes = 0; minutes < 24 * 60; minutes += 15)
                Items.Add(DateTime.Today.AddMinutes(minutes).ToString(TimeFormat, CultureInfo.InvariantCulture));
            DropDownClosed += (s, e) =>
            {
                if (ControlClosedEvent != null)
                    ControlClosedEvent(this, EventArgs.Empty);
            };
        }

        public event EventHandler ControlClosedEvent;

        public bool IsKeyField { get; set; }

        /// <summary>
        /// The time in the box, or null when the text is no time.
        /// </summary>
        public DateTime? SelectedTime
        {
            get
            {
                DateTime time;
                if (DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out time)
                    || DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out time))
                    return time;
                return null;
            }
        }
    }
}
