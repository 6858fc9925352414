/*
 * Implements a navigation page that shows the volume-creation confirmation bound to the shared
 * WindowViewModel. On load it becomes the page's DataContext and the breadcrumb is refreshed.
 * Leaving the page, or the handler wired from the XAML, clears every selected item in the helper
 * view model.
 */
using IAStorUI.Helpers;
using IAStorUI.Pages.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI.Pages.Views
{
    public partial class ConfirmVolumeCreation : System.Windows.Controls.Page, IPageViewModel
    {
        #region Constructors

        public ConfirmVolumeCreation(WindowViewModel model)
        {
            Model = model;
            InitializeComponent();

            // Takes the layout direction from the static WindowViewModel setting, after the XAML
            // has been loaded.
            FlowDirection = WindowViewModel.FlowDirection;
        }

        #endregion

        #region Interface-based Methods

        public void Activate()
        {
        }

        public void Deactivate()
        {
            // Dispatcher.Invoke runs the clearing on the UI thread and waits for it, so the
            // selection is empty by the time Deactivate returns.
            Application.Current.Dispatcher.Invoke(Model.SystemData.HelperViewModel.CleanAllSelectedItems);
        }

        #endregion

        #region Event-related methods

        private void ConfirmVolumeCreation_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The DataContext is set on Loaded, not in the constructor, so bindings resolve only
            // once the page is shown.
            DataContext = Model;
            Application.Current.Dispatcher.Invoke(Model.SystemData.UpdateBreadCrumb);
        }

        private void CleanAllSelectedItems(object sender, RoutedEventArgs e)
        {
            Model.SystemData.HelperViewModel.CleanAllSelectedItems();
        }

        #endregion

        #region Properties + Fields

        /// <inheritdoc />
        public WindowViewModel Model { get; }

        /// <inheritdoc />
        public bool SupportsGlobalNavigation => false;

        /// <inheritdoc />
        public bool IsActivated { get; set; }

        /// <inheritdoc />
        IAStorUI.Helpers.Page IPageViewModel.Name => IAStorUI.Helpers.Page.ConfirmCreateVolume;

        #endregion
    }
}
