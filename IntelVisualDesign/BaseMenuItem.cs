using System.ComponentModel;

namespace IntelVisualDesign
{
    /// <summary>An entry of a page's submenu: what it is called, the page it shows, and when it shows.</summary>
    public class BaseMenuItem : INotifyPropertyChanged
    {
        private bool mIsCurrent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The name by which the entry is found.</summary>
        public string Name { get; set; }

        /// <summary>The text of the entry.</summary>
        public string Title { get; set; }

        /// <summary>The page that the entry shows.</summary>
        public string PageSource { get; set; }

        public bool IsCurrent
        {
            get { return mIsCurrent; }
            set
            {
                mIsCurrent = value;
                OnPropertyChanged("IsCurrent");
            }
        }

        public virtual bool MenuVisible
        {
            get { return true; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Title ?? Name;
        }
    }
}
