using System.ComponentModel;

namespace NotificationsView.Utilities.Mvvm
{
    /// <summary>
    /// A base for objects that notify the view of their property changes
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property's value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property
        /// </summary>
        /// <param name="propertyName">the name of the property that changed</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
