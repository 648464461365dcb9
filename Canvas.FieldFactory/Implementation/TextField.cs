using System;
using System.Globalization;
using Canvas.BusinessLayer.Model;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.FieldFactory.ExTextBoxesControl;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A text or numeric entry in an ExTextBoxBase. A numeric value must lie between the entry's
    /// Minimum and Maximum (when given), a text no longer than its Length (when above 0), and an
    /// e-mail entry (or a text of the e-mail style) must be an e-mail address.
    /// </summary>
    public class TextField : CanvasFieldBase
    {
        private readonly ExTextBoxBase textBox;

        public TextField(VMEntry entry, ResponseDataViewModel response, bool isEditable, bool isNumeric)
            : base(entry, response, isEditable)
        {
            textBox = new ExTextBoxBase(isNumeric);
            if (!isNumeric && entry.Length > 0)
                textBox.MaxLength = entry.Length;
            textBox.TextChanged += (s, e) => WriteValue(textBox.Text);
            SetFieldControl(textBox);
            RefreshControl();
        }

        public override void RefreshControl()
        {
            isRefreshing = true;
            string value = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
            if (textBox.Text != value)
                textBox.Text = value;
            isRefreshing = false;
        }

        protected override string ValidateValue(string value)
        {
            if (textBox.IsNumeric)
            {
                double number, limit;
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return "Enter a number.";
                if (double.TryParse(Entry.Minimum, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && number < limit)
                    return "The value must be at least " + Entry.Minimum + ".";
                if (double.TryParse(Entry.Maximum, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && number > limit)
                    return "The value must be at most " + Entry.Maximum + ".";
                return null;
            }
            if (Entry.Length > 0 && value.Length > Entry.Length)
                return "Enter at most " + Entry.Length + " characters.";
            bool isEmail = Entry.Type == ENTRY_TYPE.EMAIL || Entry.Style == Convert.ToInt32(TEXT_STYLE.EMAIL);
            if (isEmail && !Validations.EmailAddressCheck(value.Trim()))
                return "Enter a valid e-mail address.";
            return null;
        }
    }
}
