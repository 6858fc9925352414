namespace IAStorUI.Pages.Client
{
    using System.Windows;
    using IAStorViewModel;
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
    }
}
