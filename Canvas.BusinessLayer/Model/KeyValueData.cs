using Canvas.Common;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// Kind of a remembered or recalled value; the number is the ResponseMisc type it is kept under.
    /// </summary>
    public enum ResponseDataType
    {
        Remember = 1,
        Recall = 2,
    }

    /// <summary>
    /// State of a sheet's answers as shown in the table of contents.
    /// </summary>
    public enum ValidationState
    {
        CLEAN = 0,
        ERROR = 1,
    }

    /// <summary>
    /// A field value offered on the remember or recall list, keyed by the entry's remember/recall key.
    /// </summary>
    public class KeyValueData : BaseNotifyPropertyChanged
    {
        public KeyValueData(string responseKey, string responseData, ResponseDataType dataType, bool isActive)
        {
            ResponseKey = responseKey;
            ResponseData = responseData;
            IsActive = isActive;
        }

        public string ResponseKey { get; set; }

        public string ResponseData { get; set; }

        /// <summary>
        /// The field's label, shown beside its value on the list.
        /// </summary>
        public string Label { get; set; }

        private bool _isActive;
        /// <summary>
        /// Ticked on the list: remember (or recall) this value. Clear and Select All set it in
        /// code, so it tells the ticks of the change.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Position of the field in the viewer's control list, for recalled values.
        /// </summary>
        public int FieldIndex { get; set; }
    }
}
