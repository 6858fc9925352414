using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DynamicData;
using IAStorUI.Helpers;
using IAStorUI.Model;
using IAStorUI.Model.Helpers;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;

using Guid = SSI_Managed.Guid;

namespace IAStorUI.Pages.ViewModels {
    /// <summary>
    /// Interaction logic for RebuildVolumeDialog.xaml.
    /// </summary>
    public partial class RebuildVolumeDialog : InputDialog<Guid> {
        #region Dependency Properties

        /// <summary>
        /// The affirmative button text property.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string), typeof(RebuildVolumeDialog), new PropertyMetadata("OK"));

        /// <summary>
        /// The property indicating whether any drives are available for rebuild.
        /// </summary>
        public static readonly DependencyProperty AreAnyDrivesAvailableForRebuildProperty =
            DependencyProperty.Register(nameof(AreAnyDrivesAvailableForRebuild), typeof(bool), typeof(RebuildVolumeDialog), new PropertyMetadata(false));

        /// <summary>
        /// Whether or not the media warning should be displayed.
        /// </summary>
        public static readonly DependencyProperty DisplayMediaWarningProperty =
            DependencyProperty.Register(nameof(DisplayMediaWarning), typeof(bool), typeof(RebuildVolumeDialog), new PropertyMetadata(false));

        /// <summary>
        /// Whether or not the size warning should be displayed.
        /// </summary>
        public static readonly DependencyProperty DisplaySizeWarningProperty =
            DependencyProperty.Register(nameof(DisplaySizeWarning), typeof(bool), typeof(RebuildVolumeDialog), new PropertyMetadata(false));

        /// <summary>
        /// The indicated whether the Ok button should be enabled.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register(nameof(EnableOkButton), typeof(bool), typeof(RebuildVolumeDialog), new PropertyMetadata(false));

        /// <summary>
        /// The negative button text property.
        /// </summary>
        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(RebuildVolumeDialog), new PropertyMetadata("Cancel"));

        #endregion

        #region Member Declarations

        /// <summary>
        /// The drives available for rebuild.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableForRebuild;

        #endregion

        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="RebuildVolumeDialog" /> class.
        /// </summary>
        internal RebuildVolumeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings) {
            // In the test configuration the XAML is not loaded, so DrivesDataGrid and the buttons
            // stay null, but the subscriptions below are still set up.
            if (!UxConfiguration.IsTestConfiguration) {
                InitializeComponent();
            }

            // Candidate spares are free, healthy, non-system drives on the current controller,
            // excluding dual-controller NVMe drives and drives of type none. Only Status and Usage
            // changes re-run the filter for a drive already in the source. The other conditions
            // are read when the drive is added. ObserveOn comes before Bind because the bound
            // collection feeds the grid and must change on the UI thread.
            _ = CleanUp.Add(
                DataModel.DrivesSource
                    .Connect()
                    .AutoRefresh(drive => drive.Model.Status)
                    .AutoRefresh(drive => drive.Model.Usage)
                    .Filter(drive => drive.ControllerFriendlyName == DataModel.CurrentController?.ControllerFriendlyName
                        && drive.Model.Usage == ssi_drive_usage.ssi_drive_usage_free
                        && drive.Model.Status == ssi_drive_status.ssi_drive_status_healthy
                        && !drive.Model.SystemDrive
                        && !drive.IsDualControllerNvmeDrive
                        && drive.Model.Type != ssi_drive_type.ssi_drive_type_none)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out drivesAvailableForRebuild)
                    .Subscribe(_ => AreAnyDrivesAvailableForRebuild = DrivesAvailableForRebuild.Count > 0));

            // WhenAnyValue emits the current value on subscribe, so these three also run once
            // during construction, before the grid has loaded.
            _ = CleanUp.Add(this.WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                .Subscribe(_ => {
                    UpdateOkButton();
                    UpdateDrivesForRebuildAvailability();
                    UpdateWarningMessages();
                }));

            // This also fires immediately, so a dialog opened for a volume that is invalid or not
            // degraded closes at once.
            _ = CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentVolumeValid, property => property.DataModel.CurrentVolume.Model.State)
                .Subscribe(_ => {
                    UpdateActionAvailability();
                }));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the affirmative button text.
        /// </summary>
        /// <value>
        /// The affirmative button text.
        /// </value>
        public string AffirmativeButtonText {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether any drives are available for rebuild.
        /// </summary>
        /// <value>
        /// <c>true</c> if any rebuild drives are available; otherwise, <c>false</c>.
        /// </value>
        public bool AreAnyDrivesAvailableForRebuild {
            get => (bool)GetValue(AreAnyDrivesAvailableForRebuildProperty);
            set => SetValue(AreAnyDrivesAvailableForRebuildProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the media warning should be displayed.
        /// </summary>
        public bool DisplayMediaWarning {
            get => (bool)GetValue(DisplayMediaWarningProperty);
            set => SetValue(DisplayMediaWarningProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the size warning should be displayed.
        /// </summary>
        public bool DisplaySizeWarning {
            get => (bool)GetValue(DisplaySizeWarningProperty);
            set => SetValue(DisplaySizeWarningProperty, value);
        }

        /// <summary>
        /// Gets the drives available to rebuild
        /// </summary>
        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableForRebuild => drivesAvailableForRebuild;

        /// <summary>
        /// Gets or sets a value indicating whether the Ok button is enabled.
        /// </summary>
        public bool EnableOkButton {
            get => (bool)GetValue(EnableOkButtonProperty);
            set => SetValue(EnableOkButtonProperty, value);
        }

        /// <summary>
        /// Gets or sets the negative, cancel-like Button text.
        /// </summary>
        /// <value>
        /// The negative, cancel-like Button text
        /// </value>
        public string NegativeButtonText {
            get => (string)GetValue(NegativeButtonTextProperty);
            set => SetValue(NegativeButtonTextProperty, value);
        }

        /// <summary>
        /// Method used to toggle the Rebuild Volume table drives' enabled/disabled states.
        /// </summary>
        public void UpdateDrivesForRebuildAvailability() {
            // With nothing selected, the helper recomputes each drive's enabled state. Once a
            // drive is selected, every other drive is disabled, so at most one can be picked. This
            // matches the OK rule of exactly one.
            if (DataModel.SelectedDrivesCount == 0) {
                foreach (DriveViewModel drive in DrivesAvailableForRebuild) {
                    DialogHelpers.UpdateDriveDisabledStatus(DataModel, drive);
                }
            } else {
                foreach (DriveViewModel drive in DrivesAvailableForRebuild) {
                    if (!drive.IsDriveSelected) {
                        drive.IsDriveEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles if the Ok button is enabled based on the selected drive count.
        /// </summary>
        public void UpdateOkButton() {
            EnableOkButton = DataModel.SelectedDrivesCount == 1;
        }

        /// <summary>
        /// Updates any warning messages that are based on the selected drive count.
        /// </summary>
        public void UpdateWarningMessages() {
            // Compares the current volume's member drives (same ArrayId) with the selection. The
            // media check on the next line uses the same member set.
            DisplaySizeWarning = WarningHelpers.WillVolumeBeMixedSizes(DataModel.AvailableDrives.Where(drive => drive.Model.ArrayId.Equals(DataModel.CurrentVolume.Model.ArrayId)), DataModel.SelectedDrives);
            DisplayMediaWarning = WarningHelpers.WillVolumeBeMixedType(DataModel.AvailableDrives.Where(drive => drive.Model.ArrayId.Equals(DataModel.CurrentVolume.Model.ArrayId)), DataModel.SelectedDrives);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Executes the affirmative action.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> instance containing the event data.
        /// </param>
        protected override void AffirmativeHandler(object sender, RoutedEventArgs e) {
            // Null when no drive is selected. With no selection or an empty id, no result is set
            // here and the outcome is left to the base handler.
            Guid result = DataModel.SelectedDrives.FirstOrDefault()?.Model.Id;

            if (result != null && !result.Equals(Guid.Empty)) {
                SetResult(result);
            }

            base.AffirmativeHandler(sender, e);
            // Marks the routed click as handled so it goes no further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Executes the affirmative key action (Enter).
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="KeyEventArgs" /> instance containing the event data.
        /// </param>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e) {
            // Keys other than Enter are ignored. Enter with no listed drive selected returns
            // Guid.Empty, the same value as the negative result, so the caller sees it as Cancel.
            // Handlers are cleaned up only on the path that returns a drive.
            if (e.Key != Key.Enter) _ = 0; //do nothing if the key is not Enter
            else if (!DrivesAvailableForRebuild.Any(drive => drive.IsDriveSelected))
            {
                // If the user does not select a drive then exit without a drive.
                SetResult(Guid.Empty);
            } else {
                CleanUpHandlers();

                Guid result = DataModel.SelectedDrives.FirstOrDefault()?.Model.Id;

                if (result != null && !result.Equals(Guid.Empty)) {
                    SetResult(result);
                }
            }
        }

        /// <summary>
        /// Creates the negative result.
        /// </summary>
        /// <returns></returns>
        protected override Guid CreateNegativeResult() => Guid.Empty;

        #endregion

        #region Button Handlers

        /// <summary>
        /// Handles the Loaded event of the DrivesDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e) {
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            // Runs again once the grid exists, so the enabled states match the current selection
            // when the rows first appear.
            UpdateDrivesForRebuildAvailability();
        }

        /// <summary>
        /// Handles the Unloaded event of the DrivesDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e) {
            // Clears the selection in the shared data model, so a drive picked here does not stay
            // selected after the dialog goes away.
            DataModel.UnselectAllDrives();
        }

        /// <summary>
        /// Helper method used to update action availability.
        /// </summary>
        private void UpdateActionAvailability() {
            // An invalid volume closes the dialog quietly. A valid volume that has left the
            // degraded state closes it with an error, since only a degraded volume is rebuilt
            // here.
            if (!DataModel.IsCurrentVolumeValid) {
                CloseDialog();
                return;
            }

            if (DataModel.CurrentVolume.Model.State != ssi_volume_state.ssi_volume_state_degraded) {
                CloseDialogWithError();
            }
        }

        #endregion
    }
}
