namespace Canvas.Common
{
    using System.ComponentModel;

    /// <summary>
    /// Base of the view models that tell bound controls of changed properties.
    /// </summary>
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
