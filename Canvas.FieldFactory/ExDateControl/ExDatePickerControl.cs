using System.Windows.Controls;

namespace Canvas.FieldFactory.ExDateControl
{
    /// <summary>
    /// The date picker of date fields. As the key of a loop row (IsKeyField) a picked date
    /// finishes the key.
    /// </summary>
    public class ExDatePickerControl : DatePicker
    {
        public bool IsKeyField { get; set; }
    }
}
