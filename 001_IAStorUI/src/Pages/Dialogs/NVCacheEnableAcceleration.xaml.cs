namespace IAStorUI.Pages.Dialogs
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using IAStorUIHelper;
    using IAStorUIHelper.ControlViews;
    using IAStorUtil;
    using IAStorUtil.StorageAction;

    /// <summary>
    /// This class will allow us to use an SSD as a Cache Device and accelerate a disk or volume
    /// </summary>
    public partial class NVCacheEnableAcceleration : BasePopup
    {
        /// <summary>
        /// this is the 64gig limit.
        /// </summary>
        private const uint MaxCacheSizeMB = 64 * 1024;

        #region private variables

        /// <summary>
        /// the SSD selected as cache device
        /// </summary>
        private IAStorUIHelper.UIDiskTable mSelectedSSDCache;
        /// <summary>
        /// Holds the Content text of the checked size radio button. Associate_Click compares it to
        /// the literal label.
        /// </summary>
        private string mSelectedCacheSize;
        /// <summary>
        /// The disk or volume chosen in CachedDeviceList. It stays null until the user picks one.
        /// </summary>
        private BaseUITable mSelectedItemForAcceleration;
        private string helpLinkCustom = "AccelerateDiskVolume";
        private string helpLink = "AccelerateEnableCache";
        /// <summary>
        /// Defaults to the enum's zero value when the single-argument constructor is used.
        /// </summary>
        private IAStorUI.Actions.AccelerationMode mAccelerationMode;
        #endregion private variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NVCacheEnableAcceleration class
        /// </summary>
        /// <param name="nt">nv cache table</param>
        /// <param name="accelerationMode">VCM or Custom.</param>
        public NVCacheEnableAcceleration(UINvcacheTable nt, IAStorUI.Actions.AccelerationMode accelerationMode)
        {
            // Set before InitializeDialog, which reads it to decide whether to hide the device and
            // size panels.
            mAccelerationMode = accelerationMode;
            this.Nvc = nt;
            this.InitializeDialog();
        }

        /// <summary>
        /// Initializes a new instance of the NVCacheEnableAcceleration class
        /// </summary>
        /// <param name="nt">nv cache table</param>
        public NVCacheEnableAcceleration(UINvcacheTable nt)
        {
            // mAccelerationMode keeps its default value, because this constructor does not set it.
            this.Nvc = nt;
            this.InitializeDialog();
        }

        #endregion Constructors

        #region private funcs

        /// <summary>
        /// Initialize Dialog's Controls
        /// </summary>
        private void InitializeDialog()
        {
            // Built before InitializeComponent, so the ListBox binding finds the collection
            // already filled.
            this.AvailableSSDCaches = new Collection<UINvcacheAvailableSSD>();

            foreach (UIDiskTable ssd in this.Nvc.AvailableCachingDevices)
            {
                // Each entry is tied to the SelectedSSDCache property by name, so choosing an
                // entry runs that setter.
                this.AvailableSSDCaches.Add(new UINvcacheAvailableSSD(this, "SelectedSSDCache", ssd));
            }

            //// default the selected cache device to the first disk in the list.
            foreach (UINvcacheAvailableSSD item in this.AvailableSSDCaches)
            {
                IAStorUIHelper.UIDiskTable diskTable = item.AssociatedObject as IAStorUIHelper.UIDiskTable;
                if (diskTable != null)
                {
                    // Assigns the field directly, not the property, because the setter touches
                    // controls that do not exist yet.
                    mSelectedSSDCache = diskTable;
                    break;
                }
            }

            // After this call, named controls such as SelectCacheDevicePanel can be used.
            InitializeComponent();

            if (mAccelerationMode == IAStorUI.Actions.AccelerationMode.Custom)
            {
                // In Custom mode the cache device already exists, so the device and size choices
                // are hidden and the Custom help topic is used.
                this.Title = IAStorUI.L10N.IAStorUI.U_10_5_82;
                helpLink = helpLinkCustom;
                SelectCacheDevicePanel.Visibility = Visibility.Collapsed;
                CacheSizeSelectionPanel.Visibility = Visibility.Collapsed;
            }

            // Refreshes partition info before the dialog is shown. The return value is not
            // checked.
            IAStorUtil.StorageAction.BaseAction a = new IAStorUtil.StorageAction.SystemRefreshPartitionInfo();
            UIHelper.TheHelper.ApplyAction(ref a);
        }

        public UINvcacheTable Nvc { get; private set; }

        public Collection<UINvcacheAvailableSSD> AvailableSSDCaches { get; private set; }

        /// <summary>
        /// Counts items in the collection flagged as system volumes or system disks.
        /// </summary>
        private static uint getNumSystemItems(CompositeCollection items)
        {
            uint systemItems = 0;
            foreach (BaseUITable i in items)
            {
                UIVolumeTable volTable = i as IAStorUIHelper.UIVolumeTable;

                //// If its a volume
                if (volTable != null)
                {
                    //// Boot and System are the same volume
                    if (volTable.Volume.SystemVolume)
                    {
                        // A system volume counts once. Continue skips the disk check that would
                        // not apply to it anyway.
                        systemItems++;
                        continue;
                    }
                }
                //// If its a disk
                else
                {
                    // Items that are neither a volume nor a disk are not counted.
                    IAStorUIHelper.UIDiskTable diskTable = i as IAStorUIHelper.UIDiskTable;
                    if (diskTable != null)
                    {
                        if (diskTable.Disk.SystemDisk)
                        {
                            systemItems++;
                        }
                    }
                }
            }

            return systemItems;
        }

        /// <summary>
        /// Decides whether the fixed-size cache option can be offered, which leaves free space on
        /// the SSD for a data volume.
        /// </summary>
        public bool CanCreateDataVol
        {
            get
            {
                //// ssd.TotalMB is the size of the ssd in Megabytes
                //// Decide if we can create a volume with the rest of the free space
                //// on the SSD.
                if (this.mSelectedSSDCache != null && this.mSelectedSSDCache.Disk.TotalMB >= 21094)
                {
                    // With no item chosen yet, a large enough SSD alone is enough for a true
                    // result.
                    if (mSelectedItemForAcceleration != null)
                    {
                        // Free volume slots are the first controller's MaxVolumes minus the
                        // existing volume count. For example, 4 - 2 = 2.
                        int numEmptyPartitions = Helper.SysData.Controllers[0].MaxVolumes - Helper.SysData.Volumes.Count;

                        //// A volume is selected so we need 1 free partition for data vol
                        UIVolumeTable itemTable = this.mSelectedItemForAcceleration as UIVolumeTable;
                        // Accelerating a volume needs more than one free slot. Accelerating a
                        // disk, below, needs more than two.
                        if (itemTable != null && numEmptyPartitions > 1)
                        {
                            return true;
                        }
                        else
                        {
                            UIDiskTable diskTab = this.mSelectedItemForAcceleration as UIDiskTable;
                            if (diskTab != null && numEmptyPartitions > 2)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Must be called only after mSelectedItemForAcceleration is set, because it reads that
        /// item's Id.
        /// </summary>
        private void CheckRecoveryVolume()
        {
            // Disable maximized mode option if it's not supported
            if (EnablePerformanceModeRadioButton != null)
            {
                // Maximized mode is unavailable when the item to accelerate is a recovery volume.
                EnablePerformanceModeRadioButton.IsEnabled = !(this.Nvc.IsItemARecoveryVolume(mSelectedItemForAcceleration.Id));
            }
        }

        /// <summary>
        /// Change the item selection to be used for Caching.
        /// Determine what we show and populate.
        /// </summary>
        public IAStorUIHelper.UIDiskTable SelectedSSDCache
        {
            get
            {
                return mSelectedSSDCache;
            }

            set
            {
                // This setter also runs when an entry is chosen in the list, so every line below
                // resets the choices that depend on the selected SSD.
                mSelectedSSDCache = value;

                //// Default the Max source size to each time this is updated.
                //// i.e. the radio buttons become checked.
                this.MaxSizeRadioButton.IsChecked = true;
                //// Disable the default option if the drive is to small.
                DefaultCacheSizeRadioButton.IsEnabled = CanCreateDataVol;
                //// Default the selection in the combobox
                CachedDeviceList.SelectedIndex = 0;

                // Set Default Acceleration Mode option as safemode selection.
                EnableSafeModeRadioButton.IsChecked = true;
            }
        }

        #region UI Event Funcs

        /// <summary>
        /// Handles the checked events for the cache size radio buttons.
        /// </summary>
        /// <param name="sender">The sender will be the selected RadioButton </param>
        /// <param name="e">The routed event data</param>
        private void CacheSizeRadio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton item = sender as RadioButton;

            if (item != null)
            {
                //// Get the Content from the selected item and place it in selectedsize
                mSelectedCacheSize = (string)item.Content;
            }
        }

        /// <summary>
        /// Handles the checked events for the acceleration mode radio buttons.
        /// </summary>
        /// <param name="sender">The sender will be the selected RadioButton.</param>
        /// <param name="e">The routed event data.</param>
        private void AccelerationModeRadio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton item = sender as RadioButton;

            if (item != null)
            {
                // Checked can fire while the XAML is still loading, before MaximizedModeWarning
                // exists, hence the null check.
                if (MaximizedModeWarning != null)
                {
                    if (item == EnableSafeModeRadioButton)
                    {
                        MaximizedModeWarning.Visibility = Visibility.Collapsed;
                    }
                    else if (item == EnablePerformanceModeRadioButton)
                    {
                        MaximizedModeWarning.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the SelectedChanged events for the combobox.
        /// </summary>
        /// <param name="sender">The sender will be the selected combobox.</param>
        /// <param name="e">The routed event data.</param>
        private void CachedDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection events have no added items and are ignored, so the last chosen item
            // stays selected.
            if (e != null && (e.AddedItems != null) && e.AddedItems.Count > 0)
            {
                BaseUITable item = e.AddedItems[0] as BaseUITable;
                if (item != null)
                {
                    mSelectedItemForAcceleration = item;

                    //// If we are setting up the cache volume
                    if (mAccelerationMode == IAStorUI.Actions.AccelerationMode.Full)
                    {
                        //// Disable the default option if the drive is to small.
                        DefaultCacheSizeRadioButton.IsEnabled = CanCreateDataVol;
                    }

                    // OK starts out disabled in the XAML and is enabled once an item to accelerate
                    // is chosen.
                    if (AssociateButton != null)
                    {
                        AssociateButton.IsEnabled = true;
                    }

                    //// Check for RecoveryVolume and disable maximized if it is selected
                    this.CheckRecoveryVolume();
                }
            }
        }

        /// <summary>
        /// Handles the click event on the help button
        /// </summary>
        /// <param name="sender">The help button that was clicked.</param>
        /// <param name="e">The routed event data</param>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.LaunchHelp(this.helpLink);
        }

        /// <summary>
        /// Accelerate button clicked action. Create cache volume and accelerate the volume/disk.
        /// </summary>
        /// <param name="sender">The sender of the action.</param>
        /// <param name="e">The routed event date.</param>
        private void Associate_Click(object sender, RoutedEventArgs e)
        {
            // Starts as true, so Custom mode goes straight to acceleration without creating a
            // cache volume.
            bool CreateCacheVolSucceeded = true;
            IAStorUtil.StorageAction.SdiError sdiError = 0;
            if (mAccelerationMode == IAStorUI.Actions.AccelerationMode.Full)
            {
                IAStorUtil.StorageAction.NVCacheAction createCacheVolAction = new NVCacheAction();
                // Full mode needs a selected SSD. The constructor sets the first available one as
                // the default.
                createCacheVolAction.CacheDisk = this.mSelectedSSDCache.Id;

                // Matches the label of DefaultCacheSizeRadioButton, so that button's Content must
                // stay identical to this literal.
                if ("18.6 GB".Equals(this.mSelectedCacheSize))
                {
                    createCacheVolAction.CacheSize = 19046;
                }
                else
                {
                    // A size of 0 asks for the whole device.
                    createCacheVolAction.CacheSize = 0;   // default is to take all the space.
                }
                
                // Create the cache volume, if neeeded.
                CreateCacheVolSucceeded = UINvcacheTable.CreateCacheVolume(createCacheVolAction);
                // The error code is kept so that a failure can be told apart below.
                sdiError = createCacheVolAction.Error;
            }

            // If the cache volume was successfully created,
            // or, if advanced mode where we didn't create a cache volume, go ahead and accelerate the device
            if (CreateCacheVolSucceeded)
            {
                IAStorUtil.NVCacheMode accelerationMode;
                // IsChecked is a nullable bool. .Value assumes it holds a value. A disabled
                // Maximized button (a recovery volume) counts as not chosen.
                if (EnablePerformanceModeRadioButton.IsEnabled && EnablePerformanceModeRadioButton.IsChecked.Value)
                {
                    accelerationMode = IAStorUtil.NVCacheMode.Maximized;
                }
                else
                {
                    accelerationMode = IAStorUtil.NVCacheMode.Enhanced;
                }

                // Passes the item in the ComboBox itself, not mSelectedItemForAcceleration.
                if (!AccelerateDevice(CachedDeviceList.SelectedItem as BaseUITable, accelerationMode))
                {
                    IAStorUI.Actions.FailedAction.FailedActionMessage(null, IAStorUI.L10N.IAStorUI.U_10_5_83);
                }
            }
            else if (sdiError == IAStorUtil.StorageAction.SdiError.SdiErrorVcmExcessUnformattedSpace)
            {
                // The excess-unformatted-space error gets its own dialog instead of the generic
                // failure message.
                ShowNvcExtraSpaceWarningDialog();
            }
            else
            {
                Actions.FailedAction.FailedActionMessage(null);
            }

            // The dialog closes after every path, whether it succeeded or failed.
            this.Close();
        }

        /// <summary>
        /// Close is the only button. It shows an error line followed by a warning line.
        /// </summary>
        private static void ShowNvcExtraSpaceWarningDialog()
        {
            SimplePopup popup = new SimplePopup(L10N.IAStorUI.U_1_0_1, null, "AccelerateEnableCache", SimplePopupButton.Close);
            popup.AddContentItem(SimplePopupIcon.Error, L10N.IAStorUI.U_11_2_1);
            popup.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.U_1_0_313);
            popup.CloseButton.IsDefault = true;
            popup.ShowDialog();
        }
        #endregion UI Event Funcs

        /// <summary>
        /// Returns false for any item that is neither a disk nor a volume, including null.
        /// </summary>
        private bool AccelerateDevice(IAStorUIHelper.BaseUITable selectedDeviceTable, IAStorUtil.NVCacheMode newMode)
        {
            UIDiskTable diskToBeAccelerated = selectedDeviceTable as UIDiskTable;

            if (diskToBeAccelerated != null)
            {
                //// Choose the disk action if its a disk.
                IAStorUtil.StorageAction.NVCacheAccelerateDisk makeVCMActionDisk = new NVCacheAccelerateDisk();
                // Disks use NVCacheAccelerateDisk with a DiskId.
                makeVCMActionDisk.DiskId = selectedDeviceTable.Id;
                makeVCMActionDisk.NewMode = newMode;
                return UINvcacheTable.AccelerateDiskAction(makeVCMActionDisk);
            }

            UIVolumeTable volToBeAccelerated = selectedDeviceTable as UIVolumeTable;

            if (volToBeAccelerated != null)
            {
                // Volumes use NVCacheSetMode with a VolumeId instead.
                IAStorUtil.StorageAction.NVCacheSetMode createVCMActionVol = new NVCacheSetMode();
                createVCMActionVol.VolumeId = selectedDeviceTable.Id;
                createVCMActionVol.NewMode = newMode;
                return UINvcacheTable.AccelerateVolumeAction(createVCMActionVol);
            }

            return false;
        }
        #endregion private funcs
    }
}
