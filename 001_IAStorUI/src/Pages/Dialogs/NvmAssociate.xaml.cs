/*
 * Dialog that associates an NVM with one volume or disk from its AccelerationItems and chooses
 * between safe and performance mode. InitializeDialog decides the layout. If exactly one system
 * item exists and no custom view is requested, the first item is preselected. Otherwise a
 * selectable list appears, and the help topic and title change. Selection handling keeps
 * selectedItem and the radio button's enabled state in step. Associate_Click then builds an
 * NvmStateChange from them, applies it through UIHelper and closes the dialog.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using System.Windows;
using System.Windows.Controls;

using IAStorUI.Actions;
using IAStorUIHelper;

using StorageAction = IAStorUtil.StorageAction;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>
    /// Interaction logic for NvmAssociate.xaml
    /// </summary>
    public partial class NvmAssociate : BasePopup
    {
        /// <summary>
        /// Help topic for the simple layout; InitializeDialog replaces it with helpLinkCustom when
        /// the list is shown.
        /// </summary>
        private string helpLink = "AccelerateFlashMemoryEnable";
        private string helpLinkCustom = "AccelerateFlashMemoryCustomize";

        /// <summary>
        /// Stays null until an item is preselected or chosen. AssociateButton is enabled only after
        /// this is assigned, which Associate_Click depends on.
        /// </summary>
        private BaseUITable selectedItem = null;
        private UINvmTable nvm = null;

        public NvmAssociate(UINvmTable nt, bool showCustom)
        {
            InitializeDialog(nt, showCustom);
        }

        public NvmAssociate(UINvmTable nt)
        {
            InitializeDialog(nt, false);
        }

        private void InitializeDialog(UINvmTable nt, bool showCustom)
        {
            // The table is stored before InitializeComponent so that DataContext and the branch
            // below can read it.
            this.nvm = nt;
            InitializeComponent();
            DataContext = nvm;

            Collection<BaseUITable> items = this.nvm.AccelerationItems;
            // For example, one system volume plus one non-system disk gives a count of 1, so the
            // simple layout is used unless showCustom is true.
            if ((getNumSystemItems(items) != 1) || showCustom)
            {
                helpLink = helpLinkCustom;
                this.Title = L10N.IAStorUI.U_9_5_220;

                ItemsList.ItemsSource = items;
                CustomAssociationGrid.Visibility = Visibility.Visible;
                CustomWarning.Visibility = Visibility.Visible;
            }
            else
            {
                // In the simple layout no list selection happens, so the button is enabled here
                // instead of in ItemsList_SelectionChanged.
                AssociateButton.IsEnabled = true;
                selectedItem = items[0];
                if (nvm.IsItemARecoveryVolume(selectedItem.Id))
                {
                    EnablePerformanceModeRadioButton.IsEnabled = false;
                }
            }
        }

        private static int getNumSystemItems(Collection<BaseUITable> items)
        {
            int numSystemItems = 0;

            // Counts volume tables marked SystemVolume and disk tables marked SystemDisk; items of
            // any other type add nothing.
            foreach (BaseUITable bt in items)
            {
                UIVolumeTable uiVol = bt as UIVolumeTable;
                if (uiVol != null)
                {
                    if (uiVol.Volume.SystemVolume)
                    {
                        numSystemItems += 1;
                    }
                }
                else
                {
                    UIDiskTable uiDisk = bt as UIDiskTable;
                    if (uiDisk != null && uiDisk.Disk.SystemDisk)
                        numSystemItems += 1;
                }
            }

            return numSystemItems;
        }
        #region Events

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.LaunchHelp(helpLink);
        }

        private void Associate_Click(object sender, RoutedEventArgs e)
        {
            // set the state to performance if they chose it, otherwise set to safemode
            StorageAction.NvmStateChange nvmStateChange = new StorageAction.NvmStateChange();
            nvmStateChange.VolumeId = this.selectedItem.Id;
            nvmStateChange.NvmId = nvm.Id;
            // A disabled radio button forces UnPinned even when it is checked, so a recovery
            // volume always gets safe mode.
            if (this.EnablePerformanceModeRadioButton.IsEnabled && this.EnablePerformanceModeRadioButton.IsChecked.Value)
            {
                nvmStateChange.NewState = IAStorUtil.NvmState.Pinned;
            }
            else
            {
                nvmStateChange.NewState = IAStorUtil.NvmState.UnPinned;
            }
            StorageAction.BaseAction action = nvmStateChange;

            // Passed by ref, so ApplyAction may replace the action object. On failure a message is
            // shown, but the dialog still closes.
            if (!IAStorUIHelper.UIHelper.TheHelper.ApplyAction(ref action))
            {
                FailedAction.FailedActionMessage(null);
            }

            this.Close();
        }

        private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e != null) && (e.AddedItems != null) && (e.AddedItems.Count > 0))
            {
                // Only the first newly added item is used; a removal-only change leaves the
                // current selection untouched.
                BaseUITable selItem = e.AddedItems[0] as BaseUITable;
                if (selItem != null)
                {
                    selectedItem = selItem;
                    AssociateButton.IsEnabled = true;
                    CheckRecoveryVolume();
                }
            }
        }

        private void CheckRecoveryVolume()
        {
            // This only ever disables the performance option. After a recovery volume has been
            // selected, choosing another item does not re-enable it.
            if (nvm.IsItemARecoveryVolume(selectedItem.Id))
            {
                this.EnablePerformanceModeRadioButton.IsEnabled = false;
            }
        }
        #endregion Events
    }
}
