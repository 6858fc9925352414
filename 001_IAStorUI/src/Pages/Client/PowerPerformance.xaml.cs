namespace IAStorUI.Pages.Client
{
    using System.Windows;
    using IAStorViewModel;
    using L10N;
    using Pages.Common;

    /// <summary>
    /// Performance Page
    /// </summary>
    public partial class PowerPerformance
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerPerformance"/> class.
        /// </summary>
        public PowerPerformance()
        {
            PageSource = @"../Pages/Client/PowerPerformance.xaml";
            Title = IAStorUI.U_12_0_200;
            InfoTipString = IAStorUI.U_12_0_201;
            KeyName = "PowerPerformance";
            InitializeComponent();
        }

        /// <summary>
        /// BasePage Events - Page Loaded
        /// </summary> 
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Route Event Arguments</param>
        private void PowerPerformancePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern as the Manage page: the view model is initialized each time the page
            // loads.
            BaseViewModel baseViewModel = this.DataContext as BaseViewModel;

            // Initialization is skipped when the data context is not a BaseViewModel.
            if (baseViewModel != null)
            {
                baseViewModel.InitializeViewModel();
            }
        }
    }
}
