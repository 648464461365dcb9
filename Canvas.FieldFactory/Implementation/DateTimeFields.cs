/*
 * Date and time fields show the response's value in a picker and write the user's changes back
 * through WriteValue. Dates are stored as invariant MM/dd/yyyy. ParseDate also reads
 * current-culture text, so a stored value in another format is still shown and validated. Times
 * are stored as hh:mm tt: a chosen list item is written as it is, and typed text is normalised
 * when it parses and written raw when it does not. RefreshControl sets isRefreshing around
 * loading, so the date handler skips the change it causes itself. As a key field, a complete date
 * or time also calls OpenDetailScreenAction.
 */
using System;
using System.Globalization;
using Canvas.BusinessLayer.Model;
using Canvas.FieldFactory.ExDateControl;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A date entry in an ExDatePickerControl; the value is kept as MM/dd/yyyy.
    /// </summary>
    public class DateField : CanvasFieldBase
    {
        public const string DateFormat = "MM/dd/yyyy";
        private readonly ExDatePickerControl picker = new ExDatePickerControl();

        public DateField(VMEntry entry, ResponseDataViewModel response, bool isEditable)
            : base(entry, response, isEditable)
        {
            picker.SelectedDateChanged += (s, e) =>
            {
                if (isRefreshing)
                    return;
                // Clearing the picker writes an empty string instead of a date.
                WriteValue(picker.SelectedDate.HasValue ? picker.SelectedDate.Value.ToString(DateFormat, CultureInfo.InvariantCulture) : string.Empty);
                // Only a picked date opens the detail screen; clearing the date of a key field
                // does not.
                if (picker.IsKeyField && picker.SelectedDate.HasValue && OpenDetailScreenAction != null)
                    OpenDetailScreenAction(this, EventArgs.Empty);
            };
            SetFieldControl(picker);
            RefreshControl();
        }

        public override void RefreshControl()
        {
            isRefreshing = true;
            // A null, empty or unreadable value gives null, which clears the picker.
            picker.SelectedDate = ParseDate(ResponseData != null ? ResponseData.RespDataValue : null);
            isRefreshing = false;
        }

        protected override string ValidateValue(string value)
        {
            // Null means valid; any other return is the message shown for the value.
            return ParseDate(value).HasValue ? null : "Enter a date.";
        }

        internal static DateTime? ParseDate(string value)
        {
            DateTime date;
            // The exact invariant format is tried first, so a stored value is read month first
            // even when the current culture puts the day first. Current-culture parsing is only
            // the fallback, and .Date drops any time part.
            if (DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return date.Date;
            return null;
        }
    }

    /// <summary>
    /// A time entry in an ExTimePickerControl; the value is kept as hh:mm tt.
    /// </summary>
    public class TimeField : CanvasFieldBase
    {
        private readonly ExTimePickerControl picker = new ExTimePickerControl();

        public TimeField(VMEntry entry, ResponseDataViewModel response, bool isEditable)
            : base(entry, response, isEditable)
        {
            picker.SelectionChanged += (s, e) =>
            {
                // The quarter-hour items are already in TimeFormat, so they are written without
                // parsing.
                if (picker.SelectedItem != null)
                    WriteValue((string)picker.SelectedItem);
            };
            picker.LostFocus += (s, e) => WriteTypedTime();
            picker.ControlClosedEvent += (s, e) =>
            {
                WriteTypedTime();
                if (picker.IsKeyField && picker.SelectedTime.HasValue && OpenDetailScreenAction != null)
                    OpenDetailScreenAction(this, EventArgs.Empty);
            };
            SetFieldControl(picker);
            RefreshControl();
        }

        private void WriteTypedTime()
        {
            DateTime? time = picker.SelectedTime;
            // Readable text is normalised: a typed "14:05" is written as "02:05 PM". Unreadable
            // text is written as typed and left for ValidateValue.
            string value = time.HasValue ? time.Value.ToString(ExTimePickerControl.TimeFormat, CultureInfo.InvariantCulture) : picker.Text;
            // Both LostFocus and the drop-down closing call this; the equality check stops the
            // same value from being written twice.
            if (ResponseData != null && ResponseData.RespDataValue != value)
                WriteValue(value);
        }

        public override void RefreshControl()
        {
            isRefreshing = true;
            // The stored text is put in the box without parsing, so an unreadable stored time
            // still shows.
            picker.Text = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
            isRefreshing = false;
        }

        protected override string ValidateValue(string value)
        {
            DateTime time;
            // Only the invariant culture is tried here.
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out time) ? null : "Enter a time.";
        }
    }
}
