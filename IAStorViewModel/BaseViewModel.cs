using System.ComponentModel;

namespace IAStorViewModel
{
    /// <summary>The base of the console's view models.</summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Readies the view model as its view loads; false when it cannot be shown.</summary>
        public virtual bool InitializeViewModel()
        {
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
