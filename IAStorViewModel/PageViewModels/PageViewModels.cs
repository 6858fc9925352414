namespace IAStorViewModel.PageViewModels
{
    /// <summary>
    /// The view model of a page of the console's window. It asks the window for a page change, a
    /// rescan or a refresh by the notifications "ChangePage", "SystemRescan" and "Refresh".
    /// </summary>
    public class BasePageViewModel : BaseViewModel
    {
        private bool mIsSelected;
        private MenuRelayCommand mRescanCommand;

        /// <summary>The key of the page last asked for.</summary>
        public string ProposedPage { get; private set; }

        /// <summary>The page is the one shown.</summary>
        public bool IsSelected
        {
            get { return mIsSelected; }
            set
            {
                if (mIsSelected != value)
                {
                    mIsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>The storage system that the page shows.</summary>
        public SystemDataViewModel SystemData
        {
            get { return SystemDataViewModel.SystemDataVMInstance; }
        }

        /// <summary>Asks for the service to look for changed hardware.</summary>
        public MenuRelayCommand RescanCommand
        {
            get { return mRescanCommand ?? (mRescanCommand = new MenuRelayCommand(p => SystemRescan(), null)); }
        }

        public void ChangePage(string page)
        {
            ProposedPage = page;
            OnPropertyChanged("ChangePage");
        }

        public void SystemRescan()
        {
            OnPropertyChanged("SystemRescan");
        }

        public void Refresh()
        {
            OnPropertyChanged("Refresh");
        }
    }

    public class StatusPageViewModel : BasePageViewModel
    {
    }

    public class AcceleratePageViewModel : BasePageViewModel
    {
    }

    public class PreferencesPageViewModel : BasePageViewModel
    {
    }
}
