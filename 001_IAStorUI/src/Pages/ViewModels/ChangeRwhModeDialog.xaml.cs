/*
 * Dialog that lets the user pick a new RAID write-hole policy for the current RAID 5 volume and,
 * for write-back journaling, a drive to journal on. Three subscriptions set up in the constructor
 * keep the candidate drives, the selected drives and the volume checks in step with the shared
 * data model. Changes in the drive lists re-run UpdateDrivesForJournalingAvailability, and changes
 * in the selection also re-run UpdateOkButton. OnLoaded fills the mode choices and preselects one,
 * the radio buttons route through SelectPolicy, and the affirmative handlers build the result from
 * selectedRwhPolicy and the selected drives before calling the base handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Components.Interfaces;
using DynamicData;
using DynamicData.Binding;
using IAStorUI.Model.Helpers;
using IAStorUI.Pages.ViewModels;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using L10N = L10N.IAStorUI;
using Tuple = System.Tuple;
using Guid = SSI_Managed.Guid;

namespace IAStorUI.Pages.ViewModels
{
    public partial class ChangeRwhModeDialog : ChangeRwhModeConcreteInputDialog
    {
        /// <summary>
        /// Dependency properties back the values the XAML binds to; these defaults apply until
        /// OnLoaded copies the captions from DialogSettings.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty = DependencyProperty.Register(
            nameof(AffirmativeButtonText),
            typeof(string),
            typeof(ChangeRwhModeDialog),
            new PropertyMetadata("OK"));

        /// <summary>
        /// Null until OnLoaded finds RAID 5 on the controller; after that it holds the controller's
        /// RAID 5 write-hole modes minus the volume's current one.
        /// </summary>
        public static readonly DependencyProperty AvailableRwhModesProperty = DependencyProperty.Register(
            nameof(AvailableRwhModes),
            typeof(List<RaidWriteHoleViewModel>),
            typeof(ChangeRwhModeDialog),
            new PropertyMetadata(null));

        /// <summary>
        /// Set only by UpdateOkButton; it starts false, so OK stays disabled until a valid policy
        /// is chosen.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty = DependencyProperty.Register(
            nameof(EnableOkButton),
            typeof(bool),
            typeof(ChangeRwhModeDialog),
            new PropertyMetadata(false));

        /// <summary>
        /// True while at least one drive passes the candidate filter; only the candidate
        /// subscription sets it.
        /// </summary>
        public static readonly DependencyProperty JournalingDriveAvailableProperty =
            DependencyProperty.Register(
                nameof(JournalingDriveAvailable),
                typeof(bool),
                typeof(ChangeRwhModeDialog),
                new PropertyMetadata(false));

        /// <summary>
        /// Set in SelectPolicy and true only when write-back journaling is the chosen policy.
        /// </summary>
        public static readonly DependencyProperty JournalingDriveVisibilityProperty =
            DependencyProperty.Register(
                nameof(JournalingDriveVisibility),
                typeof(bool),
                typeof(ChangeRwhModeDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(
            nameof(NegativeButtonText),
            typeof(string),
            typeof(ChangeRwhModeDialog),
            new PropertyMetadata("Cancel"));

        /// <summary>
        /// UpdateOkButton clears this on each run and fills it only when journaling is chosen with
        /// no drive selected.
        /// </summary>
        public static readonly DependencyProperty OkButtonTooltipProperty = DependencyProperty.Register(
            nameof(OkButtonTooltip),
            typeof(string),
            typeof(ChangeRwhModeDialog),
            new PropertyMetadata(null));

        /// <summary>
        /// Assigned once through Bind's out parameter; its contents follow the filter output while
        /// the field itself never changes.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableForJournaling;

        /// <summary>
        /// Holds every drive in DrivesSource whose IsDriveSelected is set, not only journaling
        /// candidates.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> selectedDrivesForJournaling;

        /// <summary>
        /// Null until OnLoaded or SelectPolicy sets it; while it is null, UpdateOkButton falls to
        /// its default branch and keeps OK disabled.
        /// </summary>
        private ssi_rwh_policy? selectedRwhPolicy;

        internal ChangeRwhModeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            // Do not initialize component in unit tests    
            if (!UxConfiguration.IsTestConfiguration)
            {
                // Without this call, named XAML elements such as DrivesDataGrid are not created.
                InitializeComponent();
            }

            // Journaling candidates are drives on the current controller that are free, in normal
            // status, not a system drive, and of a known type.
            // AutoRefresh re-runs the filter when Status or Usage changes, so drives join or leave
            // the list live. ObserveOn keeps the bound collection on the UI thread for the grid.
            CleanUp.Add(
                DataModel.DrivesSource.Connect()
                    .AutoRefresh(drive => drive.Model.Status)
                    .AutoRefresh(drive => drive.Model.Usage)
                    .Filter(
                        drive => drive.ControllerFriendlyName == DataModel.CurrentController?.ControllerFriendlyName
                                 && drive.Model.Usage == ssi_drive_usage.SSI_DU_Free
                                 && drive.Model.Status == ssi_drive_status.SSI_DS_Normal
                                 && !drive.Model.SystemDrive && drive.Model.Type != ssi_drive_type.SSI_DT_Unknown)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out drivesAvailableForJournaling)
                    .Subscribe(
                        _ =>
                        {
                            // Recomputed on every change set, so the flag tracks the list as
                            // drives join or leave it.
                            JournalingDriveAvailable = DrivesAvailableForJournaling.Count > 0;

                            // New or changed candidates need their block size, size and host
                            // checks applied.
                            UpdateDrivesForJournalingAvailability();
                        }));

            // Tracks selection. AutoRefresh on IsDriveSelected lets a checkbox toggle add a drive
            // to this list or remove it.
            CleanUp.Add(
                DataModel.DrivesSource.Connect()
                    .AutoRefresh(drive => drive.IsDriveSelected)
                    .Filter(drive => drive.IsDriveSelected)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out selectedDrivesForJournaling)
                    .Subscribe(
                        _ =>
                        {
                            // The method branches on DataModel.SelectedDrivesCount: at zero every
                            // candidate is re-checked, and otherwise each unselected candidate is
                            // disabled, which limits the choice to drives already picked.
                            UpdateDrivesForJournalingAvailability();

                            // With journaling chosen, whether OK is enabled depends on the
                            // selection count.
                            UpdateOkButton();
                        }));

            // WhenAnyValue also emits the current values on subscription, so the volume is checked
            // at once. At that point selectedRwhPolicy is still null, so the dialog closes only if
            // the volume is invalid, not RAID 5, or busy; later changes to the volume re-run the
            // same checks.
            CleanUp.Add(
                this.WhenAnyValue(
                        property => property.DataModel.IsCurrentVolumeValid,
                        property => property.DataModel.CurrentVolume.Model.RwhPolicy,
                        property => property.DataModel.CurrentVolume.Model.State,
                        property => property.DataModel.CurrentVolume.Model.RaidLevel)
                    .Subscribe(_ => { UpdateActionAvailability(); }));
        }

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public List<RaidWriteHoleViewModel> AvailableRwhModes
        {
            get => (List<RaidWriteHoleViewModel>)GetValue(AvailableRwhModesProperty);
            set => SetValue(AvailableRwhModesProperty, value);
        }

        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableForJournaling
        {
            get => drivesAvailableForJournaling;
        }

        public bool EnableOkButton
        {
            get => (bool)GetValue(EnableOkButtonProperty);
            set => SetValue(EnableOkButtonProperty, value);
        }

        public bool JournalingDriveAvailable
        {
            get => (bool)GetValue(JournalingDriveAvailableProperty);
            set => SetValue(JournalingDriveAvailableProperty, value);
        }

        public bool JournalingDriveVisibility
        {
            get => (bool)GetValue(JournalingDriveVisibilityProperty);
            set => SetValue(JournalingDriveVisibilityProperty, value);
        }

        public string NegativeButtonText
        {
            get => (string)GetValue(NegativeButtonTextProperty);
            set => SetValue(NegativeButtonTextProperty, value);
        }

        public string OkButtonTooltip
        {
            get => (string)GetValue(OkButtonTooltipProperty);
            set => SetValue(OkButtonTooltipProperty, value);
        }

        public ReadOnlyObservableCollection<DriveViewModel> SelectedDrivesForJournaling
        {
            get => selectedDrivesForJournaling;
        }

        /// <summary>
        ///     Wrapper method to force dialog loading when it was not shown before.
        /// </summary>
        public void Load() => OnLoaded();

        /// <summary>
        /// Sets IsDriveEnabled and ActionDisabledReason on each journaling candidate. With no drive
        /// selected, every candidate is reset and re-checked. Once a drive is selected, unselected
        /// candidates are only disabled, so any reason text they already have stays as it was.
        /// </summary>
        public void UpdateDrivesForJournalingAvailability()
        {
            // Uses the data model's count, not SelectedDrivesForJournaling.Count, to choose the
            // branch.
            if (DataModel.SelectedDrivesCount == 0)
            {
                foreach (DriveViewModel drive in DrivesAvailableForJournaling)
                {
                    // Resetting first lets a drive that failed an earlier pass become eligible
                    // again if its conditions have changed.
                    drive.IsDriveEnabled = true;
                    drive.ActionDisabledReason = string.Empty;

                    // Built for every drive but stored only when a check fails: a shared heading
                    // line followed by one line for each failed check.
                    StringBuilder actionDisabledReason = new StringBuilder();

                    actionDisabledReason.AppendLine(L10N.U_8_0_81);

                    // The journaling drive must report the same logical block size as the volume.
                    if (!drive.Model.LogicalBlockSize.Equals(
                        DataModel.CurrentVolume.Model.LogicalBlockSize))
                    {
                        drive.IsDriveEnabled = false;
                        actionDisabledReason.AppendLine(L10N.U_8_0_118);
                    }

                    // 1.5 GiB minimum
                    if (drive.Model.TotalSize < 1610612736UL)
                    {
                        // A drive of exactly 1610612736 bytes passes this check, and one byte
                        // smaller fails.
                        drive.IsDriveEnabled = false;

                        actionDisabledReason.AppendLine(L10N.U_8_0_122);
                    }

                    // For a system volume, the candidate must share its SCSI host with the first
                    // drive in AvailableDrives whose ArrayId matches the volume's array.
                    if (DataModel.CurrentVolume.Model.SystemVolume &&
                        !DataModel.AvailableDrives.First(
                            volumeMember => volumeMember.Model.ArrayId.Equals(
                                DataModel.CurrentVolume.Model.ArrayId))
                            .Model.ScsiAddress.Host.Equals(drive.Model.ScsiAddress.Host))
                    {
                        drive.IsDriveEnabled = false;
                        actionDisabledReason.AppendLine(L10N.U_8_0_114);
                    }

                    // Enabled drives keep the empty reason set above, so the heading line is never
                    // shown on its own.
                    if (!drive.IsDriveEnabled)
                    {
                        drive.ActionDisabledReason = actionDisabledReason.ToString();
                    }
                }
            }
            else
            {
                foreach (DriveViewModel drive in DrivesAvailableForJournaling)
                {
                    // This branch only disables drives, so a selected drive keeps whatever state
                    // the last zero-selection pass gave it.
                    if (!drive.IsDriveSelected)
                    {
                        drive.IsDriveEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Records the chosen mode, shows the drive picker only for write-back journaling, and
        /// refreshes the OK state.
        /// </summary>
        protected internal void SelectPolicy(RaidWriteHoleViewModel policyViewModel)
        {
            selectedRwhPolicy = policyViewModel.RwhPolicy;
            JournalingDriveVisibility = selectedRwhPolicy == ssi_rwh_policy.SSI_WRITE_BACK_JOURNALING;

            UpdateOkButton();
        }

        protected override void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            // The result is stored before the base handler runs so that it is already set when the
            // base acts on it. Handled stops the click from routing further.
            SetPositiveResult();
            base.AffirmativeHandler(sender, e);
            e.Handled = true;
        }

        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            // Uses the same order as the click path, for keyboard confirmation.
            SetPositiveResult();
            base.AffirmativeKeyHandler(sender, e);
        }

        /// <summary>
        /// A null policy marks cancellation. Guid.Empty here matches the id that a positive result
        /// carries when no journaling drive applies.
        /// </summary>
        protected override Tuple<ssi_rwh_policy?, Guid> CreateNegativeResult() =>
            Tuple.Create<ssi_rwh_policy?, Guid>(null, Guid.Empty);

        /// <summary>
        /// Copies the button captions, then offers every RAID 5 write-hole mode except the volume's
        /// current one and preselects the first. If the controller lists no RAID 5 level, it
        /// returns early, leaving AvailableRwhModes null and OK disabled.
        /// </summary>
        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;

            // The type pattern also rejects the null that FirstOrDefault returns when no RAID 5
            // entry exists.
            if (!(DataModel.CurrentController.SupportedRaidLevels.FirstOrDefault(
                    level => level.RaidLevel == ssi_raid_level.SSI_RL_RAID5) is RaidLevelViewModel raid5))
            {
                return;
            }

            // For example, if RAID 5 supports three modes and the volume uses one of them, two
            // remain and the first of those is preselected.
            AvailableRwhModes = raid5.SupportedRwhModes.Where(
                rwh => rwh.RwhPolicy != DataModel.CurrentVolume.Model.RwhPolicy).ToList();

            foreach (RaidWriteHoleViewModel rwhModeViewModel in AvailableRwhModes)
            {
                // These are the controller's own view model objects, so a selection from an
                // earlier use is cleared before one is set.
                rwhModeViewModel.IsSelected = false;
            }

            // Assumes at least one mode other than the current one remains.
            selectedRwhPolicy = AvailableRwhModes.First().RwhPolicy;
            AvailableRwhModes.First().IsSelected = true;

            UpdateOkButton();
        }

        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Candidates may have loaded before the grid, so their enabled state and reasons are
            // applied again once the grid exists.
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            UpdateDrivesForJournalingAvailability();
        }

        /// <summary>
        /// Clears the shared model's drive selection when the grid goes away, so the picks made
        /// here are not left behind.
        /// </summary>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e) => DataModel.UnselectAllDrives();

        private void SelectRaidWriteHoleMode(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag holds its RaidWriteHoleViewModel; the cast expects the event
            // source to be that radio button.
            SelectPolicy((RaidWriteHoleViewModel)((System.Windows.Controls.RadioButton)e.Source).Tag);
        }

        private void SetPositiveResult()
        {
            // The drive id is filled only for journaling with at least one selection, and with
            // several selected, element 0 is used. Every other case sends Guid.Empty.
            Guid journalingDriveId = selectedRwhPolicy == ssi_rwh_policy.SSI_WRITE_BACK_JOURNALING
                                     && SelectedDrivesForJournaling.Count > 0
                ? SelectedDrivesForJournaling[0].Model.Id
                : Guid.Empty;
            SetResult(Tuple.Create(selectedRwhPolicy, journalingDriveId));
        }

        private void UpdateActionAvailability()
        {
            // An invalid volume closes the dialog plainly. A volume that already has the chosen
            // policy, is no longer RAID 5, or is busy closes it with an error.
            if (!DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            // Nullable Equals is false while selectedRwhPolicy is null, so before any choice only
            // the other two tests can trigger a close.
            if (selectedRwhPolicy.Equals(DataModel.CurrentVolume.Model.RwhPolicy) ||
                DataModel.CurrentVolume.Model.RaidLevel != ssi_raid_level.SSI_RL_RAID5 ||
                VolumeViewModel.IsVolumeBusy(DataModel.CurrentVolume.Model))
            {
                CloseDialogWithError();
            }
        }

        private void UpdateOkButton()
        {
            // Cleared first so an old hint does not linger after the selection changes.
            OkButtonTooltip = string.Empty;

            // Relies on enum order: any policy valued below write-back journaling is accepted
            // without a drive. For example, journaling with one selected drive enables OK, and
            // journaling with none shows the hint and disables OK. A null policy, or one valued
            // above journaling, falls to default.
            switch (selectedRwhPolicy)
            {
                case ssi_rwh_policy.SSI_WRITE_BACK_JOURNALING
                    when SelectedDrivesForJournaling.Count > 0:
                case ssi_rwh_policy policy
                    when policy < ssi_rwh_policy.SSI_WRITE_BACK_JOURNALING:
                    EnableOkButton = true;
                    break;
                case ssi_rwh_policy.SSI_WRITE_BACK_JOURNALING
                    when SelectedDrivesForJournaling.Count == 0:
                    OkButtonTooltip = L10N.U_5_0_6;
                    EnableOkButton = false;
                    break;
                default:
                    EnableOkButton = false;
                    break;
            }
        }
    }
}
