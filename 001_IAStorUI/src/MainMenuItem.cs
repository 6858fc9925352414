namespace IAStorUI
{
    #region Using Directives

    using System.ComponentModel;
    using System.Windows;
    using IntelVisualDesign;

    #endregion Using Directives

    /// <summary>
    /// Defines the behavior of a Top Level Navigation Bar Menu Item for this application
    /// </summary>
    public class MainMenuItem : BaseMenuItem
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="MainMenuItem"/> class.
        /// </summary>
        public MainMenuItem()
        {
            //Links the private TheHelper property TheHelper_PropertyChanged event;
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Subscribes to the shared helper, which keeps each menu item referenced and
                // receiving updates for the life of the helper.
                IAStorUIHelper.UIHelper.TheHelper.PropertyChanged += new PropertyChangedEventHandler(TheHelper_PropertyChanged);
            }
        }

        #region Properties (2)

        /// <summary>
        /// creates the MenuVisible common property
        /// </summary>
        /// <value>Whether or not the menu is visible</value>
        public override bool MenuVisible
        {
            get
            {
                // clear the menu before we start
                bool showMenu = false;

                // In the designer every item reports hidden.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    //Set menuvisibility for on Create and Accelerate, otherwise set to true
                    switch (ShowMenu)
                    {
                        // Any ShowMenu value not handled below leaves the item hidden.
                        case MenuVisibilityType.True:
                            showMenu = true;
                            break;
                        case MenuVisibilityType.Create:
                            // Only check CanCreateVolume if this menu item is for creating volumes (Vs. Menage/Accelerate)
                            if (IAStorUIHelper.UIHelper.TheHelper.CanCreateVolume)
                            {
                                showMenu = true;
                            }
                            break;
                        case MenuVisibilityType.Accelerate:
                            // Only check CanAccelerate if this menu item is for creating performance caching (Vs. Menage/Create)
                            if (IAStorUIHelper.UIHelper.TheHelper.CanSupportNVCaching)
                            {
                                showMenu = true;
                            }
                            break;
                    }
                }
                return showMenu;
            }
        }

        /// <summary>
        /// creates the ShowMenu type
        /// </summary>
        /// <value>show menu type</value>
        public MenuVisibilityType ShowMenu { get; set; }

        #endregion Properties

        #endregion Constructors

        #region Methods (1)

        // Private Methods (1) 

        private void TheHelper_PropertyChanged(object sender,
                                               PropertyChangedEventArgs e)
        {
            // If a property shows up here that effects MenuVisible, then cause MenuVisible to
            // change
            switch (e.PropertyName)
            {
                case "CanCreateVolume":
                case "CanSupportNVCaching":
                    // Visibility is computed on each read, so raising the notification is enough
                    // to make bindings fetch the new value.
                    OnPropertyChanged("MenuVisible");
                    break;
                default:
                    break;
            }
        }

        #endregion Methods
    }
}
