/*
 * Implements the dialog that lets a user pick spare drives to add to the current volume, and
 * returns their ids as the result. The constructor builds a live DynamicData view of the eligible
 * drives from the shared drive source and binds it to the dialog. It also subscribes to the
 * selected-drive count and to the current volume's validity, state and RAID level. Each change
 * re-runs the matching update method, which refreshes the OK button, each drive's disabled flag,
 * the warnings, or whether the dialog stays open. Mouse and Enter confirmation both end in
 * SetPositiveResult, and unloading the grid clears the shared drive selection.
 */
using DynamicData;
using IAStorUI.Helpers;
using IAStorUI.Model;
using IAStorUI.Model.Helpers;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Guid = SSI_Managed.Guid;

namespace IAStorUI.Pages.ViewModels
{
    public partial class AddDrivesDialog : AddDrivesConcreteInputDialog
    {
        #region Constructors

        internal AddDrivesDialog(
            SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            // In a test configuration the XAML is not loaded, so DrivesDataGrid and its Loaded and
            // Unloaded handlers do not exist; the reactive wiring below still runs.
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // AutoRefresh re-runs the filter when a drive's Status or Usage changes, so a drive
            // leaves or joins the list without being re-added to the source. A drive qualifies
            // only if it is on the current controller, is not the system drive, is an online
            // spare, and has a known type. ObserveOn moves changes to the UI thread before Bind
            // changes the bound collection. Bind must run here because it assigns the readonly
            // field.
            CleanUp.Add(DataModel.DrivesSource
                .Connect()
                .AutoRefresh(drive => drive.Model.Status)
                .AutoRefresh(drive => drive.Model.Usage)
                .Filter(drive =>
                    drive.ControllerFriendlyName == DataModel.CurrentController?.ControllerFriendlyName
                    && !drive.Model.SystemDrive
                    && drive.Model.Usage == ssi_drive_usage.spare_device
                    && drive.Model.Status == ssi_drive_status.online
                    && drive.Model.Type != ssi_drive_type.ssi_drive_type_unknown)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out drivesAvailableToBeAdded)
                .Subscribe(_ => AreAnyDrivesAvailableToBeAdded = DrivesAvailableToBeAdded.Count > 0));

            // WhenAnyValue emits the current count on subscribe, so the button, drive states and
            // warnings start right before any selection is made.
            CleanUp.Add(this.WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                .Subscribe(_ =>
                {
                    UpdateOkButton();
                    UpdateDrivesAvailableToBeAddedAvailability();
                    UpdateWarningMessages();
                }));

            // Emits at once and again on any of the three values, so a volume that is already
            // unusable closes the dialog as soon as it is built.
            CleanUp.Add(this.WhenAnyValue(
                property => property.DataModel.IsCurrentVolumeValid,
                property => property.DataModel.CurrentVolume.Model.State,
                property => property.DataModel.CurrentVolume.Model.RaidLevel)
                .Subscribe(_ => UpdateActionAvailability()));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Re-applies DialogHelpers' disabled rule to every listed drive, since which drives may
        /// still be picked can depend on the current selection.
        /// </summary>
        public void UpdateDrivesAvailableToBeAddedAvailability()
        {
            foreach (var drive in DrivesAvailableToBeAdded)
            {
                DialogHelpers.UpdateDriveDisabledStatus(DataModel, drive);
            }
        }

        /// <summary>
        /// With nothing selected, OK is off and the tooltip explains why; otherwise DialogHelpers
        /// decides from the selection and the volume's RAID level.
        /// </summary>
        public void UpdateOkButton()
        {
            if (DataModel.SelectedDrives.Count == 0)
            {
                EnableOkButton = false;
                OkButtonTooltip = L10N.IAStorUI.U_8_0_109;
            }
            else
            {
                (EnableOkButton, OkButtonTooltip) =
                    DialogHelpers.UpdateOkButtonState(DataModel, DataModel.CurrentVolume.Model.RaidLevel);
            }
        }

        /// <summary>
        /// Both checks compare the drives already in the current array, picked out by matching
        /// ArrayId, with the selected drives, so a warning shows only when the mix would change the
        /// array's media type or drive sizes.
        /// </summary>
        public void UpdateWarningMessages()
        {
            DisplayMediaWarning =
                WarningHelpers.WillVolumeBeMixedType(
                    DataModel.AvailableDrives.Where(drive =>
                        drive.Model.ArrayId.Equals(DataModel.CurrentArray.Model.Id)),
                    DataModel.SelectedDrives);

            DisplaySizeWarning =
                WarningHelpers.WillVolumeBeMixedSizes(
                    DataModel.AvailableDrives.Where(drive =>
                        drive.Model.ArrayId.Equals(DataModel.CurrentArray.Model.Id)),
                    DataModel.SelectedDrives);
        }

        #endregion

        #region Event-Related Methods

        /// <summary>
        /// The result is set before the base handler runs, so the base sees the chosen ids.
        /// </summary>
        protected override void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            SetPositiveResult();

            base.AffirmativeHandler(sender, e);

            e.Handled = true;
        }

        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Enter with no drive selected ends the dialog with an empty id list, the same value
            // CreateNegativeResult gives.
            if (!DrivesAvailableToBeAdded.Any(drive => drive.IsDriveSelected))
            {
                SetResult(Enumerable.Empty<Guid>());
                return;
            }

            // Enter is ignored while OK is disabled for the selected drives.
            if (!EnableOkButton)
            {
                return;
            }

            // Handlers are cleaned up before the result is set.
            CleanUpHandlers();
            SetPositiveResult();
        }

        /// <summary>
        /// Cancel yields an empty sequence rather than null.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<Guid> CreateNegativeResult() => Enumerable.Empty<Guid>();

        /// <summary>
        /// Column setup and the disabled flags need the grid's rows, so they wait until the grid
        /// has loaded.
        /// </summary>
        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            UpdateDrivesAvailableToBeAddedAvailability();
        }

        /// <summary>
        /// The selection lives in the shared DataModel, so it is cleared here to keep it from
        /// carrying over to the next dialog or page.
        /// </summary>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataModel.UnselectAllDrives();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Copies the ids into an array; with no drive selected no result is set at all.
        /// </summary>
        private void SetPositiveResult()
        {
            var selectedDrivesIds =
                DataModel.SelectedDrives.Select(drive => drive.Model.Id).ToArray();

            if (selectedDrivesIds.Any())
            {
                SetResult(selectedDrivesIds);
            }
        }

        /// <summary>
        /// An invalid volume closes the dialog quietly. The dialog closes with an error if any
        /// volume in the array is busy or rebuilding, or the current volume is neither RAID 1 nor
        /// RAID 5.
        /// </summary>
        private void UpdateActionAvailability()
        {
            if (!DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            if (DataModel.VolumesUnderCurrentArray.Any(volume => VolumeViewModel.IsVolumeBusy(volume.Model)) ||
                (DataModel.CurrentVolume.Model.RaidLevel != ssi_raid_level.raid1 &&
                 DataModel.CurrentVolume.Model.RaidLevel != ssi_raid_level.raid5)
                ||
                DataModel.VolumesUnderCurrentArray.Any(volume => volume.Model.State == ssi_volume_state.rebuild))
            {
                CloseDialogWithError();
            }
        }

        #endregion

        #region Dependency Properties + Fields

        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register(
                "AffirmativeButtonText",
                typeof(string),
                typeof(AddDrivesDialog), new PropertyMetadata("OK"));

        public static readonly DependencyProperty AreAnyDrivesAvailableToBeAddedProperty =
            DependencyProperty.Register(
                "AreAnyDrivesAvailableToBeAdded", typeof(bool), typeof(AddDrivesDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayMediaWarningProperty =
            DependencyProperty.Register(
                "DisplayMediaWarning", typeof(bool), typeof(AddDrivesDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplaySizeWarningProperty =
            DependencyProperty.Register(
                "DisplaySizeWarning", typeof(bool), typeof(AddDrivesDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register(
                "EnableOkButton", typeof(bool), typeof(AddDrivesDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register(
                "NegativeButtonText",
                typeof(string),
                typeof(AddDrivesDialog), new PropertyMetadata("Cancel"));

        public static readonly DependencyProperty OkButtonTooltipProperty =
            DependencyProperty.Register(
                "OkButtonTooltip", typeof(string), typeof(AddDrivesDialog), new PropertyMetadata(null));

        /// <summary>
        /// Filled by Bind in the constructor and kept up to date by that subscription.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableToBeAdded;

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public bool AreAnyDrivesAvailableToBeAdded
        {
            get => (bool)GetValue(AreAnyDrivesAvailableToBeAddedProperty);
            set => SetValue(AreAnyDrivesAvailableToBeAddedProperty, value);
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

        #endregion
    }
}
