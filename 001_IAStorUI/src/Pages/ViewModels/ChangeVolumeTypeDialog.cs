/*
 * A WPF dialog for moving the current volume to another RAID level, optionally adding free drives
 * and choosing a strip size and new name. The constructor builds a live list of free, healthy,
 * non-system drives on the current controller. It also subscribes to drive selection, name length
 * and volume state. Each change re-runs the Update methods, which recompute the eligible RAID
 * levels, strip sizes, warnings and the OK button state. The field selectedRaidLevel is shared
 * state; strip sizes and the OK button stay unset until it is chosen. OK or Enter packs the
 * choices into a tuple result, while cancel yields a tuple of nulls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using QuadaNix.Data;
using QuadaNix.Helpers;
using QuadaNix.Model.Helpers;
using QuadaNix.Validation;
using L10N;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

namespace QuadaNix.Pages.ViewModels
{
    public partial class ChangeVolumeTypeDialog : ChangeVolumeTypeConcreteInputDialog, IDataErrorInfo
    {
        internal ChangeVolumeTypeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings) :
            base(dataModel, parentWindow, settings)
        {
            // In the test configuration the XAML is not loaded, so generated element fields such
            // as NewVolumeNameTextBox stay null; UpdateActionAvailability reaches it through ?.
            // for that reason.
            if(!UxConfiguration.IsTestConfiguration)
                InitializeComponent();

            // The name starts as the volume's current name; the indexer and UpdateOkButton skip
            // name validation while it still equals that name.
            VolumeName = DataModel.CurrentVolume.Model.Name;

            // AutoRefresh re-runs the filter when a drive's Status or Usage changes, so a drive
            // that becomes used or unhealthy drops out of the list; changes are moved to the UI
            // thread before they reach the bound collection.
            CleanUp.Add(DataModel.DrivesSource.Connect()
                .AutoRefresh(drive => drive.Model.Status)
                .AutoRefresh(drive => drive.Model.Usage)
                .Filter(drive => drive.ControllerFriendlyName == DataModel.CurrentController?.ControllerFriendlyName &&
                                 !drive.Model.SystemDrive &&
                                 drive.Model.Usage == ssi_drive_usage.Free &&
                                 drive.Model.Status == ssi_drive_status.Ok &&
                                 drive.Model.Type != ssi_drive_type.None)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out drivesAvailableToBeAdded, 25)
                .Subscribe(_ =>
                {
                    // RAID level eligibility depends on how many drives can be added, so the
                    // levels are recomputed whenever the list changes.
                    UpdateAvailableRaidLevels();
                    // The drive grid is shown only while at least one drive qualifies.
                    IsDrivesSelectionVisible = DrivesAvailableToBeAdded.Count > 0;
                }));

            // The selected drive count feeds strip-size defaults, mixed-drive warnings and each
            // drive's disabled state, so all of them are refreshed together.
            CleanUp.Add(this.WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                .Subscribe(_ =>
                {
                    UpdateAvailableRaidLevels();
                    UpdateDrivesAvailableToBeAddedAvailability();
                    UpdateOkButton();
                    UpdateWarningMessages();
                    UpdateSupportedStripSizes();
                }));

            // Re-checks the OK button as the name is typed.
            CleanUp.Add(this.WhenAnyValue(property => property.VolumeName.Length)
                .Subscribe(_ => UpdateOkButton()));

            CleanUp.Add(this.WhenAnyValue(property => property.DrivesAvailableToBeAdded.Count)
                .Subscribe(_ =>
                {
                    UpdateDrivesAvailableToBeAddedAvailability();

                    AreDrivesToBeAddedAvailable = DrivesAvailableToBeAdded.Any();
                }));

            // Any change in the current volume's validity, name or state, or in the volume count,
            // re-checks whether the dialog may stay open.
            CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentVolumeValid,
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

        public List<RaidLevelViewModel> AvailableRaidLevels
        {
            get => (List<RaidLevelViewModel>)GetValue(AvailableRaidLevelsProperty);
            set => SetValue(AvailableRaidLevelsProperty, value);
        }

        public List<StripSizeViewModel> AvailableStripSizes
        {
            get => (List<StripSizeViewModel>)GetValue(AvailableStripSizesProperty);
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

        public ReadOnlyObservableCollection<DriveViewModel>
            DrivesAvailableToBeAdded => drivesAvailableToBeAdded;

        public bool EnableOkButton
        {
            get => (bool)GetValue(EnableOkButtonProperty);
            set => SetValue(EnableOkButtonProperty, value);
        }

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
        /// IDataErrorInfo indexer: only VolumeName is validated; an unchanged name always passes,
        /// and any other name is run through the helper and turned into a message, with an empty
        /// string meaning valid.
        /// </summary>
        public string this[string columnName] =>
            columnName == nameof(VolumeName)
                ? DataModel.CurrentVolume.Model.Name == VolumeName
                    ? string.Empty
                    : VolumeValidation.VolumeNameValidationToString(DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName))
                : string.Empty;

        /// <summary>
        /// Set radio button checked for given raid level
        /// </summary>
        /// <param name="raidLevel">Raid level to select</param>
        public void SelectRaidLevel(ssi_raid_level raidLevel)
        {
            // First throws if the level is not in AvailableRaidLevels.
            selectedRaidLevel = AvailableRaidLevels.First(level => level.RaidLevel.Equals(raidLevel));
            UpdateSupportedStripSizes();
        }

        public void UpdateAvailableRaidLevels()
        {
            // A fresh list is built each call from the supported migrations, with the volume's
            // current level removed so only real changes are offered.
            AvailableRaidLevels = StorageQueries.GetRaidLevelsSupportedForMigration(DataModel.CurrentVolume, DataModel, 0)
                .Where(level => level.RaidLevel != DataModel.CurrentVolume.Model.RaidLevel).ToList();

            foreach (var raidLevelToMigrate in AvailableRaidLevels)
            {
                var migrationDescriptor = DataModel.CurrentController.Model.RaidLevelDescriptors[DataModel.CurrentVolume.Model.RaidLevel]
                    .MigrationDescriptors.FirstOrDefault(descriptor =>
                        descriptor.TargetRaidLevel.Equals(raidLevelToMigrate.RaidLevel));
                // A level qualifies only if a migration descriptor exists from the current level
                // and its minimum added drives fit the addable drives; a missing descriptor gives
                // null, and a lifted comparison with null is false. Example: minimum 2 with 1
                // addable drive gives false.
                raidLevelToMigrate.IsSupportedForTypeChange = migrationDescriptor?.MinAdditionalDriveCount <= DrivesAvailableToBeAdded.Count;
                // Every flag is cleared so that only the entry chosen below ends up selected.
                raidLevelToMigrate.IsSelected = false;
            }

            if (!AvailableRaidLevels.Any())
                return;

            // An earlier choice survives recomputation; only when none exists is the first
            // qualifying level picked.
            selectedRaidLevel ??= AvailableRaidLevels.FirstOrDefault(raidLevel => raidLevel.IsSupportedForTypeChange);

            if (selectedRaidLevel is null)
                return; //None of available raid levels are supported

            // The matching entry in the new list is found through Equals and marked selected for
            // the radio buttons.
            AvailableRaidLevels.First(level => level.Equals(selectedRaidLevel)).IsSelected = true;

            UpdateSupportedStripSizes();
        }

        public void UpdateDrivesAvailableToBeAddedAvailability()
        {
            foreach (var drive in DrivesAvailableToBeAdded)
            {
                // DialogHelpers sets each addable drive's disabled state against the current data
                // model.
                DialogHelpers.UpdateDriveDisabledStatus(DataModel, drive);
            }

            AreDrivesToBeAddedAvailable = DrivesAvailableToBeAdded.Any();
        }

        /// <summary>
        /// Updates OkButton's state and explanation tooltip
        /// </summary>
        public void UpdateOkButton()
        {
            // OK stays off until a strip size and level are chosen and the name is non-empty and
            // either unchanged or reported correct; the tooltip is left as it was.
            if (SelectedStripSize is null ||
                selectedRaidLevel is null ||
                string.IsNullOrEmpty(VolumeName) ||
                (DataModel.CurrentVolume.Model.Name != VolumeName &&
                 DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName) != ssi_VolumeNameStatus.correct))
            {
                EnableOkButton = false;
                return;
            }

            (EnableOkButton, OkButtonTooltip) = DialogHelpers.UpdateOkButtonState(DataModel, selectedRaidLevel.RaidLevel);
        }

        public void UpdateWarningMessages()
        {
            // Both warnings compare the drives already in the volume's array, matched by ArrayId,
            // with the drives currently selected.
            DisplaySizeWarning = WarningHelpers.WillVolumeBeMixedSizes(
                DataModel.AvailableDrives.Where(drive => drive.Model.ArrayId.Equals(DataModel.CurrentVolume.Model.ArrayId)),
                DataModel.SelectedDrives);
            DisplayMediaWarning = WarningHelpers.WillVolumeBeMixedType(
                DataModel.AvailableDrives.Where(drive => drive.Model.ArrayId.Equals(DataModel.CurrentVolume.Model.ArrayId)),
                DataModel.SelectedDrives);
        }

        protected override void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            // The result is stored before the base handler runs, and Handled stops the routed
            // event from going further.
            SetPositiveResult();

            base.AffirmativeHandler(sender, e);

            e.Handled = true;
        }

        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            // Only Enter acts, and only while OK is enabled, so Enter cannot bypass the checks in
            // UpdateOkButton.
            if (e.Key != Key.Return || !EnableOkButton)
                return; // only respond to the enter key, and only while OK is enabled

            CleanUpHandlers();

            SetPositiveResult();
        }

        /// <summary>
        /// The negative result has a null level, strip size and name and an empty drive list.
        /// </summary>
        protected override Tuple<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string> CreateNegativeResult() =>
            Tuple.Create((ssi_raid_level?)null, Enumerable.Empty<Guid>(), (ssi_strip_size?)null, (string)null);

        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Once the grid exists its columns are adjusted and each drive's disabled state is
            // refreshed.
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            UpdateDrivesAvailableToBeAddedAvailability();
        }

        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clears the drive selection in the shared data model when the grid unloads.
            DataModel.UnselectAllDrives();
        }

        private void SelectRaidLevel(object sender, RoutedEventArgs e)
        {
            // Each radio button carries its RaidLevelViewModel in Tag.
            selectedRaidLevel = (RaidLevelViewModel)((FrameworkElement)e.Source).Tag;
            UpdateSupportedStripSizes();
        }

        private void SetPositiveResult()
        {
            // ToArray takes the ids now, since DrivesDataGrid_OnUnloaded unselects all drives
            // before the caller reads the result.
            var guids = DataModel.SelectedDrivesCount <= 0 ? Enumerable.Empty<Guid>() : DataModel.SelectedDrives.Select(drive => drive.Model.Id).ToArray();

            // Tuple order is level, drive ids, strip size, name; the level or strip size is null
            // only if none was chosen.
            SetResult(Tuple.Create(selectedRaidLevel?.RaidLevel, guids,
                SelectedStripSize?.StripSize, VolumeName));
        }

        private void UpdateActionAvailability()
        {
            // A volume that is no longer valid closes the dialog, and nothing more is checked.
            if (!DataModel.IsCurrentVolumeValid) {
                // Closes normally when the volume is no longer valid.
                CloseDialog();
                return;
            }

            if (DataModel.CurrentVolume.Model.State != ssi_volume_state.Normal) {
                // A volume that leaves the Normal state closes the dialog with an error; with no
                // return here, the binding refresh below still runs.
                CloseDialogWithError();
            }

            // Pushing the text box value back into VolumeName on the dispatcher re-runs the
            // indexer validation against the possibly renamed volume.
            DataModel.CurrentDispatcher.Invoke(() =>
            {
                NewVolumeNameTextBox?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            });
        }

        private void UpdateSupportedStripSizes()
        {
            // With no level chosen, the strip sizes and the OK button are left unchanged.
            if (selectedRaidLevel == null)
                return;

            // The offered strip sizes are exactly those of the selected level.
            AvailableStripSizes = selectedRaidLevel.SupportedStripSizes.ToList();

            // The default is based on the total drive count after migration: drives under the
            // controller in the volume's array plus selected drives, for example 2 plus 1 gives 3.
            SelectedStripSize = StorageHelpers.GetDefaultStripSize(selectedRaidLevel,
                DataModel.DrivesUnderCurrentController.Count(drive=>drive.Model.ArrayId.Equals(DataModel.CurrentVolume.Model.ArrayId)) + DataModel.SelectedDrivesCount,
                DataModel.CurrentController);
            // The strip size may have changed, so the OK state is recomputed.
            UpdateOkButton();
        }

        /// <summary>
        /// Defaults: button texts "OK" and "Cancel", booleans false, other properties null.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty = DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata("OK"));
        public static readonly DependencyProperty AreDrivesToBeAddedAvailableProperty = DependencyProperty.Register(nameof(AreDrivesToBeAddedAvailable), typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty AvailableRaidLevelsProperty = DependencyProperty.Register(nameof(AvailableRaidLevels), typeof(List<RaidLevelViewModel>), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty AvailableStripSizesProperty = DependencyProperty.Register(nameof(AvailableStripSizes), typeof(List<StripSizeViewModel>), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty DisplayMediaWarningProperty = DependencyProperty.Register(nameof(DisplayMediaWarning), typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty DisplaySizeWarningProperty = DependencyProperty.Register(nameof(DisplaySizeWarning), typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty EnableOkButtonProperty = DependencyProperty.Register(nameof(EnableOkButton), typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDrivesSelectionVisibleProperty = DependencyProperty.Register(nameof(IsDrivesSelectionVisible), typeof(bool), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata("Cancel"));
        public static readonly DependencyProperty OkButtonTooltipProperty = DependencyProperty.Register(nameof(OkButtonTooltip), typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedStripSizeProperty = DependencyProperty.Register(nameof(SelectedStripSize), typeof(StripSizeViewModel), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty VolumeNameProperty = DependencyProperty.Register(nameof(VolumeName), typeof(string), typeof(ChangeVolumeTypeDialog), new PropertyMetadata(null));
        /// <summary>
        /// Filled by the constructor's drive pipeline and exposed read-only as
        /// DrivesAvailableToBeAdded.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableToBeAdded;
        /// <summary>
        /// The level the user or UpdateAvailableRaidLevels picked; null until one qualifies.
        /// </summary>
        private RaidLevelViewModel selectedRaidLevel;
    }
}
