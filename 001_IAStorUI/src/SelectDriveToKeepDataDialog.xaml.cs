/*
 * Lets the user tick, during volume creation, one drive among those picked for the new volume
 * whose data is to be kept, and yields that DriveViewModel. One DynamicData pipeline keeps the
 * candidate list: drives with IsDriveToCreateSelected whose model ContainsPartition, refreshed
 * when a drive's Status or Usage changes. A second pipeline watches IsDriveToKeepDataSelected on
 * every drive in DataModel.DrivesSource. On each change it records the first ticked candidate,
 * updates the OK button and narrows which boxes can be ticked. Loading the grid enables the
 * candidates' checkboxes; unloading disables them and asks CreateVolume to recompute drive
 * availability.
 */
using DynamicData;

using IAStorUI.Model;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using ReactiveUI;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for SelectDriveToKeepDataDialog.xaml
    /// </summary>
    public partial class SelectDriveToKeepDataDialog : SelectDriveToKeepDataConcreteInputDialog
    {
        private readonly ReadOnlyObservableCollection<DriveViewModel>
            drivesAvailableToKeepData;

        internal SelectDriveToKeepDataDialog(
            SystemDataViewModel dataModel,
            MetroWindow parentWindow,
            MetroDialogSettings settings)
            : base(dataModel,
                   parentWindow,
                   settings)
        {
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // The extra Bind argument, 25, is DynamicData's reset threshold: a changeset larger
            // than that replaces the collection's contents in one reset rather than item by item.
            // The empty Subscribe is still needed, because nothing flows through the pipeline
            // until it is subscribed.
            _ = CleanUp.Add(
                DataModel
                    .DrivesSource
                    .Connect()
                    .AutoRefresh(
                        drive => drive.Model.Status)
                    .AutoRefresh(
                        drive => drive.Model.Usage)
                    .Filter(
                        drive =>
                            drive.IsDriveToCreateSelected
                            && drive.Model.ContainsPartition)
                    .ObserveOn(
                        RxApp.MainThreadScheduler)
                    .Bind(
                        out drivesAvailableToKeepData,
                        25)
                    .Subscribe());

            // Connect emits the current drives at once, so SelectDrive and the availability update
            // also run when the dialog is built. Afterwards any ticked or unticked box, or any
            // drive added or removed, reruns both on the main thread.
            _ = CleanUp.Add(
                DataModel
                    .DrivesSource
                    .Connect()
                    .AutoRefresh(
                        drive => drive.IsDriveToKeepDataSelected)
                    .ObserveOn(
                        RxApp.MainThreadScheduler)
                    .Subscribe(
                        _ =>
                        {
                            SelectDrive();
                            UpdateDrivesToKeepDataAvailability();
                        }));
        }

        public static readonly System.Windows.DependencyProperty AffirmativeButtonTextProperty
            = System.Windows.DependencyProperty.Register(
                nameof(AffirmativeButtonText),
                typeof(string),
                typeof(SelectDriveToKeepDataDialog),
                new System.Windows.PropertyMetadata("OK"));

        public static readonly System.Windows.DependencyProperty EnableOkButtonProperty
            = System.Windows.DependencyProperty.Register(
                nameof(EnableOkButton),
                typeof(bool),
                typeof(SelectDriveToKeepDataDialog),
                new System.Windows.PropertyMetadata(false));

        public static readonly System.Windows.DependencyProperty NegativeButtonTextProperty
            = System.Windows.DependencyProperty.Register(
                nameof(NegativeButtonText),
                typeof(string),
                typeof(SelectDriveToKeepDataDialog),
                new System.Windows.PropertyMetadata("Cancel"));

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableToKeepData
            => drivesAvailableToKeepData;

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

        /// <summary>
        /// The first candidate with its keep-data box ticked, or null when none is. It is set by
        /// SelectDrive and returned by both positive paths.
        /// </summary>
        public DriveViewModel SelectedDriveViewModel { get; set; }

        /// <summary>
        /// Counts ticked boxes among candidates only. Exactly one enables OK, so zero or two ticks
        /// disable it.
        /// </summary>
        public void UpdateOkButton()
            => EnableOkButton =
                DrivesAvailableToKeepData
                    .Count(
                        drive =>
                            drive.IsDriveToKeepDataSelected) == 1;

        /// <summary>
        /// Handled stops the Click from bubbling further up the tree.
        /// </summary>
        protected void AffirmativeHandler(
           object sender,
           System.Windows.RoutedEventArgs e)
        {
            SetPositiveResult();
            e.Handled = true;
        }

        /// <summary>
        /// Only Enter is handled; CleanUpHandlers runs before the positive result is set.
        /// </summary>
        protected override void AffirmativeKeyHandler(
            object sender,
            System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Enter)
            {
                return;
            }

            // With no keep-data box ticked, Enter closes the dialog with a null result.
            if (!DrivesAvailableToKeepData.Any(
                    drive =>
                        drive.IsDriveToKeepDataSelected))
            {
                SetResult(null);
                return;
            }

            // Enter is ignored while OK is disabled, as it is with two boxes ticked.
            if (!EnableOkButton)
            {
                return;
            }

            CleanUpHandlers();
            SetPositiveResult();
        }

        /// <summary>
        /// Cancel yields whatever CreateVolume.KeepDataDrive holds at that moment, whereas Enter
        /// with no box ticked yields null.
        /// </summary>
        protected override DriveViewModel CreateNegativeResult()
            => DataModel.CreateVolume.KeepDataDrive;

        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;
        }

        /// <summary>
        /// Each candidate's checkbox is switched to Enabled and redrawn before the availability
        /// rules run, so those rules start from enabled boxes. SelectDrive then picks up any drive
        /// already ticked and sets OK to match, and the columns are adjusted last.
        /// </summary>
        private void DrivesDataGrid_OnLoaded(
            object sender,
            System.Windows.RoutedEventArgs e)
        {
            foreach (DriveViewModel drive in DrivesAvailableToKeepData)
            {
                drive.CurrentCheckBox = CheckBoxType.Enabled;
                drive.RefreshCheckboxState();
            }

            UpdateDrivesToKeepDataAvailability();
            SelectDrive();
            DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
        }

        /// <summary>
        /// Reverses the load step: every candidate's box goes back to Disabled and is redrawn, then
        /// CreateVolume.UpdateDrivesAvailability runs.
        /// </summary>
        private void DrivesDataGrid_OnUnloaded(
            object sender,
            System.Windows.RoutedEventArgs e)
        {
            foreach (DriveViewModel drive in DrivesAvailableToKeepData)
            {
                drive.CurrentCheckBox = CheckBoxType.Disabled;
                drive.RefreshCheckboxState();
            }

            DataModel.CreateVolume.UpdateDrivesAvailability();
        }

        private void SelectDrive()
        {
            SelectedDriveViewModel
                    = DrivesAvailableToKeepData
                        .FirstOrDefault(
                            drive =>
                                drive.IsDriveToKeepDataSelected);

            UpdateOkButton();
        }

        private void SetPositiveResult()
            => SetResult(SelectedDriveViewModel);

        /// <summary>
        /// With nothing ticked, a candidate is enabled only if its TotalSize is no larger than the
        /// smallest TotalSize among SelectedDrivesToCreateVolume. Example: selected sizes of 500,
        /// 1000 and 1000 give a minimum of 500, so a 500 drive can be ticked and the 1000 drives
        /// cannot. Once a box is ticked, only ticked drives stay enabled, and the rest stay locked
        /// until it is unticked.
        /// </summary>
        private void UpdateDrivesToKeepDataAvailability()
        {
            if (!DrivesAvailableToKeepData.Any(
                    drive =>
                        drive.IsDriveToKeepDataSelected))
            {
                foreach (DriveViewModel drive in DrivesAvailableToKeepData)
                {
                    drive.IsDriveToKeepDataEnabled =
                            drive.Model.TotalSize
                                <= DataModel
                                        .SelectedDrivesToCreateVolume
                                        .Min(
                                            driveViewModel =>
                                                driveViewModel.Model.TotalSize);

                    drive.RefreshCheckboxState();
                }
            }
            else
            {
                foreach (DriveViewModel drive in DrivesAvailableToKeepData)
                {
                    drive.IsDriveToKeepDataEnabled = drive.IsDriveToKeepDataSelected;
                }
            }
        }
    }
}
