using IAStorUI.Model;
using System.Windows;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for VolumeInformation.xaml
    /// </summary>
    public partial class VolumeInformation : IPageViewModel
    {
        #region Constructor

        public VolumeInformation(WindowViewModel model)
        {
            // The model is kept here and only becomes the DataContext on Loaded, not in the
            // constructor.
            Model = model;
            InitializeComponent();

            // Set the flow direction of the panel depending on the selected culture.
            FlowDirection = WindowViewModel.FlowDirection;
        }

        #endregion Constructor

        #region View Model Methods

        /// <summary>
        /// The method that is executed when the page is loaded.
        /// </summary>
        public void Activate()
        {
        }

        /// <summary>
        /// The method that is executed when leaving the page.
        /// </summary>
        public void Deactivate()
        {
        }

        /// <summary>
        /// Opens the Flyout which contains all the actions of a Volume.
        /// </summary>
        /// <param name="sender">The object invoking the method.</param>
        /// <param name="e">The event arguments.</param>
        private void OpenFlyout(object sender, RoutedEventArgs e)
        {
            // Open the Flyout.
            VolumeActionFlyout.IsOpen = true;
        }

        #endregion View Model Methods

        #region Events

        /// <summary>
        /// Occurs when the Page is loaded.
        /// </summary>
        /// <param name="sender">The object that invokes the metod.</param>
        /// <param name="e">The event arguments.</param>
        private void VolumeInformation_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loads the Model in the Page.
            DataContext = Model;
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// This starts as false because it has no initializer.
        /// </summary>
        public bool IsActivated { get; set; }

        /// <summary>
        /// This is assigned as the DataContext when the page loads, so bindings resolve against the
        /// window model.
        /// </summary>
        public WindowViewModel Model { get; }

        /// <summary>
        /// This is visible only through the interface, and it identifies this page as Page.Volume.
        /// </summary>
        Page IPageViewModel.Name => Page.Volume;

        #endregion Properties
    }
}
