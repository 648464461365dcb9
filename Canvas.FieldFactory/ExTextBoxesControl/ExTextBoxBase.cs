using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Canvas.FieldFactory;

namespace Canvas.FieldFactory.ExTextBoxesControl
{
    /// <summary>
    /// The text box of text and numeric fields. Raises TextChange with the text (DataEventArgs)
    /// after each change; a numeric box takes only digits, sign and decimal separator.
    /// </summary>
    public class ExTextBoxBase : TextBox
    {
        public ExTextBoxBase(bool isNumeric)
        {
            IsNumeric = isNumeric;
            TextChanged += (s, e) =>
            {
                if (TextChange != null)
                    TextChange(this, new DataEventArgs(Text));
            };
        }

        public event EventHandler TextChange;

        public bool IsNumeric { get; private set; }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (IsNumeric)
            {
                string separator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
                foreach (char c in e.Text)
                {
                    if (!char.IsDigit(c) && c != '-' && separator.IndexOf(c) < 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
