using System.ComponentModel;
using System.Windows.Controls;
using IAStorViewModel;

namespace IntelVisualDesign
{
    /// <summary>
    /// The base of the console's pages: how the menu shows a page (title, tip, key, visibility,
    /// highlight, click) and whether the page may be left.
    /// </summary>
    public class BaseUIPage : Page, INotifyPropertyChanged
    {
        private bool mMenuVisible = true;
        private bool mIsCurrent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Where the page's view is, for hosts that navigate to it; null when it is not navigated to.</summary>
        public string PageSource { get; set; }

        /// <summary>The tip that the menu shows for the page.</summary>
        public string InfoTipString { get; set; }

        /// <summary>The name by which the page is chosen.</summary>
        public string KeyName { get; set; }

        public bool MenuVisible
        {
            get { return mMenuVisible; }
            set
            {
                if (mMenuVisible != value)
                {
                    mMenuVisible = value;
                    OnPropertyChanged("MenuVisible");
                }
            }
        }

        /// <summary>The page is the one shown, and its menu entry is highlighted.</summary>
        public bool IsCurrent
        {
            get { return mIsCurrent; }
            set
            {
                if (mIsCurrent != value)
                {
                    mIsCurrent = value;
                    OnPropertyChanged("IsCurrent");
                }
            }
        }

        /// <summary>What a click on the page's menu entry does besides choosing the page; null for nothing.</summary>
        public virtual MenuRelayCommand MenuClickCmd
        {
            get { return null; }
        }

        /// <summary>False while the page holds changes that leaving it would lose.</summary>
        public virtual bool CanChangePage()
        {
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
