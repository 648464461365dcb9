/*
 * Picks the field class for an entry by testing its type in a fixed order, and passes the entry,
 * response and editable flag on unchanged. Several types share one class and differ only by a
 * trailing flag: multiple choice for ChoiceField, photo for FileField, AUTODATE for LabelField and
 * NUMERIC for TextField. Any type that no test matches falls through to a TextField.
 */
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;
using Canvas.FieldFactory.Implementation;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// Builds the field control for an entry of a sheet, by the entry's type.
    /// </summary>
    public static class CanvasFieldFactory
    {
        /// <summary>
        /// The field that shows the entry with its response; isEditable false shows it read-only.
        /// </summary>
        public static CanvasFieldBase GetControl(Canvas.Common.ApplicationEnums.LayoutStyle sheetStyle, VMEntry entry, ResponseDataViewModel response, bool isEditable)
        {
            // The type is read once and compared by each test below; the first match returns.
            ENTRY_TYPE type = entry.Type;
            if (type == ENTRY_TYPE.DATE)
                return new DateField(entry, response, isEditable);
            if (type == ENTRY_TYPE.TIME)
                return new TimeField(entry, response, isEditable);
            // Five single-choice types all map to a ChoiceField with isMultiple false, an
            // ExComboBox holding one value.
            if (type == ENTRY_TYPE.LIST || type == ENTRY_TYPE.DROP_DOWN || type == ENTRY_TYPE.DropDown
                || type == ENTRY_TYPE.SingleSelect || type == ENTRY_TYPE.HTML_SELECT)
                return new ChoiceField(entry, response, isEditable, false);
            if (type == ENTRY_TYPE.MultipleSelect)
                return new ChoiceField(entry, response, isEditable, true);
            if (type == ENTRY_TYPE.SWITCH)
                return new SwitchField(entry, response, isEditable);
            // Photo types get isPhoto true, which limits the file dialog to image files and shows
            // a preview of the chosen image.
            if (type == ENTRY_TYPE.PHOTO || type == ENTRY_TYPE.Photo || type == ENTRY_TYPE.ENHANCED_PHOTO)
                return new FileField(entry, response, isEditable, true);
            // Audio and video get isPhoto false: any file may be chosen, and no preview or
            // download button is shown.
            if (type == ENTRY_TYPE.AUDIO || type == ENTRY_TYPE.Video)
                return new FileField(entry, response, isEditable, false);
            if (type == ENTRY_TYPE.SIGNATURE || type == ENTRY_TYPE.Signature)
                return new SignatureField(entry, response, isEditable);
            if (type == ENTRY_TYPE.GPS)
                return new GPSField(entry, response, isEditable);
            // These types get a LabelField; its last argument is true only for AUTODATE.
            if (type == ENTRY_TYPE.AUTODATE || type == ENTRY_TYPE.DATE_DISPLAY || type == ENTRY_TYPE.HUBDATE
                || type == ENTRY_TYPE.Summation || type == ENTRY_TYPE.IfThen || type == ENTRY_TYPE.GPSDistance)
                return new LabelField(entry, response, isEditable, type == ENTRY_TYPE.AUTODATE);
            // Every other type, including NUMERIC, gets a TextField; the flag is true only for
            // NUMERIC.
            return new TextField(entry, response, isEditable, type == ENTRY_TYPE.NUMERIC);
        }
    }
}
