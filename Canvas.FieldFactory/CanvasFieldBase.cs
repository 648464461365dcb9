using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.ControlFactory.Common;

namespace Canvas.FieldFactory
{
    /// <summary>
    /// One entry of a sheet on screen: the entry's label (with a star when required), the input
    /// control (FieldControl) and an error label. The control shows the value of the entry's
    /// response and writes the user's input back into it. Subclasses build FieldControl, show the
    /// value (RefreshControl) and check its format (ValidateValue).
    /// </summary>
    public abstract class CanvasFieldBase : UserControl, ICanvasControlBase
    {
        /// <summary>
        /// Raised (bubbling) when the field needs images that only the server holds.
        /// </summary>
        public static readonly RoutedEvent ImageDownloadEvent = EventManager.RegisterRoutedEvent(
            "ImageDownload", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CanvasFieldBase));

        private readonly StackPanel panel = new StackPanel();
        private readonly TextBlock labelText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 3) };

        /// <summary>
        /// True while RefreshControl writes the value into the control, so the control's change
        /// events do not write it back.
        /// </summary>
        protected bool isRefreshing;

        protected CanvasFieldBase(VMEntry entry, ResponseDataViewModel response, bool isEditable)
        {
            Entry = entry;
            ResponseData = response;
            IsEditable = isEditable && !entry.IsReadOnly;
            ErrorLabel = new Label { Foreground = Brushes.Red, Padding = new Thickness(0), Content = string.Empty, Visibility = Visibility.Collapsed };

            labelText.Text = entry.DisplayLabel;
            if (entry.Required)
                labelText.Inlines.Add(new System.Windows.Documents.Run(" *") { Foreground = Brushes.Red });
            panel.Margin = new Thickness(0, 5, 0, 5);
            panel.Children.Add(labelText);
            panel.Children.Add(ErrorLabel);
            Content = panel;
            Visibility = entry.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public event RoutedEventHandler ImageDownload
        {
            add { AddHandler(ImageDownloadEvent, value); }
            remove { RemoveHandler(ImageDownloadEvent, value); }
        }

        public VMEntry Entry { get; private set; }

        public ResponseDataViewModel ResponseData { get; set; }

        /// <summary>
        /// False when the sheet may not be edited or the entry is read-only.
        /// </summary>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// The control that takes the input (ExTextBoxBase, ExComboBox, ExDatePickerControl, ...).
        /// </summary>
        public Control FieldControl { get; private set; }

        /// <summary>
        /// The field as ICanvasControlBase (entry, response, RefreshControl).
        /// </summary>
        public ICanvasControlBase FieldControlInterface
        {
            get { return this; }
        }

        /// <summary>
        /// Shows the message of the last failed validation.
        /// </summary>
        public Label ErrorLabel { get; private set; }

        /// <summary>
        /// Called with (field, ControlEventArgs) after the user changed the response's value.
        /// </summary>
        public Action<object, EventArgs> FieldChangedAction { get; set; }

        /// <summary>
        /// Called when the user finished a loop key (a value picked, or Enter pressed).
        /// </summary>
        public Action<object, EventArgs> OpenDetailScreenAction { get; set; }

        /// <summary>
        /// True when the last IsValid failed on the value's format, not on a missing value.
        /// </summary>
        public bool IsValidationFailedButNOTDueRequiredField { get; private set; }

        /// <summary>
        /// Whether the entry counts as shown (its conditions are met): kept in the response, whose
        /// value is sent empty when not displayed.
        /// </summary>
        public virtual bool Displayed
        {
            get { return ResponseData != null && ResponseData.RespDataDisplayed == 1; }
            set
            {
                if (ResponseData != null)
                    ResponseData.RespDataDisplayed = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Shows the response's current value in the control.
        /// </summary>
        public abstract void RefreshControl();

        /// <summary>
        /// Puts the input control (and the element that shows it, when that is another one) between
        /// the label and the error label.
        /// </summary>
        protected void SetFieldControl(Control control, UIElement view = null)
        {
            FieldControl = control;
            panel.Children.Insert(1, view ?? control);
            control.IsEnabled = IsEditable;
            control.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Return && OpenDetailScreenAction != null)
                    OpenDetailScreenAction(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Writes the user's input into the response and tells the screen.
        /// </summary>
        protected void WriteValue(string value)
        {
            if (isRefreshing || ResponseData == null)
                return;
            ResponseData.RespDataValue = value ?? string.Empty;
            OnFieldChanged();
        }

        protected void OnFieldChanged()
        {
            if (FieldChangedAction != null)
                FieldChangedAction(this, new ControlEventArgs(this));
        }

        /// <summary>
        /// True when the response holds no answer.
        /// </summary>
        protected virtual bool IsEmpty()
        {
            return ResponseData == null || string.IsNullOrWhiteSpace(ResponseData.RespDataValue);
        }

        /// <summary>
        /// The message for a value of the wrong form, or null when it is right.
        /// </summary>
        protected virtual string ValidateValue(string value)
        {
            return null;
        }

        /// <summary>
        /// Checks the answer: a required entry (or a loop key, isMandatory) needs one, and a given
        /// value must have the entry's form. The message goes to ErrorLabel, shown unless isSilent.
        /// </summary>
        public bool IsValid(bool isMandatory, bool isSilent)
        {
            string error = null;
            IsValidationFailedButNOTDueRequiredField = false;
            if (IsEmpty())
            {
                if (Entry.Required || isMandatory)
                    error = "This field is required.";
            }
            else
            {
                error = ValidateValue(ResponseData != null ? ResponseData.RespDataValue : null);
                IsValidationFailedButNOTDueRequiredField = error != null;
            }
            ErrorLabel.Content = error ?? string.Empty;
            ErrorLabel.Visibility = error != null && !isSilent ? Visibility.Visible : Visibility.Collapsed;
            return error == null;
        }

        public void SetFocus()
        {
            if (FieldControl != null)
                FieldControl.Focus();
        }

        /// <summary>
        /// Re-evaluates the entry's conditions against the response's parent: the field is
        /// displayed when they are met and visible when the entry is too. Then shows the value
        /// again, which other fields may have changed.
        /// </summary>
        public virtual void UpdateControl()
        {
            if (ResponseData == null)
                return;
            ResponseDataViewModel parent = string.IsNullOrEmpty(ResponseData.RespDataParentDataID)
                ? null : ResponseManager.CurrentResponse.GetResponseObject(ResponseData.RespDataParentDataID);
            Displayed = FormUtility.IsConditionsMet(Entry.ConditionList, parent);
            Visibility = Displayed && Entry.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RefreshControl();
        }

        public virtual bool IsRememberSupported()
        {
            return Entry.IsRemRecallSupported;
        }

        /// <summary>
        /// Keeps a remembered field's remembered value (ResponseMisc) at the field's current value.
        /// </summary>
        public void SaveRecallValue()
        {
            if (IsRememberSupported() && Displayed && ResponseData != null
                && ResponseManager.RememberedResponses.ContainsKey(Entry.RemRecallKey))
            {
                ResponseManager.UpdateRememberData(new List<KeyValueData>
                {
                    new KeyValueData(Entry.RemRecallKey, ResponseData.RespDataValue, ResponseDataType.Remember, true)
                });
            }
        }

        /// <summary>
        /// For a loop key on a sheet that does not allow duplicates: the existing row with the same
        /// key value under the same parent, which is then reused; else null.
        /// </summary>
        public ResponseDataViewModel GetDuplicateResponseIfAllowed()
        {
            VMSheet sheet = ResponseManager.CurrentForm.SectionList.SelectMany(s => s.SheetList)
                .FirstOrDefault(s => s.EntryList.Any(e => e.ID == Entry.ID));
            if (ResponseData == null || (sheet != null && sheet.AllowDuplicates))
                return null;
            ResponseDataViewModel parent = string.IsNullOrEmpty(ResponseData.RespDataParentDataID)
                ? null : ResponseManager.CurrentResponse.GetResponseObject(ResponseData.RespDataParentDataID);
            return ResponseManager.CurrentResponse.GetResponseValuesForEntryKeyValue(Entry.ID, parent)
                .FirstOrDefault(r => r != ResponseData && r.RespDataValue == ResponseData.RespDataValue);
        }
    }
}
