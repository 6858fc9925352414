/*
 * Shows a dialog for choosing a new RAID write-hole policy for the current RAID5 volume and, for
 * the journaling policy, a journaling drive. The result is a tuple of the policy and a drive Id.
 * Two DynamicData pipelines over the data model's drive source keep a list of candidate journaling
 * drives and a list of selected drives. Each change to either list re-runs the per-drive checks
 * and refreshes the OK button. A WhenAnyValue subscription closes the dialog once the volume stops
 * qualifying, and OnLoaded fills the mode list and preselects its first entry. OK by click or
 * Return builds the positive result, and every subscription is held in CleanUp.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DynamicData;
using IAStorCommon.Logging;
using IAStorUI.Model;
using L10N;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for ChangeRwhModeDialog.xaml
    /// </summary>
    public partial class ChangeRwhModeDialog : ChangeRwhModeConcreteInputDialog
    {
        /// <summary>
        /// All three subscriptions are added to the base class's CleanUp, so the dialog owns their
        /// lifetime.
        /// </summary>
        internal ChangeRwhModeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            // In a test configuration the XAML is not loaded, so named elements such as OkButton
            // and DrivesDataGrid stay unset and tests drive the dialog through Load.
            if (!UxConfiguration.IsTestConfiguration)
            {
                this.InitializeComponent();
            }

            // The dependency property is registered without a default collection, so an instance
            // must exist here before OnLoaded calls AddRange on it.
            this.AvailableRwhModes = new ObservableCollection<RaidWriteHoleViewModel>();

            // Subscribe to be notified about drives which can be selected for journaling.
            this.CleanUp.Add(this.DataModel.DrivesSource.Connect()
                .AutoRefresh(drive => drive.Model.Status)
                .AutoRefresh(drive => drive.Model.Usage)
                .Filter(drive =>
                    StorageQueries.IsMemberDrive(drive, this.DataModel.CurrentController) &&
                    StorageQueries.IsAvailableForAction(drive) &&
                    this.DataModel.CurrentVolume != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out this.drivesAvailableForJournaling)
                .Do(_ =>
                {
                    // This runs after Bind has applied the change set on the UI thread, so Count
                    // already reflects the refreshed list, and drives that are newly added get
                    // their enabled flag and reason.
                    this.JournalingDriveAvailable = this.DrivesAvailableForJournaling.Count > 0;
                    this.UpdateDrivesForJournalingAvailability();
                })
                .Subscribe());

            // Tracks every drive in the source whose IsDriveSelected is true, not only the
            // journaling candidates; AutoRefresh re-filters when that flag flips.
            this.CleanUp.Add(this.DataModel.DrivesSource.Connect()
                .AutoRefresh(drive => drive.IsDriveSelected)
                .Filter(drive => drive.IsDriveSelected)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out this.selectedDrivesForJournaling)
                .Do(_ =>
                {
                    // Availability is updated first, then the OK state, which reads the count of
                    // SelectedDrivesForJournaling.
                    this.UpdateDrivesForJournalingAvailability();
                    this.UpdateOkButton();
                })
                .Subscribe());

            // WhenAnyValue emits once on subscription and again whenever the validity, policy,
            // state or RAID level of the current volume changes, so the checks also run at
            // construction.
            this.CleanUp.Add(
                this.WhenAnyValue(
                        property => property.DataModel.IsCurrentVolumeValid,
                        property => property.DataModel.CurrentVolume.Model.RwhPolicy,
                        property => property.DataModel.CurrentVolume.Model.State,
                        property => property.DataModel.CurrentVolume.Model.RaidLevel)
                    .Subscribe(_ => this.UpdateActionAvailability()));
        }

        /// <summary>
        /// The set of allowed policy operations.
        /// </summary>
        public ObservableCollection<RaidWriteHoleViewModel> AvailableRwhModes
        {
            // The collection is kept in a dependency property so that XAML bindings see it being
            // replaced.
            get { return (ObservableCollection<RaidWriteHoleViewModel>)this.GetValue(AvailableRwhModesProperty); }
            set { this.SetValue(AvailableRwhModesProperty, value); }
        }

        /// <summary>
        /// This is backed by the list that the first constructor pipeline binds, and its contents
        /// change only through that pipeline.
        /// </summary>
        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableForJournaling => this.drivesAvailableForJournaling;

        /// <summary>
        /// EnableOkButton dependency property.
        /// </summary>
        public bool EnableOkButton
        {
            get { return (bool)this.GetValue(EnableOkButtonProperty); }
            set { this.SetValue(EnableOkButtonProperty, value); }
        }

        /// <summary>
        /// Set to true whenever the candidate list is non-empty.
        /// </summary>
        public bool JournalingDriveAvailable
        {
            get { return (bool)this.GetValue(JournalingDriveAvailableProperty); }
            set { this.SetValue(JournalingDriveAvailableProperty, value); }
        }

        /// <summary>
        /// Despite its name this is a bool, set to true only when the chosen policy is
        /// ALL_STRIPE_WITH_JOURNALING.
        /// </summary>
        public bool JournalingDriveVisibility
        {
            get { return (bool)this.GetValue(JournalingDriveVisibilityProperty); }
            set { this.SetValue(JournalingDriveVisibilityProperty, value); }
        }

        /// <summary>
        /// AffirmativeButtonText dependency property.
        /// </summary>
        public string AffirmativeButtonText
        {
            get { return (string)this.GetValue(AffirmativeButtonTextProperty); }
            set { this.SetValue(AffirmativeButtonTextProperty, value); }
        }

        /// <summary>
        /// NegativeButtonText dependency property.
        /// </summary>
        public string NegativeButtonText
        {
            get { return (string)this.GetValue(NegativeButtonTextProperty); }
            set { this.SetValue(NegativeButtonTextProperty, value); }
        }

        /// <summary>
        /// OkButtonTooltip dependency property.
        /// </summary>
        public string OkButtonTooltip
        {
            get { return (string)this.GetValue(OkButtonTooltipProperty); }
            set { this.SetValue(OkButtonTooltipProperty, value); }
        }

        /// <summary>
        /// Holds every drive in the source that is currently selected; SetPositiveResult reads only
        /// the first one.
        /// </summary>
        public ReadOnlyObservableCollection<DriveViewModel> SelectedDrivesForJournaling => this.selectedDrivesForJournaling;

        /// <summary>
        /// Called when Dialog is loaded - needed for test automation.
        /// </summary>
        public void Load()
        {
            // Exposes the protected OnLoaded so that tests can fill the modes without a loaded
            // visual tree.
            this.OnLoaded();
        }

        /// <summary>
        /// Identifies which RWH Journaling drive is available.
        /// </summary>
        public void UpdateDrivesForJournalingAvailability()
        {
            // If no drive available in Grid is selected
            if (this.DataModel.SelectedDrivesCount == 0)
            {
                // Update availability of all the drives for Journaling drive operation
                foreach (var drive in this.DrivesAvailableForJournaling)
                {
                    // Reset the parameters
                    drive.IsDriveEnabled = true;
                    // Resetting first lets a drive that failed an earlier pass become enabled
                    // again once it meets every check.
                    drive.ActionDisabledReason = string.Empty;

                    // Drives available for journal update.
                    var driveAvailabilityString = new StringBuilder();
                    // The header line is always built, but it is only shown together with at least
                    // one reason below.
                    driveAvailabilityString.AppendLine(L10N.IAStorUI.U_8_0_81);

                    // Drive must have the same logical block size as the volume
                    if (!drive.Model.LogicalBlockSize.Equals(this.DataModel.CurrentVolume.Model.LogicalBlockSize))
                    {
                        // Each check can only clear the flag, so a drive stays enabled only if
                        // every check passes; a drive that fails two checks gets the header plus
                        // two reason lines.
                        drive.IsDriveEnabled = false;
                        driveAvailabilityString.AppendLine(L10N.IAStorUI.U_8_0_118);
                    }

                    // The encryption status of the drive must match the volume's.
                    if (this.DataModel.CurrentVolume.GetVolumeEncryptionStatus() != drive.Model.EncryptionStatus)
                    {
                        drive.IsDriveEnabled = false;
                        driveAvailabilityString.AppendLine(L10N.IAStorUI.U_8_6_11);
                    }

                    // Minimum journaling drive capacity is 1.5 GB
                    if (drive.Model.TotalSize < 1610612736ul)
                    {
                        // Reached when TotalSize is below 1,610,612,736 bytes (1.5 × 1024 × 1024 ×
                        // 1024); a drive of exactly that size passes because the test is strictly
                        // less-than.
                        drive.IsDriveEnabled = false;
                        driveAvailabilityString.AppendLine(L10N.IAStorUI.U_8_0_122);
                    }

                    // For a system volume, this takes the first drive in AvailableDrives that has
                    // the volume's ArrayId and requires the candidate to share its SCSI Host. For
                    // a non-system volume the && short-circuits and no lookup is made.
                    if (this.DataModel.CurrentVolume.Model.SystemVolume && this.DataModel.AvailableDrives.First(volumeMember => volumeMember.Model.ArrayId.Equals(this.DataModel.CurrentVolume.Model.ArrayId)).Model.ScsiAddress.Host != drive.Model.ScsiAddress.Host)
                    {
                        drive.IsDriveEnabled = false;
                        driveAvailabilityString.AppendLine(L10N.IAStorUI.U_8_0_114);
                    }

                    // Enabled drives keep an empty reason, so the accumulated text is attached
                    // only when something failed.
                    if (!drive.IsDriveEnabled)
                    {
                        drive.ActionDisabledReason = driveAvailabilityString.ToString();
                    }
                }
            }
            else /* If any drive(s) is(are) Selected */
            {
                // disable the drives that are not selected
                foreach (var drive in this.DrivesAvailableForJournaling.Where(drive => !drive.IsDriveSelected))
                {
                    // While a selection exists, every unselected candidate is disabled and
                    // selected drives keep their earlier state. Clearing the selection sends the
                    // next call through the branch above, which re-enables and re-checks every
                    // candidate.
                    drive.IsDriveEnabled = false;
                }
            }
        }

        /// <summary>
        /// Set ViewModel member to chosen value.
        /// </summary>
        /// <param name="policyViewModel">PolicyViewModel selected by user.</param>
        protected internal void SelectPolicy(RaidWriteHoleViewModel policyViewModel)
        {
            // The policy field stays null until OnLoaded or a radio-button click sets it.
            this.selectedRwhPolicy = policyViewModel.RwhPolicy;
            // The journaling-drive grid is shown only for the journaling policy.
            this.JournalingDriveVisibility = this.selectedRwhPolicy == ssi_rwh_policy.ALL_STRIPE_WITH_JOURNALING;
            this.UpdateOkButton();
        }

        /// <summary>
        /// Event handler for when the default affirmative button is clicked (mouse).
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Mouse event args.</param>
        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            this.SetPositiveResult();
            // Marking the event handled stops it routing further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Called when a key is pressed in the Dialog.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Key event args.</param>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            // For affirmative button, only when the button is enabled (hence clickable)
            if (e.Key == Key.Return && this.OkButton.IsEnabled)
            {
                // Return is honoured only while OkButton is enabled, so a keyboard submit meets
                // the same conditions as a click. Any other key, or Return while OK is disabled,
                // is not passed to the base handler.
                this.SetPositiveResult();
                base.AffirmativeKeyHandler(sender, e);
            }
        }

        /// <summary>
        /// Creates negative result of dialog.
        /// </summary>
        /// <returns>Negative result of input dialog.</returns>
        protected override Tuple<ssi_rwh_policy?, Guid> CreateNegativeResult()
        {
            // A null policy together with Guid.Empty marks the cancelled outcome.
            return new Tuple<ssi_rwh_policy?, Guid>(null, Guid.Empty);
        }

        /// <summary>
        /// Class-specific actions to take when dialog is loading.
        /// </summary>
        protected override void OnLoaded()
        {
            // Populate button text
            this.AffirmativeButtonText = this.DialogSettings.AffirmativeButtonText;
            // The text comes from the settings passed to the constructor and replaces the
            // registered defaults "OK" and "Cancel".
            this.NegativeButtonText = this.DialogSettings.NegativeButtonText;

            // Set policies available for the RWH mode change operation
            RaidLevelViewModel raidLevelViewModel = this.DataModel.CurrentController.SupportedRaidLevels.FirstOrDefault(level => level.RaidLevel == ssi_raid_level.RAID5);

            if (raidLevelViewModel == null)
            {
                // If the controller lists no RAID5 support, the method returns before adding modes
                // or refreshing OK, so EnableOkButton keeps its default of false.
                return;
            }

            // The volume's current policy is excluded, and Contains prevents duplicates if the
            // dialog loads again before its list is cleared. For example, with supported modes
            // DISTRIBUTED, ALL_STRIPES and ALL_STRIPE_WITH_JOURNALING and a current policy of
            // DISTRIBUTED, two modes are added.
            this.AvailableRwhModes.AddRange(raidLevelViewModel.SupportedRwhModes.Where(rwh => rwh.RwhPolicy != this.DataModel.CurrentVolume.Model.RwhPolicy && !this.AvailableRwhModes.Contains(rwh)));

            // Reset the selection parameter and unselect raid write hole mode
            foreach (var mode in this.AvailableRwhModes)
            {
                // The mode objects come from the controller's supported list, so they may still
                // carry IsSelected from an earlier use.
                mode.IsSelected = false;
            }

            // Set the current selection shown 1st to RAID WRITE HOLE selection
            this.selectedRwhPolicy = this.AvailableRwhModes.First().RwhPolicy;
            this.AvailableRwhModes.First().IsSelected = true;  // select the 1st mode available

            // The policy field was set directly rather than through SelectPolicy, so the OK state
            // is refreshed explicitly here.
            this.UpdateOkButton();
        }

        private void ChangeRwhModeDialog_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing on unload lets the next OnLoaded rebuild the list against whatever the
            // volume's policy is then.
            this.AvailableRwhModes.Clear();
        }

        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            // Runs the checks once the grid exists, because the pipelines may have fired before
            // the grid was loaded.
            this.UpdateDrivesForJournalingAvailability();
        }

        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection in the shared data model keeps it from carrying over to other
            // views, and it also feeds the selected-drive pipeline.
            this.DataModel.UnselectAllDrives();
        }

        private void SelectRaidWriteHoleMode(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag is expected to hold the RaidWriteHoleViewModel it
            // represents.
            this.SelectPolicy((RaidWriteHoleViewModel)((RadioButton)e.Source).Tag);
        }

        private void SetPositiveResult()
        {
            // Set the result
            Guid driveId = this.selectedRwhPolicy == ssi_rwh_policy.ALL_STRIPE_WITH_JOURNALING && this.SelectedDrivesForJournaling.Count > 0 ? this.SelectedDrivesForJournaling[0].Model.Id : Guid.Empty;
            this.SetResult(new Tuple<ssi_rwh_policy?, Guid>(this.selectedRwhPolicy, driveId));
        }

        private void UpdateActionAvailability()
        {
            if (!this.DataModel.IsCurrentVolumeValid)
            {
                // If the volume is no longer valid, the dialog closes without an error and the
                // checks below are skipped.
                this.CloseDialog();
                return;
            }

            // Close dialog when operation is not allowed
            if (this.selectedRwhPolicy == this.DataModel.CurrentVolume.Model.RwhPolicy || this.DataModel.CurrentVolume.Model.RaidLevel != ssi_raid_level.RAID5 || VolumeViewModel.IsVolumeBusy(this.DataModel.CurrentVolume.Model))
            {
                // Closes with an error when the volume already has the chosen policy, is no longer
                // RAID5, or is busy, for instance after another change made outside this dialog.
                this.CloseDialogWithError();
            }
        }

        private void UpdateOkButton()
        {
            // The tooltip is cleared on every pass; only the journaling case without a drive sets
            // it again.
            this.OkButtonTooltip = string.Empty;

            if (this.selectedRwhPolicy != null)
            {
                switch (this.selectedRwhPolicy)
                {
                    // These two policies need no journaling drive, so OK is enabled at once.
                    case ssi_rwh_policy.DISTRIBUTED:
                    case ssi_rwh_policy.ALL_STRIPES:
                        this.EnableOkButton = true;
                        break;

                    case ssi_rwh_policy.ALL_STRIPE_WITH_JOURNALING:
                        // The journaling policy needs at least one selected drive.
                        if (this.SelectedDrivesForJournaling.Count > 0)
                        {
                            this.EnableOkButton = true;
                            break;
                        }

                        if (this.SelectedDrivesForJournaling.Count == 0)
                        {
                            // The tooltip explains why OK stays disabled.
                            this.OkButtonTooltip = L10N.IAStorUI.U_5_0_6;
                            this.EnableOkButton = false;
                            break;
                        }

                        break;

                    default:
                        // Any other policy value keeps OK disabled.
                        this.EnableOkButton = false;
                        break;
                }
            }
            else
            {
                // A null policy, before OnLoaded or any click has chosen one, keeps OK disabled.
                this.EnableOkButton = false;
            }
        }

        #region Dependency Properties and Static Constructors

        /// <summary>
        /// AvailableRwhModes dependency property.
        /// </summary>
        public static readonly DependencyProperty AvailableRwhModesProperty =
            DependencyProperty.Register("AvailableRwhModes", typeof(ObservableCollection<RaidWriteHoleViewModel>), typeof(ChangeRwhModeDialog));

        /// <summary>
        /// EnableOkButton dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register("EnableOkButton", typeof(bool), typeof(ChangeRwhModeDialog), new PropertyMetadata(false));

        /// <summary>
        /// Stays false until the first change set from the candidate pipeline arrives.
        /// </summary>
        public static readonly DependencyProperty JournalingDriveAvailableProperty =
            DependencyProperty.Register("JournalingDriveAvailable", typeof(bool), typeof(ChangeRwhModeDialog), new PropertyMetadata(false));

        /// <summary>
        /// The default of false keeps the journaling-drive section hidden until SelectPolicy picks
        /// the journaling policy.
        /// </summary>
        public static readonly DependencyProperty JournalingDriveVisibilityProperty =
            DependencyProperty.Register("JournalingDriveVisibility", typeof(bool), typeof(ChangeRwhModeDialog), new PropertyMetadata(false));

        /// <summary>
        /// AffirmativeButtonText dependency property.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register("AffirmativeButtonText", typeof(string), typeof(ChangeRwhModeDialog), new PropertyMetadata("OK"));

        /// <summary>
        /// NegativeButtonText dependency property.
        /// </summary>
        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register("NegativeButtonText", typeof(string), typeof(ChangeRwhModeDialog), new PropertyMetadata("Cancel"));

        /// <summary>
        /// OkButtonTooltip dependency property.
        /// </summary>
        public static readonly DependencyProperty OkButtonTooltipProperty =
            DependencyProperty.Register("OkButtonTooltip", typeof(string), typeof(ChangeRwhModeDialog), new PropertyMetadata(default(string)));

        /// <summary>
        /// Assigned once through Bind(out ...) in the constructor, which is allowed for a readonly
        /// field.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableForJournaling;

        private readonly ReadOnlyObservableCollection<DriveViewModel> selectedDrivesForJournaling;

        /// <summary>
        /// Nullable, and null means that no mode has been chosen yet.
        /// </summary>
        private ssi_rwh_policy? selectedRwhPolicy;

        #endregion
    }
}
