namespace IAStorUI.Pages.Client
{
    using System.ComponentModel;
    using System.Windows;
    using Pages.Dialogs.CreateWizardTool;
    using IAStorViewModel;
    using L10N;
    using IAStorUtil;
    using IAStorViewModel.DialogViewModels;

    /// <summary>
    /// Interaction logic for Create.xaml
    /// </summary>
    public partial class Create
    {
        /// <summary>
        /// Action to launch the window.
        /// </summary>
        private MenuRelayCommand mCreateCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="Create"/> class.
        /// </summary>
        public Create()
        {
            // A null source means this page is never navigated to; its menu entry opens the wizard
            // window through MenuClickCmd instead.
            PageSource = null;
            Title = IAStorUI.U_1_0_531;
            InfoTipString = IAStorUI.U_1_0_365;
            KeyName = "Create";
            InitializeComponent();
        }

        /// <summary>
        /// Gets the command to execute when the menu entry is clicked.
        /// </summary>
        /// <returns>command for this menu entry</returns>
        public override MenuRelayCommand MenuClickCmd
        {
            get { return CreateCommand; }
        }

        /// <summary>
        /// Gets CreateCommand.
        /// </summary>
        public MenuRelayCommand CreateCommand
        {
            // Created lazily once and cached, so every binding sees the same command instance.
            get { return mCreateCommand ?? (mCreateCommand = new MenuRelayCommand(LaunchWizard, CanCreate)); }
        }

        /// <summary>
        /// Launch the Create Wizard Windows.
        /// </summary>
        /// <param name="parameter">Command Parameter Binded</param>
        public void LaunchWizard(object parameter)
        {
            // With no controllers there is nothing to create a volume on, so the click does
            // nothing.
            if (SystemDataViewModel.Controllers != null)
            {
                // Only launch the wizard if it is not already open
                if (!IAStorUtil.WindowsHelpers.FindWindowAndSetToForeground(IAStorUI.U_1_0_168))
                {
                    // Each launch gets a fresh view model, so no wizard state carries over between
                    // openings.
                    CreateWizardViewModel createDataViewModel = new CreateWizardViewModel();
                    createDataViewModel.PropertyChanged += CreateDataViewModel_PropertyChanged;

                    // Launch Create Wizard
                    CreateWizard createWizard = new CreateWizard { Owner = Application.Current.MainWindow, DataContext = createDataViewModel };
                    // Modal; blocks this call until the wizard closes, and the owner keeps it
                    // above the main window.
                    createWizard.ShowDialog();
                }
            }
        }

        private void CreateDataViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The wizard's create has been sent: the user is told how it went.
            CreateWizardViewModel data = sender as CreateWizardViewModel;
            if (data != null && e.PropertyName == "VolumeCreated")
            {
                Actions.CreateActions.ShowResult(data.VolumeCreated == true, data.CreateVolumeData.ProposedArray);
            }
        }

        /// <summary>
        /// Can Execute Action for Create Command.
        /// </summary>
        /// <param name="parameter">Command Parameter Binded</param>
        /// <returns>True if menu can be clicked.</returns>
        public virtual bool CanCreate(object parameter)
        {
            // Besides answering CanExecute, this also hides the menu entry whenever volume
            // creation is not possible, so visibility follows each re-query of the command.
            bool create = SystemDataViewModel.CanCreateVolume;
            MenuVisible = create;
            return create;
        }
    }
}
