namespace IAStorUI.Pages.Dialogs
{
    using System.Windows;
    using IAStorUtil;
    using IAStorUtil.StorageAction;
    using IAStorUIHelper;

    /// <summary>
    /// This class will allow us to use an SSD as a Cache Device
    /// </summary>
    public partial class NvcacheAssociateSimple : BasePopup
    {
        /// <summary>
        /// Table supplied by the caller; it becomes the DataContext, so the XAML bindings read from
        /// it.
        /// </summary>
        private UINvcacheTable nvc;
        private string helpLink = "AccelerateFlashMemoryEnable";

        /// <summary>
        /// Initializes a new instance of the NvcacheAssociateSimple class
        /// </summary>
        /// <param name="cacheTable">nv cache table</param>
        public NvcacheAssociateSimple(UINvcacheTable cacheTable)
        {
            // Store the table before InitializeDialog runs, because that method assigns it as the
            // DataContext right after the components load.
            this.nvc = cacheTable;
            this.InitializeDialog();
        }

        #region private funcs

        /// <summary>
        /// Initialize Dialog's Controls
        /// </summary>
        private void InitializeDialog()
        {
            // Builds the XAML tree. The DataContext is set afterwards, so bindings resolve against
            // the table once it is assigned.
            InitializeComponent();
            this.DataContext = this.nvc;
        }

        /// <summary>
        /// Handles the click event on the help button
        /// </summary>
        /// <param name="sender">The help button that was clicked.</param>
        /// <param name="e">The routed event data</param>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic named by helpLink, which is fixed for this dialog.
            MainWindow.LaunchHelp(this.helpLink);
        }

        /// <summary>
        /// Click function for Accelerate button.
        /// </summary>
        /// <param name="sender">The button that was clicked.</param>
        /// <param name="e">The routed event data</param>
        private void Associate_Click(object sender, RoutedEventArgs e)
        {
            // A new action with default settings. No cache disk or size is set here, so the choice
            // is left to CreateCacheVolume and the action's defaults.
            if (!UINvcacheTable.CreateCacheVolume(new NVCacheAction()))
            {
                // On failure, show the generic failure message. The dialog still closes below
                // either way.
                IAStorUI.Actions.FailedAction.FailedActionMessage(null);
            }
            // Closes whether or not creation succeeded, so the user is never left in the dialog
            // after a failed attempt.
            this.Close();
        }

        #endregion private funcs
    }
}
