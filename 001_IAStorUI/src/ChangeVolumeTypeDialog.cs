/*
 * Runs a dialog that migrates the current volume to another RAID level, optionally adding drives,
 * choosing a strip size and renaming it. The constructor wires reactive subscriptions: a filtered
 * live view of drives that can be added, plus watchers on the selected-drive count, the typed name
 * and the volume's state. Most refreshes funnel through UpdateAvailableRaidLevels, which calls
 * UpdateSupportedStripSizes, which calls UpdateOkButton, so the OK state follows every change. The
 * shared field selectedRaidLevel links these steps and the result. Confirming returns level, added
 * drive ids, strip size and name; cancelling returns nulls and an empty id list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using IAStorCommon.Utils;
using IAStorUI.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Guid = SSI_Managed.Guid;

namespace IAStorUI
{
    public partial class ChangeVolumeTypeDialog : ChangeVolumeTypeConcreteInputDialog, IDataErrorInfo
    {
        /// <summary>
        /// OnLoaded replaces this default with the text from DialogSettings.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register("AffirmativeButtonText", typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata("OK"));

        public static readonly DependencyProperty AreDrivesToBeAddedAvailableProperty =
            DependencyProperty.Register("AreDrivesToBeAddedAvailable", typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty AvailableRaidLevelsProperty =
            DependencyProperty.Register("AvailableRaidLevels", typeof(ObservableCollection<RaidLevelViewModel>), typeof(ChangeVolumeTypeDialog));

        public static readonly DependencyProperty AvailableStripSizesProperty =
            DependencyProperty.Register("AvailableStripSizes", typeof(ObservableCollection<StripSizeViewModel>), typeof(ChangeVolumeTypeDialog));

        public static readonly DependencyProperty DisplayMediaWarningProperty =
            DependencyProperty.Register("DisplayMediaWarning", typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplaySizeWarningProperty =
            DependencyProperty.Register("DisplaySizeWarning", typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));

        /// <summary>
        /// Starts false and becomes true only when UpdateOkButton passes all of its checks and
        /// DialogHelpers allows it.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register("EnableOkButton", typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDrivesSelectionVisibleProperty =
            DependencyProperty.Register("IsDrivesSelectionVisible", typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register("NegativeButtonText", typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata("Cancel"));

        public static readonly DependencyProperty OkButtonTooltipProperty =
            DependencyProperty.Register("OkButtonTooltip", typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedStripSizeProperty =
            DependencyProperty.Register("SelectedStripSize", typeof(StripSizeViewModel), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty VolumeNameProperty =
            DependencyProperty.Register("VolumeName", typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));

        /// <summary>
        /// Filled by the DynamicData Bind call in the constructor and kept in sync with the
        /// filtered drive source from then on.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableToBeAdded;
        /// <summary>
        /// Target level, shared by the strip-size, OK-button and result logic. It is set by either
        /// SelectRaidLevel, or by UpdateAvailableRaidLevels when still null. While null, strip
        /// sizes are not loaded and OK stays disabled.
        /// </summary>
        private RaidLevelViewModel selectedRaidLevel;

        internal ChangeVolumeTypeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow,
            MetroDialogSettings settings) : base(dataModel, parentWindow, settings)
        {
            // Under the test configuration, XAML-named elements such as OkButton, DrivesDataGrid
            // and NewVolumeNameTextBox are never created.
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }
            // Starting from the current name makes the indexer report no error and lets
            // UpdateOkButton skip name validation until the user edits it.
            VolumeName = DataModel.CurrentVolume.Model.Name;

            // Both collections must exist before the subscriptions below, because WhenAnyValue
            // emits its current value on subscribe and so runs the update methods during
            // construction.
            AvailableRaidLevels = new ObservableCollection<RaidLevelViewModel>();
            AvailableStripSizes = new ObservableCollection<StripSizeViewModel>();

            // AutoRefresh on Status and Usage re-runs the filter when either changes, so drives
            // move in and out of the list. Results are marshalled to the UI thread before binding.
            // Each change recomputes the levels, because support depends on how many drives can be
            // added.
            CleanUp.Add(DataModel.DrivesSource
                .Connect()
                .AutoRefresh(drive => drive.Model.Status)
                .AutoRefresh(drive => drive.Model.Usage)
                .Filter(drive => drive.IsMemberDrive(DataModel.CurrentController) && drive.IsAvailableForAction())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out drivesAvailableToBeAdded)
                .Subscribe(_ =>
                {
                    UpdateAvailableRaidLevels();
                    IsDrivesSelectionVisible = DrivesAvailableToBeAdded.Count > 0;
                }));

            // Raid levels are refreshed first so that selectedRaidLevel is settled before the OK
            // button, warnings and strip sizes read it.
            CleanUp.Add(this
                .WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                .Subscribe(_ =>
                {
                    UpdateAvailableRaidLevels();
                    UpdateDrivesAvailableToBeAddedAvailability();
                    UpdateOkButton();
                    UpdateWarningMessages();
                    UpdateSupportedStripSizes();
                }));

            CleanUp.Add(this
                .WhenAnyValue(property => property.VolumeName.Length)
                .Subscribe(_ =>
                {
                    UpdateOkButton();
                }));

            // Each change in the addable count re-evaluates every drive's disabled status.
            CleanUp.Add(this
                .WhenAnyValue(property => property.DrivesAvailableToBeAdded.Count)
                .Subscribe(_ =>
                {
                    UpdateDrivesAvailableToBeAddedAvailability();
                    AreDrivesToBeAddedAvailable = DrivesAvailableToBeAdded.Any();
                }));

            // Any change in validity, volume count, state or name of the current volume re-checks
            // whether the dialog may stay open.
            CleanUp.Add(this
                .WhenAnyValue(property => property.DataModel.IsCurrentVolumeValid,
                    property => property.DataModel.AvailableVolumes.Count,
                    property => property.DataModel.CurrentVolume.Model.State,
                    property => property.DataModel.CurrentVolume.Model.Name)
                .Subscribe(_ =>
                {
                    UpdateActionAvailability();
                }));
        }

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public bool AreDrivesToBeAddedAvailable
        {
            get => (bool)GetValue(AreDrivesToBeAddedAvailableProperty);
            set => SetValue(AreDrivesToBeAddedAvailableProperty, value);
        }

        public ObservableCollection<RaidLevelViewModel> AvailableRaidLevels
        {
            get => (ObservableCollection<RaidLevelViewModel>)GetValue(AvailableRaidLevelsProperty);
            set => SetValue(AvailableRaidLevelsProperty, value);
        }

        public ObservableCollection<StripSizeViewModel> AvailableStripSizes
        {
            get => (ObservableCollection<StripSizeViewModel>)GetValue(AvailableStripSizesProperty);
            set => SetValue(AvailableStripSizesProperty, value);
        }

        public bool DisplayMediaWarning
        {
            get => (bool)GetValue(DisplayMediaWarningProperty);
            set => SetValue(DisplayMediaWarningProperty, value);
        }

        public bool DisplaySizeWarning
        {
            get => (bool)GetValue(DisplaySizeWarningProperty);
            set => SetValue(DisplaySizeWarningProperty, value);
        }

        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableToBeAdded => drivesAvailableToBeAdded;

        public bool EnableOkButton
        {
            get => (bool)GetValue(EnableOkButtonProperty);
            set => SetValue(EnableOkButtonProperty, value);
        }

        /// <summary>
        /// Validation errors are reported only per property, through the indexer below.
        /// </summary>
        public string Error => string.Empty;

        public bool IsDrivesSelectionVisible
        {
            get => (bool)GetValue(IsDrivesSelectionVisibleProperty);
            set => SetValue(IsDrivesSelectionVisibleProperty, value);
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

        public StripSizeViewModel SelectedStripSize
        {
            get => (StripSizeViewModel)GetValue(SelectedStripSizeProperty);
            set => SetValue(SelectedStripSizeProperty, value);
        }

        public string VolumeName
        {
            get => (string)GetValue(VolumeNameProperty);
            set => SetValue(VolumeNameProperty, value);
        }

        /// <summary>
        /// Only VolumeName is validated. An unchanged name is accepted, and any other name is
        /// turned into the helper's validation message. An empty string means no error.
        /// </summary>
        public string this[string columnName] =>
            columnName == nameof(VolumeName)
                ? DataModel.CurrentVolume.Model.Name == VolumeName
                    ? string.Empty
                    : DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName).VolumeNameValidationToString()
                : string.Empty;

        /// <summary>
        /// First throws if raidLevel is not already in AvailableRaidLevels. The IsSelected flags
        /// are not changed here.
        /// </summary>
        public void SelectRaidLevel(ssi_raid_level raidLevel)
        {
            selectedRaidLevel = AvailableRaidLevels.First(level => level.RaidLevel.Equals(raidLevel));

            UpdateSupportedStripSizes();
        }

        public void UpdateAvailableRaidLevels()
        {
            // Only appends migration targets that differ from the current level and are not yet
            // listed. Nothing is removed, so the list grows until the Unloaded handler clears it.
            AvailableRaidLevels.AddRange(
                DataModel.CurrentVolume.GetRaidLevelsSupportedForMigration(DataModel, -1).Where(level =>
                    level.RaidLevel != DataModel.CurrentVolume.Model.RaidLevel &&
                    !AvailableRaidLevels.Contains(level))
            );

            foreach (var raidLevelToMigrate in AvailableRaidLevels)
            {
                var descriptor = DataModel.CurrentController.Model.RaidLevelDescriptors[DataModel.CurrentVolume.Model.RaidLevel]
                    .MigrationDescriptors
                    .FirstOrDefault(descriptor => descriptor.TargetRaidLevel.Equals(raidLevelToMigrate.RaidLevel));

                // Lifted comparison: a missing descriptor gives null, and null <= n is false.
                // Example: a minimum of 2 extra drives with 1 addable drive gives false.
                raidLevelToMigrate.IsSupportedForTypeChange =
                    descriptor?.MinAdditionalDriveCount <= DrivesAvailableToBeAdded.Count;

                // Every flag is cleared here, and only the selected level is re-marked below.
                raidLevelToMigrate.IsSelected = false;
            }

            if (!AvailableRaidLevels.Any())
            {
                return;
            }

            // An earlier choice is kept even if it is no longer supported. Otherwise the first
            // supported level is picked, and the method returns when none is supported.
            selectedRaidLevel ??=
                AvailableRaidLevels.FirstOrDefault(raidLevel => raidLevel.IsSupportedForTypeChange);

            if (selectedRaidLevel is null)
            {
                return;
            }

            // Matches by equality, so selectedRaidLevel must be one of the listed items, or First
            // throws.
            AvailableRaidLevels.First(level => level.Equals(selectedRaidLevel)).IsSelected = true;
            UpdateSupportedStripSizes();
        }

        /// <summary>
        /// Recomputes each addable drive's disabled state through DialogHelpers, passing null as
        /// the third argument.
        /// </summary>
        public void UpdateDrivesAvailableToBeAddedAvailability()
        {
            foreach (var drive in DrivesAvailableToBeAdded)
            {
                DialogHelpers.UpdateDriveDisabledStatus(DataModel, drive, null);
            }

            AreDrivesToBeAddedAvailable = DrivesAvailableToBeAdded.Any();
        }

        public void UpdateOkButton()
        {
            // && binds tighter than ||, so name validation applies only when the name differs from
            // the current one. On this early return OkButtonTooltip keeps its previous value.
            if (SelectedStripSize is null ||
                selectedRaidLevel is null ||
                string.IsNullOrEmpty(VolumeName) ||
                DataModel.CurrentVolume.Model.Name != VolumeName &&
                DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName) != VolumeNameValidation.Valid)
            {
                EnableOkButton = false;
                return;
            }

            (bool enableOkButton, string okButtonTooltip) = DialogHelpers.UpdateOkButtonState(DataModel, selectedRaidLevel.RaidLevel);
            EnableOkButton = enableOkButton;
            OkButtonTooltip = okButtonTooltip;
        }
        /// <summary>
        /// Compares the current volume's member drives with the selected drives, flagging mixed
        /// capacities and mixed media types.
        /// </summary>
        public void UpdateWarningMessages()
        {
            DisplaySizeWarning = DataModel.AvailableDrives.
                Where(drive => drive.IsMemberDrive(DataModel.CurrentVolume)).WillVolumeBeMixedSizes(DataModel.SelectedDrives);

            DisplayMediaWarning = DataModel.AvailableDrives.
                Where(drive => drive.IsMemberDrive(DataModel.CurrentVolume)).WillVolumeBeMixedType(DataModel.SelectedDrives);
        }
        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            SetPositiveResult();
            e.Handled = true;
        }

        /// <summary>
        /// Enter confirms only while the OK button is enabled, and the handlers are cleaned up
        /// before the result is set.
        /// </summary>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || !OkButton.IsEnabled)
            {
                return;
            }

            CleanUpHandlers();
            SetPositiveResult();
        }

        /// <summary>
        /// Cancel yields no level, strip size or name, and an empty drive list rather than null.
        /// </summary>
        protected override Tuple<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string>
            CreateNegativeResult() =>
            Tuple.Create<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string>(null, Enumerable.Empty<Guid>(), null, null);

        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;
        }

        /// <summary>
        /// Clearing is needed because UpdateAvailableRaidLevels and UpdateSupportedStripSizes only
        /// append to these collections.
        /// </summary>
        private void ChangeVolumeTypeDialog_OnUnloaded(object sender, RoutedEventArgs e)
        {
            AvailableRaidLevels.Clear();
            AvailableStripSizes.Clear();
        }

        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            UpdateDrivesAvailableToBeAddedAvailability();
        }

        /// <summary>
        /// Unselecting changes SelectedDrivesCount, which fires the constructor's count
        /// subscription.
        /// </summary>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataModel.UnselectAllDrives();
        }

        private void SelectRaidLevel(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag carries its RaidLevelViewModel, and a Source that is not a
            // RadioButton throws InvalidCastException.
            selectedRaidLevel = (RaidLevelViewModel)((RadioButton)e.Source).Tag;

            UpdateSupportedStripSizes();
        }

        private void SetPositiveResult()
        {
            // ToArray snapshots the ids, so the result keeps them after DrivesDataGrid_OnUnloaded
            // unselects every drive.
            IEnumerable<Guid> guids = DataModel.SelectedDrives.Select(drive => drive.Model.Id).ToArray();

            if (guids.Any())
            {
                SetResult(Tuple.Create(selectedRaidLevel?.RaidLevel, guids, SelectedStripSize?.StripSize, VolumeName));
                return;
            }

            SetResult(Tuple.Create<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string>(selectedRaidLevel?.RaidLevel,
                Enumerable.Empty<Guid>(), SelectedStripSize?.StripSize, VolumeName));
        }

        private void UpdateActionAvailability()
        {
            // An invalid volume closes the dialog quietly, and a volume that is not normal closes
            // it with an error.
            if (!DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            if (!DataModel.CurrentVolume.IsNormal())
            {
                CloseDialogWithError();
            }

            // Pushes the text box value back into VolumeName on the dispatcher, so validation
            // re-runs against the volume's possibly new name.
            DataModel.CurrentDispatcher.Invoke(() => { NewVolumeNameTextBox?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource(); });
        }

        private void UpdateSupportedStripSizes()
        {
            if (selectedRaidLevel is null)
            {
                return;
            }

            // Appends the new level's strip sizes without removing sizes from a previously
            // selected level.
            AvailableStripSizes.AddRange(selectedRaidLevel.SupportedStripSizes.Where(stripSizeViewModel =>
                !AvailableStripSizes.Contains(stripSizeViewModel)));

            // Drive count is the volume's current member drives plus the selected drives. Example:
            // 2 members and 1 selected drive pass 3.
            SelectedStripSize = StorageHelpers.GetDefaultStripSize(selectedRaidLevel,
                (DataModel.DrivesUnderCurrentController.Count(drive => drive.IsMemberDrive(DataModel.CurrentVolume)) + DataModel.SelectedDrivesCount), DataModel.CurrentController);

            UpdateOkButton();
        }
    }
}
