/*
 * Shows the cache acceleration state of the first entry in Helper.Nvcs, and forwards each button's
 * click to NvcacheActions along with the clicked control. The constructor binds that entry and
 * subscribes to Helper.PropertyChanged only when the list has an entry. After that, a SysData
 * change rebuilds the graphic of accelerated arrays and disks, and a CanSupportNVCaching change
 * either rebinds the page or sends it to Status. Clicking an item in the graphic marks it current
 * and opens the Manage page.
 */
namespace IAStorUI.Pages
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using IAStorUI.Actions;
    using IAStorUIHelper;
    using IAStorUtil;
    using IntelVisualDesign;

    /// <summary>
    /// Interaction logic for AccelerateNVCache.xaml
    /// </summary>
    public partial class AccelerateNVCache : BasePage
    {
        /// <summary>
        /// Set only by the constructor, to the same entry as the first DataContext; a later rebind
        /// of DataContext does not change it.
        /// </summary>
        private UINvcacheTable nvcache;
        /// <summary>
        /// Holds the arrays and disks shown in StatusGraphic; each rebuild clears and refills this
        /// same instance.
        /// </summary>
        private CompositeCollection accelerationComponents = new CompositeCollection();

        public AccelerateNVCache()
        {
            this.InitializeComponent();

            // With a null or empty list the page stays unbound and unsubscribed, its graphic stays
            // empty, and nvcache stays null.
            if (Helper.Nvcs != null && Helper.Nvcs.Count > 0)
            {
                this.DataContext = Helper.Nvcs[0];
                this.nvcache = Helper.Nvcs[0];
                Helper.PropertyChanged += this.Helper_PropertyChanged;

                this.SetUpAccelerationGraphic();
            }
        }

        /// <summary>
        /// Check if the Current Page has Unsaved Changes
        /// </summary>
        /// <returns>True if it can change</returns>
        public override bool CanChangePage()
        {
            // The page keeps no unsaved state, so navigation away is never blocked.
            return true;
        }

        private void HelpLink_Click(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow.LaunchHelp(e.Parameter as string);
        }

        private void ResetToAvailableButton_Click(object sender, RoutedEventArgs e)
        {
            NvcacheActions.ResetSsdToAvailable(sender);
        }

        private void EnableAcceleration_Click(object sender, RoutedEventArgs e)
        {
            NvcacheActions.EnableNVCache(sender);
        }

        private void DisableAcceleration_Click(object sender, RoutedEventArgs e)
        {
            NvcacheActions.DisableAcceleration(sender);
        }

        private void Associate_Click(object sender, RoutedEventArgs e)
        {
            NvcacheActions.AccelerateDevice(sender);
        }

        private void Disassociate_Click(object sender, RoutedEventArgs e)
        {
            NvcacheActions.DisassociateCache(sender);
        }

        private void ChangeMode_Click(object sender, RoutedEventArgs e)
        {
            // The mode changes to the other one: Maximized calls EnableEnhanced, Enhanced calls
            // EnableMaximized; any other mode does nothing.
            if (this.nvcache.Nvcache.NvcacheMode == NVCacheMode.Maximized)
            {
                NvcacheActions.EnableEnhanced(sender);
            }
            else if (this.nvcache.Nvcache.NvcacheMode == NVCacheMode.Enhanced)
            {
                NvcacheActions.EnableMaximized(sender);
            }
        }

        private void Helper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // the accelerated arrays and disks follow each change of the storage system; SysData
            // is told after every other change of an update, CanSupportNVCaching's too
            if (e.PropertyName == "SysData")
            {
                this.SetUpAccelerationGraphic();
            }

            if (e.PropertyName == "CanSupportNVCaching")
            {
                if (Helper.CanSupportNVCaching)
                {
                    if (Helper.Nvcs != null && Helper.Nvcs.Count > 0)
                    {
                        this.DataContext = Helper.Nvcs[0];
                    }
                }
                else
                {
                    // disable the Accelerate Menu
                    MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    // The Accelerate entry is looked up by the enum value's name, so the menu
                    // item's name must match it.
                    BaseUIPage accelerateMenuItem = MainMenuHelpers.GetMenuItemFromName(mainWindow.MainMenu, MenuVisibilityType.Accelerate.ToString());
                    MenuItem menuItem = mainWindow.MainMenu.ItemContainerGenerator.ContainerFromItem(accelerateMenuItem) as MenuItem;

                    // The page is left only when the Accelerate menu entry is now hidden and is
                    // the current one, so a user already elsewhere is not moved.
                    if (menuItem != null && !menuItem.IsVisible && accelerateMenuItem.IsCurrent)
                    {
                        mainWindow.ChangePage("Status");
                    }
                }
            }
        }

        private void SetUpAccelerationGraphic()
        {
            this.accelerationComponents.Clear();

            foreach (UIArrayTable array in Helper.Arrays)
            {
                foreach (UIVolumeTable volume in array.ArrayVolumes)
                {
                    // The break adds an array once, however many of its volumes qualify: an array
                    // with two accelerated volumes gives one entry.
                    if (volume.Volume.IsAccelerated || volume.IsSingleDiskVolume)
                    {
                        this.accelerationComponents.Add(array);
                        break;
                    }
                }
            }

            // Disks are added after all arrays, so the graphic lists arrays first.
            foreach (UIDiskTable disk in Helper.AvailableDisks)
            {
                if (disk.Disk.IsAccelerated)
                {
                    this.accelerationComponents.Add(disk);
                }
            }

            // Points the graphic at the collection; the first call sets it, and later calls pass
            // the same instance.
            this.StatusGraphic.ItemsSource = this.accelerationComponents;
        }

        private void ItemClickCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            if (mainWindow != null && e != null)
            {
                // A parameter that is not a BaseUITable marks nothing current, yet the Manage page
                // still opens.
                BaseUITable table = e.Parameter as BaseUITable;
                if (table != null)
                {
                    table.IsCurrent = true;
                }
                
                mainWindow.ChangePage("Manage");
            }
        }

        private void Rescan_Click(object sender, ExecutedRoutedEventArgs e)
        {
            SystemActions.SystemRescan();
        }

        private void StatusGraphic_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on load so that no proposed item appears selected when the graphic is shown.
            IAStorUI.Templates.StatusGraphicHelpers.UnselectAllProposedItems(this.StatusGraphic);
        }
    }
}
