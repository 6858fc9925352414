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

namespace IAStorUI.Pages.ViewModels {
    /// <summary>
    /// An <see cref="InputDialog{TResult}"/> specifically for the <see cref="SelectDriveToKeepDataDialog"/>.
    /// </summary>
    public abstract class SelectDriveToKeepDataConcreteInputDialog : InputDialog<DriveViewModel> {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectDriveToKeepDataConcreteInputDialog"/> class.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="settings">The settings.</param>
        protected SelectDriveToKeepDataConcreteInputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings) {
        }
    }

    /// <summary>
    /// Interaction logic for SelectDriveToKeepDataDialog.xaml.
    /// </summary>
    public partial class SelectDriveToKeepDataDialog : SelectDriveToKeepDataConcreteInputDialog {
        #region Dependency Properties

        /// <summary>
        /// The affirmative button text property.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string), typeof(SelectDriveToKeepDataDialog), new PropertyMetadata("OK"));

        /// <summary>
        /// The indicated whether the Ok button should be enabled.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register(nameof(EnableOkButton), typeof(bool), typeof(SelectDriveToKeepDataDialog), new PropertyMetadata(false));

        /// <summary>
        /// The negative button text property.
        /// </summary>
        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(SelectDriveToKeepDataDialog), new PropertyMetadata("Cancel"));

        #endregion

        #region Member Declarations

        /// <summary>
        /// The drives available to keep data.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableToKeepData;

        #endregion

        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectDriveToKeepDataDialog" /> class.
        /// </summary>
        internal SelectDriveToKeepDataDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings) {
            // In the test configuration the XAML is not loaded, so DrivesDataGrid stays null.
            if (!UxConfiguration.IsTestConfiguration) {
                InitializeComponent();
            }

            // Lists the drives chosen for the new volume that hold a partition. Only Status and
            // Usage changes re-run the filter for a drive already in the source. The empty
            // Subscribe keeps the binding alive until CleanUp is disposed.
            _ = CleanUp.Add(
                DataModel.DrivesSource
                    .Connect()
                    .AutoRefresh(drive => drive.Model.Status)
                    .AutoRefresh(drive => drive.Model.Usage)
                    .Filter(drive => drive.IsDriveToCreateSelected && drive.Model.ContainsPartition)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out drivesAvailableToKeepData)
                    .Subscribe());

            // Watches every drive, not just the listed ones. Any change set, including the initial
            // one and any change of IsDriveToKeepDataSelected, refreshes the kept drive and then
            // the enabled states.
            _ = CleanUp.Add(
                DataModel.DrivesSource
                    .Connect()
                    .AutoRefresh(drive => drive.IsDriveToKeepDataSelected)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ => {
                        SelectDrive();
                        UpdateDrivesToKeepDataAvailability();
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
        /// Gets the drives available to keep data.
        /// </summary>
        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableToKeepData => drivesAvailableToKeepData;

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
        /// Gets or sets the selected drive view model.
        /// </summary>
        /// <value>
        /// The selected drive view model.
        /// </value>
        public DriveViewModel SelectedDriveViewModel {
            get; set;
        }

        /// <summary>
        /// Toggles if the Ok button is enabled based on the selected drive count.
        /// </summary>
        public void UpdateOkButton() {
            // Exactly one drive must be kept. Zero or several leave OK disabled.
            EnableOkButton = DrivesAvailableToKeepData.Count(drive => drive.IsDriveToKeepDataSelected) == 1;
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
            // The result is set before the base handler runs. It is null if no drive is marked to
            // keep data.
            SetPositiveResult();
            base.AffirmativeHandler(sender, e);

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
            // Keys other than Enter are ignored. Enter with no keep-data box ticked returns null,
            // which differs from the negative result, the drive already stored in
            // CreateVolume.KeepDataDrive. Enter is ignored while OK is disabled.
            if (e.Key != Key.Enter) _ = 0; //do nothing if the key is not Enter
            else if (!DrivesAvailableToKeepData.Any(drive => drive.IsDriveToKeepDataSelected))
            {
                // No drive is selected, thus just exit the dialog.
                SetResult(null);
            } else if (!EnableOkButton) _ = 0; //do nothing while more than one box is ticked
            else {
                CleanUpHandlers();
                SetPositiveResult();
            }
        }

        /// <summary>
        /// Creates the negative result.
        /// </summary>
        /// <returns></returns>
        protected override DriveViewModel CreateNegativeResult() => DataModel.CreateVolume.KeepDataDrive;

        #endregion

        #region Button Handlers

        /// <summary>
        /// Handles the Loaded event of the DrivesDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e) {
            // The drive view models are shared with the create-volume view. Single checkboxes are
            // switched on here and Multiple is restored on unload, so these two handlers must stay
            // paired.
            foreach (DriveViewModel drive in DrivesAvailableToKeepData) {
                drive.CurrentCheckBox = CheckBoxType.Single;
                drive.RefreshCheckboxState();
            }

            UpdateDrivesToKeepDataAvailability();
            SelectDrive();
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
        }

        /// <summary>
        /// Handles the Unloaded event of the DrivesDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e) {
            foreach (DriveViewModel drive in DrivesAvailableToKeepData) {
                drive.CurrentCheckBox = CheckBoxType.Multiple;
                drive.RefreshCheckboxState();
            }

            // Lets the create-volume view recompute its own drive availability after the keep-data
            // flags changed here.
            DataModel.CreateVolume.UpdateDrivesAvailability();
        }

        /// <summary>
        /// Method used for selecting the drive to keep the data.
        /// </summary>
        private void SelectDrive() {
            // Null when no listed drive is marked. The first match wins if several are.
            SelectedDriveViewModel = DrivesAvailableToKeepData.FirstOrDefault(drive => drive.IsDriveToKeepDataSelected);
            UpdateOkButton();
        }

        /// <summary>
        /// Sets the result of the drive to positive.
        /// </summary>
        private void SetPositiveResult() => SetResult(SelectedDriveViewModel);

        /// <summary>
        /// Method used to toggle the drives which can keep the volume data.
        /// </summary>
        private void UpdateDrivesToKeepDataAvailability() {
            // With nothing kept yet, a drive is enabled only if it is no larger than the smallest
            // drive selected for the volume. For example, if the drives selected for the volume
            // have sizes 500, 1000 and 1000, the minimum is 500, so only listed drives of size 500
            // or less can be chosen.
            if (!DrivesAvailableToKeepData.Any(drive => drive.IsDriveToKeepDataSelected)) {
                foreach (DriveViewModel drive in DrivesAvailableToKeepData) {
                    drive.IsDriveToKeepDataEnabled = drive.Model.Size <= DataModel.SelectedDrivesToCreateVolume.Min(drive => drive.Model.Size);
                    drive.RefreshCheckboxState();
                }
            } else {
                // Once a drive is kept, only that drive stays enabled, so a second one cannot be
                // picked.
                foreach (DriveViewModel drive in DrivesAvailableToKeepData) {
                    drive.IsDriveToKeepDataEnabled = drive.IsDriveToKeepDataSelected;
                }
            }
        }
        #endregion
    }
}
