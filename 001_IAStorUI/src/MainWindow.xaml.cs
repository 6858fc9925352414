using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IAStorUI.Actions;
using IAStorUI.Pages.Client;
using IAStorUI.Pages.Common;

using IAStorUI.Pages.Server;

using IAStorUtil;
using IAStorUtil.DebugLogs;
using IAStorUtil.Preferences;
using IAStorViewModel;
using IAStorViewModel.PageViewModels;
using IAStorViewModel.PageViewModels.Ngsa;
using IAStorViewModel.StorageActionHelper;
using IAStorViewModel.DataViewModels;
using IAStorUI.L10N;
using IntelVisualDesign;
using IAStorUtil.Remoting;
using UIHelper = IAStorUIHelper.UIHelper;
using Status = IAStorUI.Pages.Status;
using Accelerate = IAStorUI.Pages.Accelerate;
using Preferences = IAStorUI.Pages.Preferences;

namespace IAStorUI
{
    public partial class MainWindow : BaseWindow, INotifyPropertyChanged
    {
        
        private const string MainWindowPreferenceFile = "MainWindowSettings.xml";

        private BasePage mCurrentPage = null;

        public Collection<BasePage> Pages { get; private set; }

        public bool IsServerPlatform { get; private set; }

        #region Constructors

        public MainWindow(bool serverPlatform) : base(serverPlatform)
        {
            IsServerPlatform = serverPlatform;

            if (!UIHelper.Init())
            {
                throw new CoreException();
            }

            Helper = UIHelper.TheHelper;

            // The dispatcher is passed so the view models can work with the UI thread. A failure
            // aborts construction with CoreException, just as a UIHelper failure does.
            if (!SystemDataViewModel.Init(this.Dispatcher))
            {
                DebugLog.LogEvent("Failed to initialize ViewModels");
                throw new CoreException();
            }

            SystemDataViewModel = SystemDataViewModel.SystemDataVMInstance;

            Pages = new Collection<BasePage>();

            // Create Dialog Service class and pass to Service Locator
            var dialogService = new DialogService();
            ServiceLocator.Add<IDialogService>(dialogService);
            // The subscription is made before InitializeComponent, so page requests from the
            // dialog service are handled from the start.
            dialogService.PropertyChanged += DialogService_PropertyChanged;

            InitializeComponent();

            // These gestures live on static commands, so clearing them affects every window in the
            // process. It stops keyboard back/forward from moving the frame away from the page
            // chosen through the menu.
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
        }
        #endregion // Constructors

        #region Event Handlers
        /// <summary>
        /// Sets the title and window placement and fills the page menu.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsServerPlatform)
            {
                this.Title = string.Format(CultureInfo.CurrentCulture, IAStorUI.L10N.IAStorUI.U_1_0_1);
                // The localized title string doubles as the key for the placement stored in
                // MainWindowPreferenceFile.
                WindowPlacementSettings.SetWinPlacement(IAStorUI.L10N.IAStorUI.U_1_0_1, MainWindowPreferenceFile);
            }
            else
            {
                this.Title = string.Format(CultureInfo.CurrentCulture, IAStorUI.L10N.IAStorUI.U_11_5_1);
                WindowPlacementSettings.SetWinPlacement(IAStorUI.L10N.IAStorUI.U_11_5_1, MainWindowPreferenceFile);
            }

            AddPagesToCollection();
            if (Pages.Count > 0)
            {
                // The first page added becomes the start page: Home on server, Status otherwise.
                CurrentPage = Pages[0];
            }

            // Pages is a plain Collection that raises no change notifications. The DataContext
            // must be set after the pages are added so the menu binding sees the full list.
            DataContext = this;

            ServiceLocator.Dequeue<IDialogService>();
        }

        private void PageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pageVM = sender as BasePageViewModel;
            if (pageVM != null)
            {
                // Property names act as commands from the page view models. Any other name is
                // ignored.
                switch (e.PropertyName)
                {
                    case "ChangePage":
                        ChangePage(pageVM.ProposedPage);
                        break;
                    case "SystemRescan":
                        PerformSystemRescan();
                        break;
                    case "Refresh":
                        // Refresh reloads the frame content and then returns keyboard focus to it.
                        PageContentFrame.Refresh();
                        PageContentFrame.Focus();
                        break;
                }
             }
        }

        private void DialogService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dialogService = sender as DialogService;
            if (dialogService != null)
            {
                if (e.PropertyName == "ChangePage")
                {
                    ChangePage(dialogService.ProposedPage);
                }
            }
        }
        /// <summary>
        /// Adds list of pages for Menu
        /// </summary>
        private void AddPagesToCollection()
        {
            if (IsServerPlatform)
            {
                var serverHome = new Home();
                var serverHomeVm = new HomePageViewModel();
                serverHomeVm.PropertyChanged += PageViewModel_PropertyChanged;
                serverHome.DataContext = serverHomeVm;
                AddPage(serverHome);
            }
            else
            { 
                var clientStatus = new Status();
                var statusVm = new StatusPageViewModel();
                statusVm.PropertyChanged += PageViewModel_PropertyChanged;
                clientStatus.DataContext = statusVm;
                AddPage(clientStatus);

                var clientCreate = new Create();
                // Create gets no view model here, so it cannot request page changes through
                // PageViewModel_PropertyChanged.
                AddPage(clientCreate);

                var clientManage = new Manage();
                var manageVm = new MngPageViewModel();
                manageVm.PropertyChanged += PageViewModel_PropertyChanged;
                clientManage.DataContext = manageVm;
                AddPage(clientManage);

                // The Ngsa page exists only when the system view model provides one. Its menu
                // visibility follows ShowNgsaOptionInMenu, and later changes arrive through the
                // subscription below.
                if (SystemDataViewModel?.Ngsa != null)
                {
                    var ngsa = new NgsaPage();
                    var ngsaVm = SystemDataViewModel.Ngsa;
                    ngsaVm.PropertyChanged += PageViewModel_PropertyChanged;
                    ngsa.DataContext = ngsaVm;
                    ngsa.MenuVisible = SystemDataViewModel.ShowNgsaOptionInMenu;
                    SystemDataViewModel.PropertyChanged += ngsa.PropertyChanged;
                    AddPage(ngsa);
                }

                var clientAccelerate = new Accelerate();
                var accelerateVm = new AcceleratePageViewModel();
                accelerateVm.PropertyChanged += PageViewModel_PropertyChanged;
                clientAccelerate.DataContext = accelerateVm;
                // The entry shows while the system offers a cache. This subscription comes before
                // the cache page's, which moves to Status when it finds the entry hidden.
                clientAccelerate.MenuVisible = Helper.CanAccelerate;
                Helper.PropertyChanged += (sender, e) => clientAccelerate.MenuVisible = Helper.CanAccelerate;
                AddPage(clientAccelerate);
            }

            var preferences = new Preferences();
            var preferencesVm = new PreferencesPageViewModel();
            preferencesVm.PropertyChanged += PageViewModel_PropertyChanged;
            preferences.DataContext = preferencesVm;
            AddPage(preferences);

            var help = new Help();
            AddPage(help);
        }

        private void AddPage(BasePage page)
        {
            MenuRelayCommand command = page.MenuClickCmd;
            if (command != null)
            {
                // Asking the command whether it can run sets the entry's visibility (Create), so
                // it is asked now and again each time the storage system changes.
                command.CanExecuteChanged += (sender, e) => command.CanExecute(null);
                command.CanExecute(null);
            }
            Pages.Add(page);
        }

        /// <summary>
        /// If the key name is not the currently selected page, it changes page.
        /// </summary>
        /// <param name="name">key name.</param>
        private void SelectPage(string name)
        {
            foreach (var page in Pages)
            {
                // The comparison is case-sensitive. An unknown name selects nothing, and the loop
                // does not stop at the first match.
                if (name.Equals(page.KeyName))
                {
                    SelectPage(page);
                }
            }
        }

        /// <summary>
        /// Determine if the current page can change
        /// </summary>
        /// <returns>true or false</returns>
        private bool canChangePage()
        {
            // if nothing has changed on the current page, then we can go to the new page 
            if ((CurrentPage != null) && CurrentPage.CanChangePage() == false)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Sets the selstion in the the pane
        /// </summary>
        private void setContextSelection()
        {
            // Pages whose DataContext is not a BasePageViewModel, such as Create and Help, have no
            // selection state and are skipped.
            var vm = PreviousPage.DataContext as BasePageViewModel;
            if (vm != null)
            {
                vm.IsSelected = false;
            }

            vm = CurrentPage.DataContext as BasePageViewModel;
            if (vm != null)
            {
                vm.IsSelected = true;
            }
        }

        /// <summary>
        /// window closed event handler
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            RemoveHighContrastCheck();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is refused while a storage action runs. The user gets no prompt and the
            // window simply stays open.
            if (ActionHelper.ActionInProgress == true)
            {
                e.Cancel = true;
                return;
            }

            // Save values of Window placement
            if (canChangePage())
            {
                ServiceConnection.Close();
                DebugLog.Exit();

                if (IsServerPlatform)
                {
                    // The key must match the one used in MainWindow_Loaded, or the saved placement
                    // is never read back.
                    WindowPlacementSettings.GetWinPlacement(IAStorUI.L10N.IAStorUI.U_1_0_1, MainWindowPreferenceFile);
                }
                else
                {
                    WindowPlacementSettings.GetWinPlacement(IAStorUI.L10N.IAStorUI.U_11_5_1, MainWindowPreferenceFile);
                }
            }
            else
            {
                if (e != null)
                    e.Cancel = true;
            }

        }
        private void F1Key_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // An F1 press always clears the submenu context. It switches pages when the command
            // carries a non-empty string key, and shows the help otherwise.
            SubmenuItem = null;
            string parameter = e.Parameter as string;
            if (!string.IsNullOrEmpty(parameter))
            {
                SelectPage(parameter);
            }
            else
            {
                HelpMediator.Launch(null);
            }
        }
        #endregion // Event Handlers

        #region Properties

        public BasePage CurrentPage 
        {
            get
            {
                return mCurrentPage;
            }
            set
            {
                mCurrentPage = value;
                // Help is never flagged current, because selecting it only launches help and
                // leaves the shown page unchanged.
                if(mCurrentPage != null && mCurrentPage.IsCurrent == false && !(mCurrentPage is Help))
                {
                    mCurrentPage.IsCurrent = true;
                }
                OnPropertyChanged("CurrentPage");
            }
        }
        public BasePage PreviousPage { get; set; }

        /// <summary>
        /// Submenu item information if a user starts a subpage from another per.
        /// It is preferable if the user backtracks from part of the previous page.
        /// </summary>
        public string SubmenuItem { get; set; }

        /// <summary>
        /// Gets UI Helper functions            
        /// </summary>
        public UIHelper Helper { get; private set; }

        public SystemDataViewModel SystemDataViewModel { get; private set; }

        #endregion // Properties

        #region INotifyProperty implementation

        /// <summary>
        /// Generic event for INotify classes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property value is changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Change current page
        /// </summary>
        public void ChangePage(string page)
        {
            // A null page name is ignored.
            if (page != null)
            {
                SelectPage(page);
            }
        }

        /// <summary>
        /// Select the page and make it to the current page 
        /// </summary>
        /// <param name="selectedPage">the page.</param>
        public void SelectPage(BasePage selectedPage)
        {
            foreach (var page in Pages)
            {
                if (page != null)
                {
                    if (selectedPage == page)
                    {
                        // remove the highlight from the menu
                        page.IsCurrent = false;

                        // The selected page's highlight has already been cleared, even if the
                        // current page refuses the change.
                        if (canChangePage())
                        {
                            // Help keeps CurrentPage and PreviousPage unchanged, so going back
                            // afterwards still returns to the page before the last real switch.
                            if (selectedPage.KeyName == "Help")
                            {
                                HelpMediator.Launch(null);

                            }
                            else if (selectedPage.MenuClickCmd != null)
                            {
                                // A page with a menu command (Create opens its wizard) is not
                                // shown either: the current page stays. The command runs only
                                // while it can.
                                if (selectedPage.MenuClickCmd.CanExecute(null))
                                {
                                    selectedPage.MenuClickCmd.Execute(null);
                                }
                            }
                            else
                            {
                                // Set values of Previous and Current.
                                PreviousPage = CurrentPage;

                                // make the new item the current
                                CurrentPage.IsCurrent = false;
                                // The setter marks the new page as current again (unless it is
                                // Help). So the menu highlight ends up on the selected page after
                                // both pages were cleared above.
                                CurrentPage = selectedPage;

                                // set selection on pane
                                setContextSelection();

                                //Set beginning focus to "content" panel.
                                PageContentFrame.Focus();
                            }
                        }
                    }
                }
            }
        }

        public static void PerformSystemRescan()
        {
            SystemActions.SystemRescan();
        }

        /// <summary>
        /// Go back to previous page.
        /// </summary>
        public void GoBackToPreviousPage()
        {
            if (PreviousPage != null)
            {
                // This goes through SelectPage, so the same leave check applies. PreviousPage then
                // becomes the page just left, so repeated calls toggle between two pages.
                SelectPage(PreviousPage);
            }
        }
        #endregion // INotifyProperty implementation



    }
}
