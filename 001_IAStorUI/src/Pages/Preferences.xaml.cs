namespace IAStorUI.Pages
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using IAStorUI.Actions;
    using IAStorUI.Commands;
    using IAStorUI.Pages.Dialogs;
    using IAStorUI.Templates;
    using IAStorUIHelper;
    using IntelVisualDesign;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for Preferences.xaml
    /// </summary>
    public partial class Preferences : BasePage
    {
        #region Fields (1)

        // Flag to note that the CanChangePage needs to change the subMenu
        private bool waitForSubMenu;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="Preferences"/> class.
        /// </summary>
        public Preferences()
        {
            // The submenu items must exist before the Email entry can be hidden.
            InitializeComponent();

            if (!UIHelper.TheHelper.SysData.EmailNotificationSupport)
            {
                // remove the Email submenu
                foreach (SubmenuItem item in SubMenu.Items)
                {
                    if (item.Name == "Email")
                    {
                        // ShowMenu property causes the menu NOT to be find when the page is loaded to change 
                        item.ShowMenu = SubmenuVisibilityType.False;
                        // Hidden instead of removed, so the Items collection keeps the same
                        // members; SubMenu_Loaded then skips it when counting visible items.
                        break;
                    }
                }
            }
        }

        #endregion Constructors

        #region Methods (5)

        // Public Methods (1) 

        /// <summary>
        /// Called to determine if the page can be changed
        /// <returns>returns true if the page can change</returns>
        /// </summary>
        public override bool CanChangePage()
        {
            // The hosted page decides; a frame that has not loaded a BasePage never blocks the
            // change.
            BasePage basePage = SelectedItemContent.Content as BasePage;

            // Return true if the underlying page has never been loaded.
            // return true if the has not defined this method
            return basePage == null || basePage.CanChangePage();
        }

        // Private Methods (4) 

        private void SelectedItemContent_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (!CanChangePage())
            {
                // The frame stays on the old page while the list has already moved, so the flag
                // asks SelectionChanged to move the list back.
                e.Cancel = true;
                waitForSubMenu = true;
            }
        }

        /// <summary>
        /// Matches by substring of the frame URI, so the first item whose PageSource appears in it
        /// wins.
        /// </summary>
        private void SyncListAndFrame()
        {
            //Get the SubmenuItem that is currently selected.          
            SubmenuItem currentItem = SubMenu.SelectedItem as SubmenuItem;

            //If the SubmenuItem is null, or the SelectedItemContent is null, then there is nothing to change.
            if (currentItem != null && SelectedItemContent != null)
            {
                //Get the page source of the SelectedItemContent.
                string pageSource = SelectedItemContent.Source.ToString();

                //Make sure that we don't do an infinite loop here.
                this.waitForSubMenu = false;

                //If the page sources are not the same.
                if (!pageSource.Contains(currentItem.PageSource))
                {
                    //Check to see if any of the other menu items are the same as the page source.
                    foreach (SubmenuItem item in SubMenu.Items)
                    {
                        //If the item's page source and the SelectedItemContent's page source are the same.
                        if (pageSource.Contains(item.PageSource))
                        {
                            //Change the SelectedItem of the SubMenu to the item.
                            SubMenu.SelectedItem = item;
                            // Setting SelectedItem raises SelectionChanged again; the flag was
                            // cleared above, so that call does nothing.
                            break;
                        }
                    }
                }
            }
        }

        private void SubMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // The first visible item is selected, which drives the frame through its Source
            // binding.
            int visibleItemsCounter = 0;
            foreach (SubmenuItem item in SubMenu.Items)
            {
                ListViewItem lvItem = SubMenu.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (lvItem != null)
                {
                    if (lvItem.Visibility == Visibility.Visible)
                    {
                        visibleItemsCounter++;
                        if (visibleItemsCounter == 1)
                        {
                            lvItem.IsSelected = true;
                        }
                    }
                }
            }

            // If we don't have more than one visible item, hide the leftmost list pane.
            if (visibleItemsCounter <= 1)
            {
                // With one item or none the list adds nothing, so the content border takes all
                // three columns.
                Splitter.Visibility = Visibility.Hidden;
                SubMenu.Visibility = Visibility.Hidden;
                SubMenuBorder.Visibility = Visibility.Hidden;
                Grid.SetColumn(SelectedItemBorder, 0);
                Grid.SetColumnSpan(SelectedItemBorder, 3);
            }
        }

        private void SubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //If the canChange == false, then we should synchronize the ListBox and the Frame
            if (waitForSubMenu == true)
            {
                //Make sure that we don't stack checks to "Navigating"
                SelectedItemContent.Navigating -= new System.Windows.Navigation.NavigatingCancelEventHandler(SelectedItemContent_Navigating);

                //Call the sync function
                SyncListAndFrame();

                //Make sure we put "Navigating" back.
                SelectedItemContent.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(SelectedItemContent_Navigating);
            }
        }

        #endregion Methods
    }
}
