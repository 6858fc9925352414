namespace IAStorUI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;

    /// <summary>
    /// Represents the submenus that are attached to the main menu items.
    /// </summary>
    public class SubmenuItem : IntelVisualDesign.BaseMenuItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SubmenuItem"/> class.
        /// </summary>
        public SubmenuItem()
        {
            // In the designer the item never subscribes to the helper, so the runtime helper is
            // not touched at design time.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                IAStorUIHelper.UIHelper.TheHelper.PropertyChanged += new PropertyChangedEventHandler(TheHelper_PropertyChanged);
            }
        }

        /// <summary>
        /// Gets or sets the type of submenu to display.
        /// </summary>
        /// <value>The type of submenu to display.</value>
        public SubmenuVisibilityType ShowMenu { get; set; }

        /// <summary>
        /// Gets a value indicating whether the menu item is visible.
        /// </summary>
        /// <value><c>true</c> if this instance menu is visible; otherwise, <c>false</c>.</value>
        public override bool MenuVisible
        {
            get
            {
                // Starts hidden, so False and any ShowMenu value the switch does not list leave
                // the item invisible.
                bool visible = false;

                // At design time every submenu reports itself hidden.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    // Setting ShowMenu raises no notification; this getter is re-read only when
                    // the helper reports one of the capability changes below.
                    switch (this.ShowMenu)
                    {
                        case SubmenuVisibilityType.False:
                            //explicitly hide menu item
                            break;

                        case SubmenuVisibilityType.True:
                            //always show menu item
                            visible = true;
                            break;

                        case SubmenuVisibilityType.Email:
                            //show menu item based upon the capability of changing email settings
                            if (IAStorUIHelper.UIHelper.TheHelper.CanChangeEmailSettings)
                            { 
                                visible = true;
                            }
                            break;

                        case SubmenuVisibilityType.AccelerateNVCache:
                            //show menu item based upon whether the platform supports NVCaching
                            if (IAStorUIHelper.UIHelper.TheHelper.CanSupportNVCaching)
                            {
                                visible = true;
                            }
                            break;

                        case SubmenuVisibilityType.AccelerateFlash:
                            //show menu item based upon whether the platform has flash memory caches
                            visible = IAStorUIHelper.UIHelper.TheHelper.CanSupportNvmCaching;
                            break;
                    }
                }

                return visible;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the helper control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void TheHelper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // These names must match the helper's properties read by MenuVisible; a new capability
            // case needs its name added here.
            if ((e.PropertyName == "CanChangeEmailSettings") || (e.PropertyName == "CanSupportNVCaching") ||
                (e.PropertyName == "CanSupportNvmCaching"))
            {
                // MenuVisible has no setter, so this notification is what makes bindings re-read
                // the getter.
                OnPropertyChanged("MenuVisible");
            }
        }
    }
}
