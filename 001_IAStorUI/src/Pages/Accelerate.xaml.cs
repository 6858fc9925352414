namespace IAStorUI.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using IAStorUI.Actions;
    using IAStorUIHelper;
    using IAStorUtil;
    using IntelVisualDesign;

    /// <summary>
    /// Defines the behavior of the Accelerate menu
    /// </summary>
    public partial class Accelerate : BasePage
    {
        /// <summary>
        /// Prevent the frame from cascade navigating
        /// </summary>
        private bool waitForSubMenu = false;

        /// <summary>
        /// Initializes a new istance of the Accelerate class
        /// </summary>
        public Accelerate()
        {
            this.InitializeComponent();

            // The handler is attached to each entry of the list, so a change in an entry's
            // visibility fixes the selection and the submenu.
            SubMenu.SelectedIndex = -1;
            foreach (SubmenuItem submenuItem in SubMenu.Items)
            {
                submenuItem.PropertyChanged += this.SubMenu_PropertyChanged;
            }
        }

        /// <summary>
        /// Picks the first visible entry if the selected one was hidden, then recounts visible
        /// entries to decide whether the submenu is shown.
        /// </summary>
        private void SubMenu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MenuVisible")
            {
                if (!this.IsCurrentSelectionValid())
                {
                    this.SelectFirstSubMenuItem();
                }

                this.UpdateSubMenu();
            }
        }

        /// <summary>
        /// Check the display's ability to navigate away from the current page
        /// </summary>
        /// <returns>False if it cannot</returns>
        public override bool CanChangePage()
        {
            // A frame with no page, or with content that is not a BasePage, never blocks
            // navigation.
            BasePage page = this.SelectedItemContent.Content as BasePage;
            return page == null || page.CanChangePage();
        }

        private void SelectedItemContent_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Check whether the selected itme is allowed to change pages.
            if (!CanChangePage())
            {
                // If the Volume is not ready to move on, cancel the current navigation (in this case to the Current Volume page from somewhere off in the content)
                // and tell the SubMenu_SelectionChanged method to wout for the current submenu item to change.
                e.Cancel = true;
                // Set only when navigation is cancelled; SubMenu_SelectionChanged acts only while
                // it is set, and SyncListAndFrame clears it.
                this.waitForSubMenu = true;
            }
        }

        /// <summary>
        /// Keep the ListViewtItem selected in shyn with the SelectedItemContent Frame
        /// </summary>
        private void SyncListAndFrame()
        {
            SubmenuItem subMenuItem = SubMenu.SelectedItem as SubmenuItem;

            if (subMenuItem != null && SelectedItemContent != null)
            {
                // Source must be non-null here; Source is checked for null nowhere, only the frame
                // itself.
                string pageSource = SelectedItemContent.Source.ToString();
                this.waitForSubMenu = false;

                // if the selected Item is different than what the SubMenu item specifies, find the approprate selection.
                // this happens when the breadcrumbe bar was clicked to go back to a submenu item.
                if (!(pageSource.Contains(subMenuItem.PageSource)))
                {
                    foreach (SubmenuItem item in SubMenu.Items)
                    {
                        if (pageSource.Contains(item.PageSource))
                        {
                            SubMenu.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An entry named by the main window is preferred; if it is missing or hidden, the first
        /// visible entry is chosen instead.
        /// </summary>
        private void SubMenu_Loaded(object sender, RoutedEventArgs e)
        {
            bool found = false;
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            if (mainWindow != null && mainWindow.SubmenuItem != null)
            {
                found = SelectSpecificItem(mainWindow.SubmenuItem);
            }

            if (!found)
            {
                SelectFirstSubMenuItem();
            }

            UpdateSubMenu();
        }

        private void UpdateSubMenu()
        {
            int count = 0;
            ListViewItem item;

            foreach (SubmenuItem subItem in SubMenu.Items)
            {
                // Entries without a generated container yet count as not visible.
                item = SubMenu.ItemContainerGenerator.ContainerFromItem(subItem) as ListViewItem;
                if (item != null && item.Visibility == Visibility.Visible)
                {
                    count++;
                }
            }

            // With zero or one visible entries the submenu and splitter are collapsed and the
            // content moves into column 0, taking the whole width.
            if (count <= 1)
            {
                Splitter.Visibility = Visibility.Collapsed;
                SubMenu.Visibility = Visibility.Collapsed;
                SubMenuBorder.Visibility = Visibility.Collapsed;

                Grid.SetColumn(SelectedItemBorder, 0);
                Grid.SetColumnSpan(SelectedItemBorder, 3);
            }
            else
            {
                Splitter.Visibility = Visibility.Visible;
                SubMenu.Visibility = Visibility.Visible;
                SubMenuBorder.Visibility = Visibility.Visible;

                Grid.SetColumn(SelectedItemBorder, 1);
                Grid.SetColumnSpan(SelectedItemBorder, 3);
            }
        }

        private void SelectFirstSubMenuItem()
        {
            ListViewItem item;

            foreach (SubmenuItem subItem in SubMenu.Items)
            {
                item = SubMenu.ItemContainerGenerator.ContainerFromItem(subItem) as ListViewItem;
                if (item != null && item.Visibility == Visibility.Visible)
                {
                    // Setting IsSelected only when it is false avoids raising SelectionChanged
                    // again for an entry already selected.
                    if (!item.IsSelected)
                    {
                        item.IsSelected = true;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the named entry exists and its container is visible; several
        /// entries with the same name resolve to the first visible one.
        /// </summary>
        private bool SelectSpecificItem(string subMenuItem)
        {
            ListViewItem item;

            foreach (SubmenuItem subItem in SubMenu.Items)
            {
                if (subItem.Name == subMenuItem)
                {
                    item = SubMenu.ItemContainerGenerator.ContainerFromItem(subItem) as ListViewItem;

                    if (item != null && item.Visibility == Visibility.Visible)
                    {
                        if (!item.IsSelected)
                        {
                            item.IsSelected = true;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// False when nothing is selected or the selected entry's container is hidden or not yet
        /// generated.
        /// </summary>
        private bool IsCurrentSelectionValid()
        {
            ListViewItem item;

            foreach (SubmenuItem subItem in SubMenu.Items)
            {
                item = SubMenu.ItemContainerGenerator.ContainerFromItem(subItem) as ListViewItem;
                if (item != null && item.Visibility == Visibility.Visible && item.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        private void SubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if we're waiting for the subitem to update, and if so, set it to the correct value.
            if (this.waitForSubMenu)
            {
                // The Navigating handler is detached while the selection changes, so navigation
                // caused by that change is not cancelled again.
                SelectedItemContent.Navigating -= this.SelectedItemContent_Navigating;
                this.SyncListAndFrame();
                SelectedItemContent.Navigating += this.SelectedItemContent_Navigating;
            }
        }
    }
}
