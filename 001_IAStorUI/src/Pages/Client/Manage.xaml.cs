namespace IAStorUI.Pages.Client
{
    using System.Windows;
    using Actions;
    using IAStorViewModel;
    using IAStorViewModel.DataViewModels;
    using IAStorViewModel.PageViewModels;
    using Pages.Common;
    using L10N;

    /// <summary>
    /// Interaction logic for Manage.xaml
    /// </summary>
    public partial class Manage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Manage"/> class.
        /// </summary>
        public Manage()
        {
            PageSource = @"../Pages/Client/Manage.xaml";
            Title = IAStorUI.U_11_5_4;
            InfoTipString = IAStorUI.U_1_0_169;
            KeyName = "Manage";
            InitializeComponent();
        }

        /// <summary>
        /// BasePage Events - Page Loaded
        /// </summary> 
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Route Event Arguments</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model comes from the data context and is initialized on every load, not
            // once at construction.
            BaseViewModel baseViewModel = this.DataContext as BaseViewModel;

            // A data context of another type, or none at all, is skipped without error.
            if (baseViewModel != null)
            {
                baseViewModel.InitializeViewModel();
            }
        }

        /// <summary>The item chosen in the tree becomes the one whose details show.</summary>
        private void ManageTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MngPageViewModel viewModel = this.DataContext as MngPageViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedItem = e.NewValue as BaseDataViewModel;
            }
        }

        // The details' buttons carry the console's row of the item (UIHelper's), which the actions take.
        private void EnableWriteCache_Click(object sender, RoutedEventArgs e)
        {
            ArrayActions.EnableDiskDataCache(sender);
        }

        private void DisableWriteCache_Click(object sender, RoutedEventArgs e)
        {
            ArrayActions.DisableDiskDataCache(sender);
        }

        private void AddDisk_Click(object sender, RoutedEventArgs e)
        {
            ArrayActions.AddDisk(sender);
        }

        private void CreateAnotherVolume_Click(object sender, RoutedEventArgs e)
        {
            ArrayActions.CreateAnotherVolume(sender);
        }

        private void MarkAsSpare_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.MarkDiskAsSpare(sender);
        }

        private void ResetToAvailable_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.ResetDiskToAvailable(sender);
        }

        private void Locate_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.ActivatePort(sender);
        }
    }
}
