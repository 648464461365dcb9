using System;
using System.Windows;
using Canvas.BusinessLayer.Model;

namespace Canvas.ControlFactory.Common
{
    /// <summary>
    /// What a form field offers to the screens: its entry, its response, and showing the
    /// response's current value again.
    /// </summary>
    public interface ICanvasControlBase
    {
        VMEntry Entry { get; }

        ResponseDataViewModel ResponseData { get; set; }

        /// <summary>
        /// Shows the response's current value in the control.
        /// </summary>
        void RefreshControl();
    }

    /// <summary>
    /// Raised when a field's value changed; Control is the field.
    /// </summary>
    public class ControlEventArgs : EventArgs
    {
        public ControlEventArgs(ICanvasControlBase control)
        {
            Control = control;
        }

        public ICanvasControlBase Control { get; private set; }
    }

    /// <summary>
    /// Raised when a cell of a list row is clicked: the cell's entry and response.
    /// </summary>
    public class GridColumnEventArgs : EventArgs
    {
        public GridColumnEventArgs(ResponseDataViewModel cellResponseData, VMEntry cellEntry)
        {
            CellResponseDataViewModel = cellResponseData;
            CellVMEntry = cellEntry;
        }

        public ResponseDataViewModel CellResponseDataViewModel { get; private set; }

        public VMEntry CellVMEntry { get; private set; }
    }

    /// <summary>
    /// Raised when a list row is opened: its key response, whether it is new, and the entry to
    /// scroll to (0 for none).
    /// </summary>
    public class LoopKeyEventArgs : EventArgs
    {
        public LoopKeyEventArgs(ResponseDataViewModel responseDataObject, bool isNewKeyAdded, long scrollToEntryId = 0)
        {
            ResponseDataObject = responseDataObject;
            IsNewKeyAdded = isNewKeyAdded;
            ScrollToEntryIdOnGridCellClick = scrollToEntryId;
        }

        public ResponseDataViewModel ResponseDataObject { get; private set; }

        public bool IsNewKeyAdded { get; set; }

        public long ScrollToEntryIdOnGridCellClick { get; private set; }
    }

    /// <summary>
    /// Routed form of LoopKeyEventArgs, raised when the key of a new row is entered.
    /// </summary>
    public class RoutedLoopKeyEventArgs : RoutedEventArgs
    {
        public RoutedLoopKeyEventArgs(RoutedEvent routedEvent, ResponseDataViewModel responseDataObject)
            : base(routedEvent)
        {
            ResponseDataObject = responseDataObject;
        }

        public ResponseDataViewModel ResponseDataObject { get; private set; }

        public bool IsNewKeyAdded { get; set; }
    }
}
