using System.Windows;
using System.Windows.Controls;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.PageViewModels;

namespace IAStorUI.Pages.Server
{
    /// <summary>
    /// The server's home page: its volumes and the disks they sit on. The item the user chooses in
    /// either view goes to <see cref="HomePageViewModel.ChooseItem"/>, which marks the items related
    /// to it.
    /// </summary>
    public partial class Home
    {
        public Home()
        {
            Title = L10N.IAStorUI.HOME_TITLE;
            InfoTipString = L10N.IAStorUI.HOME_INFOTIP;
            KeyName = "Home";
            InitializeComponent();
        }

        /// <summary>A volume, or an array, chosen in the volumes' view; a selection only cleared is no choice.</summary>
        private void Volume_Chosen(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                choose(e.AddedItems[0]);
            }
        }

        /// <summary>A disk, or a controller, chosen in the disks' view.</summary>
        private void Disk_Chosen(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                choose(e.NewValue);
            }
        }

        private void choose(object item)
        {
            var viewModel = DataContext as HomePageViewModel;
            if (viewModel != null)
            {
                viewModel.ChooseItem(item as BaseDataViewModel);
            }
        }
    }
}
