using System.Windows.Controls;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A switch entry in a check box; the value is "Yes" or "No", empty until first set.
    /// </summary>
    public class SwitchField : CanvasFieldBase
    {
        private const string Yes = "Yes";
        private const string No = "No";
        private readonly CheckBox checkBox = new CheckBox();

        public SwitchField(VMEntry entry, ResponseDataViewModel response, bool isEditable)
            : base(entry, response, isEditable)
        {
            checkBox.Checked += (s, e) => WriteValue(Yes);
            checkBox.Unchecked += (s, e) => WriteValue(No);
            SetFieldControl(checkBox);
            RefreshControl();
        }

        public override void RefreshControl()
        {
            isRefreshing = true;
            checkBox.IsChecked = ResponseData != null && ResponseData.RespDataValue == Yes;
            isRefreshing = false;
        }
    }
}
