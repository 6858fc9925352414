namespace IAStorUI.Pages.Dialogs
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using IAStorUI.Actions;
    using IAStorUIHelper;
    using IntelVisualDesign;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for ResetSsdToAvailable.xaml
    /// </summary>
    public partial class ResetSsdToAvailable : BasePopup
    {
        #region Fields (1)

        private const string helpLink = "AccelerateResetCacheAvailable";

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetSsdToAvailable"/> class.
        /// </summary>
        public ResetSsdToAvailable()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets a value indicating whether this instance has simple data.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has simple data; otherwise, <c>false</c>.
        /// </value>
        public bool HasSimpleData
        {
            get
            {
                // Only the first cache entry is considered; true only when it exists and has a
                // data volume.
                return Helper != null && Helper.Nvcs != null &&
                       Helper.Nvcs.Count > 0 &&
                       Helper.Nvcs[0].CacheDataVolume != null;
            }
        }

        #endregion Properties

        #region Methods (3)

        // Private Methods (3)

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.LaunchHelp(helpLink);
        }

        private void ResetSSDButton_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the first cache entry only; with none present the dialog just closes.
            UINvcacheTable nvac = ((Helper != null && Helper.Nvcs != null && Helper.Nvcs.Count > 0) ? Helper.Nvcs[0] : null);
            if (nvac != null)
            {
                if (nvac.ResetCacheDiskToAvailableAction() == false)
                {
                    FailedAction.FailedActionMessage();
                }
            }

            // Closes whether or not the reset ran or succeeded; a failure is reported through its
            // own message first.
            Close();
        }

        #endregion Methods
    }
}
