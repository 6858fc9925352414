/*
 * The Status page binds its content to the shared Helper and points the acceleration section at
 * the first NV cache entry when caching is supported. It repeats that check whenever Helper
 * reports a change to CanSupportNVCaching. On load it gives Helper's item list to the status
 * graphic and clears any selection. Click handlers open a confirmation dialog for a simple volume
 * type, switch the main window to another page, or hand the clicked control to static action
 * classes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IAStorUtil;
using IAStorUIHelper;
using IAStorUI.Actions;
using System.ComponentModel;
using IAStorUI.Pages.Dialogs;
using IAStorUI.Templates;

namespace IAStorUI.Pages
{
    /// <summary>
    /// Interaction logic for Status.xaml
    /// </summary>
    public partial class Status : BasePage
    {
        /// <summary>
        /// Status page constructor.
        /// </summary>
        public Status() : base()
        {
            this.InitializeComponent();
            StatusPageContent.DataContext = Helper;
            // All three checks guard Nvcs[0]: if support is off or the list is null or empty,
            // AccelerateContent keeps whatever DataContext it inherits instead of throwing.
            if (Helper.CanSupportNVCaching && Helper.Nvcs != null && Helper.Nvcs.Count > 0)
            {
                AccelerateContent.DataContext = Helper.Nvcs[0];
            }
            // The subscription covers support that becomes true only after construction, so the
            // acceleration section can still be bound later.
            Helper.PropertyChanged += new PropertyChangedEventHandler(Helper_PropertyChanged);
        }

        private void Helper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this one property name causes work; every other change notification from Helper
            // is ignored here.
            if (e.PropertyName == "CanSupportNVCaching")
            {
                if (Helper.CanSupportNVCaching && Helper.Nvcs != null && Helper.Nvcs.Count > 0)
                {
                    AccelerateContent.DataContext = Helper.Nvcs[0];
                }
            }
            
        }

        /// <summary>
        /// Status page loaded event.  Sets up data binding.
        /// </summary>
        private void StatusPage_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on each Loaded event, so coming back to the page assigns the items again
            // and clears any selection left from a previous visit.
            StatusGraphic.ItemsSource = Helper.Items;
            StatusGraphicHelpers.UnselectAllItems(StatusGraphic);
        }

        /// <summary>
        /// Help link has been clicked.  Launch help using link in e.parameter as search term.
        /// </summary>
        private void HelpLink_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a string becomes null through the as cast, and that null is
            // what LaunchHelp receives.
            MainWindow.LaunchHelp(e.Parameter as string);
        }

        /// <summary>
        /// Link in todo grides has been clicked, switch page as need to finish task.
        /// </summary>
        private void StatusGraphicItem_Click(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null && e != null)
            {
                BaseUITable table = e.Parameter as BaseUITable;
                if (table != null)
                {
                    // A parameter that is not a BaseUITable still switches pages but marks no
                    // table as current.
                    table.IsCurrent = true;
                }
                mainWindow.ChangePage("Manage");
            }
        }

        private void SimpleCreateRecovery_Click(object sender, RoutedEventArgs e)
        {
            new SimpleCreateConfirm(RaidType.Recovery).ShowDialog();
        }

        private void SimpleCreateRAID0_Click(object sender, RoutedEventArgs e)
        {
            new SimpleCreateConfirm(RaidType.Raid0).ShowDialog();
        }

        private void SimpleCreateRAID1_Click(object sender, RoutedEventArgs e)
        {
            new SimpleCreateConfirm(RaidType.Raid1).ShowDialog();
        }

        private void CreateCustom_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // The flag is set before ChangePage, so it is already true when the Create page switch
            // runs.
            mainWindow.CreatePageOk = true;
            mainWindow.ChangePage("Create");
        }

        private void RebuildVolumeButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked control is passed on unchanged; which volume is acted on is left to
            // VolumeActions.
            VolumeActions.RebuildVolume(sender);
        }

        private void ResetVolumeToNormalButton_Click(object sender, RoutedEventArgs e)
        {
            VolumeActions.ResetToNormal(sender);
        }

        private void CancelVolumeOperation_Click(object sender, RoutedEventArgs e)
        {
            VolumeActions.CancelOperation(sender);
        }

        private void HideRecoveryVolumeFilesButton_Click(object sender, RoutedEventArgs e)
        {
            // This follows the same pattern as the volume buttons, but DiskActions receives the
            // sender.
            DiskActions.ToggleRecoveryVolumeFiles(sender);
        }

        private void UpdateDataButton_Click(object sender, RoutedEventArgs e)
        {
            VolumeActions.Sync(sender);
        }

        private void ReverseSyncButton_Click(object sender, RoutedEventArgs e)
        {
            VolumeActions.ReverseSync(sender);
        }

        private void UnlockDiskButton_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.UnlockDisk(sender);
        }

        private void ResetDiskToNormalButton_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.ResetDiskToNormal(sender);
        }

        private void ResetDiskSmartButton_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.ResetDiskSmart(sender);
        }

        private void ClearAndResetDiskButton_Click(object sender, RoutedEventArgs e)
        {
            DiskActions.ClearAndResetDisk(sender);
        }

        private void Rescan_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Both sender and the command parameter are ignored; the rescan covers the whole
            // system.
            SystemActions.SystemRescan();
        }

        private void EnableNVCache_Click(object sender, RoutedEventArgs e)
        {
            // This also passes the clicked control on unchanged, here to NvcacheActions.
            NvcacheActions.EnableNVCache(sender);
        }
    }
}
