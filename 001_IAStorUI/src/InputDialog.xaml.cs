/*
 * A yes/no confirmation dialog with a boolean result. It shows a message, optional top and bottom
 * warnings, an information line, a help link and a grid of the drives currently selected in the
 * shared SystemDataViewModel. Reactive subscriptions turn each text property into the flag that
 * shows or hides its section. For volume and array dialog types, further subscriptions re-check
 * the current volume or array whenever its state changes, and close the dialog, normally or with
 * an error, once the action no longer applies. All subscriptions go into CleanUp, and the confirm
 * button or Enter gives true while cancel gives false.
 */
using Components;
using DynamicData;
using DynamicData.Binding;
using IAStorUI.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class MessageDialog : InputDialog<bool>
    {
        #region Constructor

        internal MessageDialog(SystemDataViewModel dataModel,
                               MetroWindow parentWindow,
                               MetroDialogSettings settings,
                               DialogType type = DialogType.Generic) : base(dataModel, parentWindow, settings)
        {
            // Under the test configuration the XAML is never loaded, so named elements such as
            // DrivesDataGrid are not created, but the reactive bindings below still run.
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // WhenAnyValue emits the current value as soon as it is subscribed, so each Enable
            // flag is correct from the start, not only after the first change. Null and empty text
            // both give false.
            CleanUp.Add(this.WhenAnyValue(property => property.TopWarningText)
                            .Select(_ => !string.IsNullOrEmpty(TopWarningText))
                            .BindTo(this, property => property.EnableTopWarning));

            CleanUp.Add(this.WhenAnyValue(property => property.WarningText)
                            .Select(_ => !string.IsNullOrEmpty(WarningText))
                            .BindTo(this, property => property.EnableBottomWarning));

            CleanUp.Add(this.WhenAnyValue(property => property.InformationText)
                            .Select(_ => !string.IsNullOrEmpty(InformationText))
                            .BindTo(this, property => property.EnableInformation));

            // The selected-drive count from the data model is bound as-is to the flag that shows
            // or hides the drives grid.
            CleanUp.Add(this.WhenAnyValue(property => property.DataModel.SelectedDrivesCount)
                            .BindTo(this, property => property.DisplayDrivesDataGrid));

            CleanUp.Add(this.WhenAnyValue(property => property.HelpPage)
                            .Select(_ => !string.IsNullOrEmpty(HelpPage))
                            .BindTo(this, property => property.EnableHelpPage));

            // AutoRefresh re-runs the filter whenever a drive's IsDriveSelected flips, so drives
            // enter and leave the collection as they are ticked. ObserveOn moves changes to the UI
            // thread before Bind touches the collection the grid displays. Subscribe is what
            // starts the pipeline and fills selectedDrives.
            CleanUp.Add(DataModel.DrivesSource.Connect()
                             .AutoRefresh(drive => drive.IsDriveSelected)
                             .Filter(drive => drive.IsDriveSelected)
                             .ObserveOn(RxApp.MainThreadScheduler)
                             .Bind(out selectedDrives)
                             .Subscribe());

            // This must come before the switch, because each subscription made below fires at once
            // and calls UpdateVolumeActionAvailability, which reads dialogType.
            dialogType = type;
            switch (dialogType)
            {
                case DialogType.VolumeActivationMessage:
                case DialogType.IntelVolumeFixMessage:
                case DialogType.MaintenanceModeMessage:
                case DialogType.VolumeDeletionMessage:
                case DialogType.VolumeResetMessage:
                    // Deletion, reset, activation, maintenance and fix dialogs re-check whenever
                    // the volume's validity or its state changes, including the initial emission
                    // at subscription.
                    CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentVolumeValid,
                                                  property => property.DataModel.CurrentVolume.Model.State).Subscribe(_ => { UpdateVolumeActionAvailability(); }));
                    break;

                case DialogType.ArrayCreationMessage:
                    // Array creation depends on validity, free space, member health and the number
                    // of available volumes, so a change in any of these triggers a re-check.
                    CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentArrayValid,
                                                  property => property.DataModel.CurrentArray.FreeSize,
                                                  property => property.DataModel.CurrentArray.AllMembersNormal,
                                                  property => property.DataModel.CurrentArray.AvailableVolumesForArray.Count).Subscribe(_ => { UpdateVolumeActionAvailability(); }));
                    break;

                case DialogType.ArrayDeletionMessage:
                    // Array deletion re-checks when validity changes or when any volume of the
                    // array gains or loses Rwh.
                    CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentArrayValid,
                                                  property => property.DataModel.CurrentArray.AnyVolumeWithRwh).Subscribe(_ => { UpdateVolumeActionAvailability(); }));
                    break;

                // A generic dialog has no volume or array to watch and stays open until the user
                // answers.
                case DialogType.Generic:
                    break;

                // Any other value throws, so a new dialog type must be added both here and in
                // UpdateVolumeActionAvailability.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Properties - Dependency

        /// <summary>
        /// "OK" and the "Cancel" default below only show until OnLoaded copies the texts from the
        /// dialog settings.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty = DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string), typeof(MessageDialog), new PropertyMetadata("OK"));

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public static readonly DependencyProperty DisplayDrivesDataGridProperty = DependencyProperty.Register(nameof(DisplayDrivesDataGrid), typeof(bool), typeof(MessageDialog), new PropertyMetadata(false));

        public bool DisplayDrivesDataGrid
        {
            get => (bool)GetValue(DisplayDrivesDataGridProperty);
            set => SetValue(DisplayDrivesDataGridProperty, value);
        }

        public static readonly DependencyProperty EnableBottomWarningProperty = DependencyProperty.Register(nameof(EnableBottomWarning), typeof(bool), typeof(MessageDialog), new PropertyMetadata(false));

        public bool EnableBottomWarning
        {
            get => (bool)GetValue(EnableBottomWarningProperty);
            set => SetValue(EnableBottomWarningProperty, value);
        }

        public static readonly DependencyProperty EnableHelpPageProperty = DependencyProperty.Register(nameof(EnableHelpPage), typeof(bool), typeof(MessageDialog), new PropertyMetadata(false));

        public bool EnableHelpPage
        {
            get => (bool)GetValue(EnableHelpPageProperty);
            set => SetValue(EnableHelpPageProperty, value);
        }

        public static readonly DependencyProperty EnableInformationProperty = DependencyProperty.Register(nameof(EnableInformation), typeof(bool), typeof(MessageDialog), new PropertyMetadata(false));

        public bool EnableInformation
        {
            get => (bool)GetValue(EnableInformationProperty);
            set => SetValue(EnableInformationProperty, value);
        }

        public static readonly DependencyProperty EnableTopWarningProperty = DependencyProperty.Register(nameof(EnableTopWarning), typeof(bool), typeof(MessageDialog), new PropertyMetadata(false));

        public bool EnableTopWarning
        {
            get => (bool)GetValue(EnableTopWarningProperty);
            set => SetValue(EnableTopWarningProperty, value);
        }

        public static readonly DependencyProperty HelpButtonAutomationIdProperty = DependencyProperty.Register(nameof(HelpButtonAutomationId), typeof(string), typeof(WarningMessage), new PropertyMetadata(string.Empty));

        public string HelpButtonAutomationId
        {
            get => (string)GetValue(HelpButtonAutomationIdProperty);
            set => SetValue(HelpButtonAutomationIdProperty, value);
        }

        public static readonly DependencyProperty HelpPageProperty = DependencyProperty.Register(nameof(HelpPage), typeof(string), typeof(MessageDialog), new PropertyMetadata(string.Empty));

        public string HelpPage
        {
            get => (string)GetValue(HelpPageProperty);
            set => SetValue(HelpPageProperty, value);
        }

        public static readonly DependencyProperty InformationTextProperty = DependencyProperty.Register(nameof(InformationText), typeof(string), typeof(MessageDialog), new PropertyMetadata(string.Empty));

        public string InformationText
        {
            get => (string)GetValue(InformationTextProperty);
            set => SetValue(InformationTextProperty, value);
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(MessageDialog), new PropertyMetadata(string.Empty));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(MessageDialog), new PropertyMetadata("Cancel"));

        public string NegativeButtonText
        {
            get => (string)GetValue(NegativeButtonTextProperty);
            set => SetValue(NegativeButtonTextProperty, value);
        }

        public static readonly DependencyProperty TopWarningTextProperty = DependencyProperty.Register(nameof(TopWarningText), typeof(string), typeof(MessageDialog), new PropertyMetadata(string.Empty));

        public string TopWarningText
        {
            get => (string)GetValue(TopWarningTextProperty);
            set => SetValue(TopWarningTextProperty, value);
        }

        public static readonly DependencyProperty WarningTextProperty = DependencyProperty.Register(nameof(WarningText), typeof(string), typeof(MessageDialog), new PropertyMetadata(string.Empty));

        public string WarningText
        {
            get => (string)GetValue(WarningTextProperty);
            set => SetValue(WarningTextProperty, value);
        }

        #endregion

        #region Properties - Readonly

        /// <summary>
        /// Set once in the constructor; it decides which checks UpdateVolumeActionAvailability
        /// runs.
        /// </summary>
        private readonly DialogType dialogType;

        private readonly ReadOnlyObservableCollection<DriveViewModel> selectedDrives;
        /// <summary>
        /// Holds only the drives whose IsDriveSelected is true, kept up to date by the DynamicData
        /// pipeline built in the constructor.
        /// </summary>
        public ReadOnlyObservableCollection<DriveViewModel> SelectedDrives => selectedDrives;

        #endregion

        #region Methods - Protected

        /// <summary>
        /// Confirm button: completes the dialog with true.
        /// </summary>
        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            SetResult(true);
        }

        /// <summary>
        /// Only Enter confirms; every other key that reaches this handler is ignored. The result is
        /// set before the handlers are removed.
        /// </summary>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            SetResult(true);
            CleanUpHandlers();
        }

        /// <summary>
        /// False stands for "not confirmed" in this dialog.
        /// </summary>
        protected override bool CreateNegativeResult()
        {
            return false;
        }

        /// <summary>
        /// The base handling runs first, then false is set as the result.
        /// </summary>
        protected override void NegativeHandler(object sender, RoutedEventArgs e)
        {
            base.NegativeHandler(sender, e);
            SetResult(false);
        }

        /// <summary>
        /// Handlers are removed first and false is set after, the reverse of the affirmative key
        /// handler's order.
        /// </summary>
        protected override void NegativeKeyHandler(object sender, KeyEventArgs e)
        {
            CleanUpHandlers();
            SetResult(false);
        }

        /// <summary>
        /// Runs on load, so the texts passed in through MetroDialogSettings replace the default
        /// button labels.
        /// </summary>
        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;
        }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Adjusts the grid's columns for a small informational grid once the grid has loaded.
        /// </summary>
        private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            DrivesDataGrid.UpdateColumnsSelectionForSmallInformationalGrid();
        }

        /// <summary>
        /// Array dialogs close when the current array becomes invalid.
        /// </summary>
        private bool IsArrayActionDialog() => dialogType == DialogType.ArrayCreationMessage || dialogType == DialogType.ArrayDeletionMessage;

        /// <summary>
        /// Volume dialogs close when the current volume becomes invalid.
        /// </summary>
        private bool IsVolumeActionDialog() => dialogType == DialogType.VolumeResetMessage ||
                                               dialogType == DialogType.VolumeActivationMessage ||
                                               dialogType == DialogType.VolumeDeletionMessage ||
                                               dialogType == DialogType.MaintenanceModeMessage ||
                                               dialogType == DialogType.IntelVolumeFixMessage;

        /// <summary>
        /// Called by every constructor subscription. It first closes the dialog quietly when its
        /// target volume or array is no longer valid. Otherwise it checks per dialog type whether
        /// the action still applies and, if not, closes with an error. A dialog stays open only
        /// when the method reaches the break after its switch.
        /// </summary>
        private void UpdateVolumeActionAvailability()
        {
            if (IsArrayActionDialog() && !DataModel.IsCurrentArrayValid)
            {
                CloseDialog();
                return;
            }

            if (IsVolumeActionDialog() && !DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            switch (dialogType)
            {
                // Reset has no state requirement beyond the volume being valid, which the check
                // above already enforces.
                case DialogType.Generic:
                case DialogType.VolumeResetMessage:
                    return;

                case DialogType.VolumeActivationMessage:
                case DialogType.MaintenanceModeMessage:
                case DialogType.IntelVolumeFixMessage:
                {
                    // The property pattern also fails when CurrentVolume is null. For example, a
                    // volume in any state other than SSI_MAINTENANCE, or no volume at all, closes
                    // the dialog with an error.
                    if (DataModel.CurrentVolume is not { Model.State: ssi_volume_state.SSI_MAINTENANCE })
                    {
                        CloseDialogWithError();
                        return;
                    }

                    break;
                }

                case DialogType.VolumeDeletionMessage:
                {
                    // Deletion stays open only for a failed volume whose member drives among
                    // AvailableDrives are all failed. Example: a failed volume with two members,
                    // one failed and one not, makes Any true, so the dialog closes with an error.
                    // If no member drives are found, Any is false and the dialog stays open.
                    if (DataModel.CurrentVolume is { Model.State: ssi_volume_state.SSI_FAILED } &&
                        !DataModel.AvailableDrives.Where(drive => StorageQueries.IsMemberDrive(drive, DataModel.CurrentVolume)).Any(drive => drive.Model.Status != ssi_drive_status.SSI_DRIVE_FAILED))
                        break;

                    CloseDialogWithError();
                    return;
                }

                // The limit works out to 32 × 1024 × 1024 = 33,554,432 in FreeSize units. The
                // dialog closes with an error when the array has less than that, when not all
                // members are normal, or when exactly two volumes are available for it. A null
                // CurrentArray passes this check.
                case DialogType.ArrayCreationMessage:
                {
                    // Creation of an array requires at least 32 MB free space.
                    if (DataModel.CurrentArray is not null && (DataModel.CurrentArray.Model.FreeSize < 32.0 * 1024 * 1024 || !DataModel.CurrentArray.AllMembersNormal || DataModel.CurrentArray.AvailableVolumesForArray.Count == 2))
                    {
                        CloseDialogWithError();
                        return;
                    }

                    break;
                }

                case DialogType.ArrayDeletionMessage:
                {
                    // Deletion closes with an error while any volume in the array has Rwh. A null
                    // CurrentArray leaves the dialog open.
                    if (DataModel.CurrentArray is not null && DataModel.CurrentArray.AnyVolumeWithRwh)
                    {
                        CloseDialogWithError();
                        return;
                    }

                    break;
                }

                // Same rule as in the constructor: any unlisted dialog type throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
