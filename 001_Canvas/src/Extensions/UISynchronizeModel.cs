/*
 * Holds four bindable values (a request type, a task name, an image source string and a WPF
 * visibility) and raises PropertyChanged after each setter stores its value, so bound UI elements
 * refresh; a notification fires even when the new value equals the old one.
 */
using System.Windows;
using Canvas.Common.Enumeration;

namespace Canvas.Extensions
{
    public class UISynchronizeModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Not initialised, so it starts at the enum's zero value.
        /// </summary>
        private REQUEST_TYPE _taskToProcess;
       
        private string _imageSource = string.Empty;
        /// <summary>
        /// Starts Hidden, which in WPF keeps the element's layout space while not drawing it.
        /// </summary>
        private Visibility _isVisible = Visibility.Hidden;
        private string _taskName = "";

        /// <summary>
        /// Task to process.
        /// </summary>
        public REQUEST_TYPE TaskToProcess
        {
            get { return _taskToProcess; }
            // The string passed must match the property name exactly, or bindings to it will not
            // update.
            set { _taskToProcess = value; OnPropertyChanged("TaskToProcess"); }
        }

        /// <summary>
        /// Name of the task.
        /// </summary>
        public string TaskName
        {
            get { return _taskName; }
            set { _taskName = value; OnPropertyChanged("TaskName"); }
        }

        /// <summary>
        /// Source of the image to show.
        /// </summary>
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; OnPropertyChanged("ImageSource"); }
        }

        /// <summary>
        /// Is the image visible.
        /// </summary>
        public Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged("IsVisible"); }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (null != PropertyChanged)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
