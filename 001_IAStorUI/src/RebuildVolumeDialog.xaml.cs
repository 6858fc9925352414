/*
 * Lets the user pick one drive to rebuild the current degraded volume. It yields that drive's
 * Guid, or Guid.Empty when no drive is chosen. The constructor adds three subscriptions to
 * CleanUp. The first is a DynamicData pipeline that keeps the candidate drives in step with
 * DataModel.DrivesSource. The second watches DataModel.SelectedDrivesCount and recomputes the OK
 * button, drive enablement and the size and media warnings. The third closes the dialog once the
 * volume is invalid or no longer DEGRADED. Selection state lives on DataModel; it is narrowed to
 * one drive while the grid is shown and cleared when the grid unloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using DynamicData;
using IAStorUI.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

#pragma warning disable CA1000 // Do not declare static members on generic types

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for RebuildVolumeDialog.xaml
    /// </summary>
    public partial class RebuildVolumeDialog : InputDialog<Guid>
    {
        /// <summary>
        /// Assigned once, through the out parameter of Bind in the constructor, which is why it can
        /// be readonly. Its contents change only as the pipeline pushes changesets on the main
        /// thread scheduler.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DriveViewModel> drivesAvailableForRebuild;

        /// <summary>
        /// Under the test configuration InitializeComponent is skipped. XAML-named elements such as
        /// DrivesDataGrid then stay unset, and only the reactive wiring below runs.
        /// </summary>
        internal RebuildVolumeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // Candidates are drives for which IsMemberDrive(CurrentController) and
            // IsAvailableForAction() both hold. The filter is rerun for a drive when its Status or
            // Usage changes, not only when drives are added or removed. ObserveOn comes before
            // Bind and Subscribe because both touch UI-bound state: the bound collection and the
            // AreAnyDrivesAvailableForRebuild dependency property, which may only be set on the
            // dispatcher thread.
            this.CleanUp.Add(
                this.DataModel.DrivesSource
                    .Connect()
                    .AutoRefresh(drive => drive.Model.Status)
                    .AutoRefresh(drive => drive.Model.Usage)
                    .Filter(drive => drive.IsMemberDrive(this.DataModel.CurrentController) &&
                                     drive.IsAvailableForAction())
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out this.drivesAvailableForRebuild)
                    .Subscribe(_ => this.AreAnyDrivesAvailableForRebuild =
                        this.DrivesAvailableForRebuild.Count > 0));

            // Runs once on subscribe and again on every change of the selection count. The OK
            // button, drive enablement and warnings therefore start out matching whatever
            // selection exists when the dialog is built.
            this.CleanUp.Add(this
                .WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                .Subscribe(_ =>
                {
                    this.UpdateOkButton();
                    this.UpdateDrivesForRebuildAvailability();
                    this.UpdateWarningMessages();
                }));

            // This also fires on subscribe, so a volume that is already invalid or not
            // DEGRADED closes the dialog as soon as it is constructed.
            this.CleanUp.Add(this
                .WhenAnyValue(property => property.DataModel.IsCurrentVolumeValid,
                              property => property.DataModel.CurrentVolume.Model.State)
                .Subscribe(_ => this.UpdateActionAvailability()));
        }

        /// <summary>
        /// Button captions default to OK and Cancel until OnLoaded replaces them with the texts
        /// from DialogSettings.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register("AffirmativeButtonText",
                                        typeof(string),
                                        typeof(RebuildVolumeDialog),
                                        new PropertyMetadata("OK"));

        /// <summary>
        /// Set only by the candidate pipeline: true while DrivesAvailableForRebuild holds at least
        /// one drive.
        /// </summary>
        public static readonly DependencyProperty AreAnyDrivesAvailableForRebuildProperty =
            DependencyProperty.Register("AreAnyDrivesAvailableForRebuild",
                typeof(bool),
                typeof(RebuildVolumeDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayMediaWarningProperty =
            DependencyProperty.Register("DisplayMediaWarning",
                                        typeof(bool),
                                        typeof(RebuildVolumeDialog),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty DisplaySizeWarningProperty =
            DependencyProperty.Register("DisplaySizeWarning",
                                        typeof(bool),
                                        typeof(RebuildVolumeDialog),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Starts false and is maintained by UpdateOkButton, so OK is enabled only while exactly
        /// one drive is selected.
        /// </summary>
        public static readonly DependencyProperty EnableOkButtonProperty =
            DependencyProperty.Register("EnableOkButton",
                                        typeof(bool),
                                        typeof(RebuildVolumeDialog),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register("NegativeButtonText",
                                        typeof(string),
                                        typeof(RebuildVolumeDialog),
                                        new PropertyMetadata("Cancel"));

        public string AffirmativeButtonText
        {
            get { return (string)GetValue(AffirmativeButtonTextProperty); }
            set { SetValue(AffirmativeButtonTextProperty, value); }
        }

        public bool AreAnyDrivesAvailableForRebuild
        {
            get { return (bool)GetValue(AreAnyDrivesAvailableForRebuildProperty); }
            set { SetValue(AreAnyDrivesAvailableForRebuildProperty, value); }
        }

        public bool DisplayMediaWarning
        {
            get { return (bool)GetValue(DisplayMediaWarningProperty); }
            set { SetValue(DisplayMediaWarningProperty, value); }
        }

        public bool DisplaySizeWarning
        {
            get { return (bool)GetValue(DisplaySizeWarningProperty); }
            set { SetValue(DisplaySizeWarningProperty, value); }
        }

        public ReadOnlyObservableCollection<DriveViewModel> DrivesAvailableForRebuild => this.drivesAvailableForRebuild;

        public bool EnableOkButton
        {
            get { return (bool)GetValue(EnableOkButtonProperty); }
            set { SetValue(EnableOkButtonProperty, value); }
        }

        public string NegativeButtonText
        {
            get { return (string)GetValue(NegativeButtonTextProperty); }
            set { SetValue(NegativeButtonTextProperty, value); }
        }

        /// <summary>
        /// With no selection, each candidate's enabled state is recomputed by
        /// DataModel.UpdateDriveDisabledStatus. Once a drive is selected, every unselected
        /// candidate is disabled so no second drive can be picked; selected drives are left as they
        /// are. Example: candidates A, B and C; tick B and the count is 1, so A and C are disabled;
        /// untick B and the count is 0, so all three are re-evaluated.
        /// </summary>
        public void UpdateDrivesForRebuildAvailability()
        {
            if (this.DataModel.SelectedDrivesCount == 0)
            {
                foreach (DriveViewModel drive in this.DrivesAvailableForRebuild)
                {
                    this.DataModel.UpdateDriveDisabledStatus(drive);
                }
            }
            else // selection has already begun and availability of drives needs to limited
            {
                // diff between selected and one for rebuild is size or media, this one is disabled until deselection
                foreach (DriveViewModel drive in this.DrivesAvailableForRebuild)
                {
                    if (!drive.IsDriveSelected)
                    {
                        drive.IsDriveEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// A count of 0 and a count of 2 or more both disable OK; only a count of exactly 1 enables
        /// it.
        /// </summary>
        public void UpdateOkButton()
        {
            this.EnableOkButton = (this.DataModel.SelectedDrivesCount == 1) ? true : false;
        }

        /// <summary>
        /// Compares the selection against the AvailableDrives that are members of CurrentVolume.
        /// Each flag reports whether adding the SelectedDrives would give that volume mixed sizes
        /// or mixed media types.
        /// </summary>
        public void UpdateWarningMessages()
        {
            this.DisplaySizeWarning = this.DataModel.AvailableDrives
                .Where(drive => drive.IsMemberDrive(this.DataModel.CurrentVolume))
                .WillVolumeBeMixedSizes(this.DataModel.SelectedDrives);
            this.DisplayMediaWarning = this.DataModel.AvailableDrives
                .Where(drive => drive.IsMemberDrive(this.DataModel.CurrentVolume))
                .WillVolumeBeMixedType(this.DataModel.SelectedDrives);
        }

        /// <summary>
        /// When nothing is selected the null-conditional yields null, SetResult is not called, and
        /// the click sets no result. Handled is set in every case so the routed Click does not
        /// travel further up the tree.
        /// </summary>
        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            // don't need first or default since can't select a different drive
            // once one is selected only action is Rebuild or Cancel
            Guid? driveId = this.DataModel.SelectedDrives.FirstOrDefault()?.Model.Id;

            // this functionally shouldn't happen, but added safety precaution
            if (driveId != null && !driveId.Equals(Guid.Empty))
            {
                this.SetResult(driveId);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only Enter is handled. With no candidate ticked, Enter sets Guid.Empty, the same value
        /// CreateNegativeResult returns, so it acts like Cancel. Otherwise CleanUpHandlers runs
        /// before the selected drive's Id is read and passed to SetResult.
        /// </summary>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (!this.DrivesAvailableForRebuild.Any(drive => drive.IsDriveSelected))
                {
                    this.SetResult(Guid.Empty);
                    return;
                }

                this.CleanUpHandlers();

                // same assumptions as other overload
                Guid? driveId = this.DataModel.SelectedDrives.FirstOrDefault()?.Model.Id;

                // this functionally shouldn't happen, but added safety precaution
                if (driveId != null && !driveId.Equals(Guid.Empty))
                {
                    this.SetResult(driveId);
                }
            }
        }

        /// <summary>
        /// Guid.Empty is the no-drive value throughout this class: the Enter path sets it, and both
        /// positive paths refuse to return it.
        /// </summary>
        protected override Guid CreateNegativeResult()
        {
            return Guid.Empty;
        }

        protected override void OnLoaded()
        {
            this.AffirmativeButtonText = this.DialogSettings.AffirmativeButtonText;
            this.NegativeButtonText = this.DialogSettings.NegativeButtonText;
        }

        /// <summary>
        /// Adjusts the grid's columns, then recomputes drive enablement once the grid is shown, in
        /// addition to the run at construction.
        /// </summary>
        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.DrivesDataGrid.UpdateColumnsSelectionForSmallDataGrid();
            this.UpdateDrivesForRebuildAvailability();
        }

        /// <summary>
        /// Clears every drive selection held on DataModel when the grid goes away, so a selection
        /// made here does not outlive the dialog.
        /// </summary>
        private void DrivesDataGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.DataModel.UnselectAllDrives();
        }

        /// <summary>
        /// Invoked on subscribe and whenever volume validity or state changes. An invalid volume
        /// closes plainly and returns before CurrentVolume.Model.State is read. A valid volume in
        /// any state other than DEGRADED closes with an error, and a DEGRADED volume leaves the
        /// dialog open.
        /// </summary>
        private void UpdateActionAvailability()
        {
            // if anything changes about the selected drives (including the hotkey source), close the dialog since action is invalid
            // this includes any change where the ctlr, volume, or drive become stale or disconnectected
            // and when the volume state changes to anything else than "Degraded" since the action becomes invalid

            if (!this.DataModel.IsCurrentVolumeValid)
            {
                this.CloseDialog();
                return;
            }

            // Any state other than DEGRADED closes with an error.
            if (this.DataModel.CurrentVolume.Model.State != ssi_volume_state.DEGRADED)
            {
                this.CloseDialogWithError();
            }
        }

    }
}
