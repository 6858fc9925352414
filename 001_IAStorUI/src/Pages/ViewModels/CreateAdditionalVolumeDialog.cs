/*
 * Shows a dialog that collects a name, a RAID level and a strip size for a new volume on the
 * current array, and returns them as a tuple. On load it keeps only the controller's RAID levels
 * that fit the number of drives in the array, preselects the first one, and fills the strip-size
 * list for it. Picking another level, by radio button or by SelectRaidLevel, refreshes the strip
 * sizes. A reactive subscription made in the constructor watches the array and its first available
 * volume, and closes the dialog when they stop allowing a new volume. The volume name is checked
 * through the IDataErrorInfo indexer, and the Enter key is accepted only when that check passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using IAStorUI.Helpers;
using SSI_Managed;
using IAStorUI.Model.Helpers;
using IAStorUI.Validation;
using System.Windows.Input;

namespace IAStorUI.Pages.ViewModels
{
    public partial class CreateAdditionalVolumeDialog : CreateAdditionalVolumeConcreteInputDialog, IDataErrorInfo
    {
        /// <summary>
        /// The "OK" and "Cancel" defaults apply only until OnLoaded copies the button texts from
        /// DialogSettings.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty = DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string),
            typeof(CreateAdditionalVolumeDialog), new PropertyMetadata("OK"));

        public static readonly DependencyProperty AvailableRaidLevelsProperty = DependencyProperty.Register(nameof(AvailableRaidLevels), 
            typeof(List<RaidLevelViewModel>), typeof(CreateAdditionalVolumeDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty DataStripSizesProperty = DependencyProperty.Register(nameof(DataStripSizes),
            typeof(List<StripSizeViewModel>), typeof(CreateAdditionalVolumeDialog),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DataStripSizeVisibilityProperty = DependencyProperty.Register(nameof(DataStripSizeVisibility),
            typeof(bool), typeof(CreateAdditionalVolumeDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string),
            typeof(CreateAdditionalVolumeDialog),
            new PropertyMetadata(null));

        public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register(nameof(NegativeButtonText),
            typeof(string), typeof(CreateAdditionalVolumeDialog), new PropertyMetadata("Cancel"));

        public static readonly DependencyProperty SelectedStripSizeProperty = DependencyProperty.Register(nameof(SelectedStripSize),
            typeof(StripSizeViewModel), typeof(CreateAdditionalVolumeDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty VolumeNameProperty = DependencyProperty.Register(nameof(VolumeName), typeof(string),
            typeof(CreateAdditionalVolumeDialog), new PropertyMetadata(null));

        /// <summary>
        /// The chosen level is kept here rather than read from the IsSelected flags.
        /// UpdateStripSizes reads this field, so it must be assigned before that call.
        /// </summary>
        private ssi_raid_level selectedRaidLevel;

        internal CreateAdditionalVolumeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            // In the test configuration the XAML is not loaded, so NewVolumeNameTextBox stays
            // null; the null-conditional in UpdateActionAvailability allows for this.
            if(!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // The subscription is added to CleanUp and reruns UpdateActionAvailability whenever
            // array validity, the volume count, the first available volume's name, size or state,
            // or the array's free size changes. The paths index AvailableVolumesForArray[0], so
            // they expect at least one entry.
            CleanUp.Add(this.WhenAnyValue(property => property.DataModel.IsCurrentArrayValid, property => property.DataModel.AvailableVolumes.Count,
                property => property.DataModel.CurrentArray.AvailableVolumesForArray[0].Model.Name, property => property.DataModel.CurrentArray.AvailableVolumesForArray[0].TotalSize,
                property => property.DataModel.CurrentArray.AvailableVolumesForArray[0].Model.State,
                property => property.DataModel.CurrentArray.FreeSize).
                Subscribe(fields => { UpdateActionAvailability(); }));
        }

        public string AffirmativeButtonText
        {
            get => (string) GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public List<RaidLevelViewModel> AvailableRaidLevels
        {
            get => (List<RaidLevelViewModel>) GetValue(AvailableRaidLevelsProperty);
            set => SetValue(AvailableRaidLevelsProperty, value);
        }

        public List<StripSizeViewModel> DataStripSizes
        {
            get => (List<StripSizeViewModel>) GetValue(DataStripSizesProperty);
            set => SetValue(DataStripSizesProperty, value);
        }

        public bool DataStripSizeVisibility
        {
            get => (bool) GetValue(DataStripSizeVisibilityProperty);
            set => SetValue(DataStripSizeVisibilityProperty, value);
        }

        /// <summary>
        /// The object-level error is always empty, so every error comes from the per-property
        /// indexer.
        /// </summary>
        public string Error => string.Empty;

        public string Message
        {
            get => (string) GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string NegativeButtonText
        {
            get => (string) GetValue(NegativeButtonTextProperty);
            set => SetValue(NegativeButtonTextProperty, value);
        }

        public StripSizeViewModel SelectedStripSize
        {
            get => (StripSizeViewModel) GetValue(SelectedStripSizeProperty);
            set => SetValue(SelectedStripSizeProperty, value);
        }

        public string VolumeName
        {
            get => (string) GetValue(VolumeNameProperty);
            set => SetValue(VolumeNameProperty, value);
        }

        /// <summary>
        /// Only VolumeName is validated. The enum result of IsVolumeNameCorrect becomes a message
        /// string, and any other column gets an empty string, which means no error.
        /// </summary>
        public string this[string columnName] => columnName == nameof(VolumeName) ? VolumeValidation.VolumeNameValidationToString(DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName)) : string.Empty;

        /// <summary>
        /// Gives outside callers a public way to run the load logic in OnLoaded.
        /// </summary>
        public void Load()
        {
            OnLoaded();
        }

        public void SelectRaidLevel(ssi_raid_level raidLevel)
        {
            // AvailableRaidLevels must already be filled by Load and must contain raidLevel,
            // because First throws when nothing matches.
            RaidLevelViewModel selectedLevel = AvailableRaidLevels.First(level => level.RaidLevel.Equals(raidLevel));
            selectedRaidLevel = selectedLevel.RaidLevel;
            UpdateStripSizes(selectedLevel);
        }

        public override Task<Tuple<string, ssi_raid_level, ssi_strip_size>> WaitForButtonPressAsync()
        {
            return WaitForButtonPressAsync(NewVolumeNameTextBox);
        }

        protected override void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            // The result is set before the base handler runs, and Handled stops the click from
            // routing further.
            SetPositiveResult();

            base.AffirmativeHandler(sender, e);
            e.Handled = true;
        }

        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            // Any other key, or Enter with a name that does not return cnvnr_ok, leaves the dialog
            // open.
            if(e.Key == Key.Enter && DataModel.HelperViewModel.IsVolumeNameCorrect(VolumeName) == volume_name_validation_result.cnvnr_ok)
            {
                CleanUpHandlers();
                SetPositiveResult();
            }
        }

        protected override Tuple<string, ssi_raid_level, ssi_strip_size> CreateNegativeResult()
        {
            // Cancelling yields an empty name, zero_level and zero_k.
            return Tuple.Create(string.Empty, ssi_raid_level.zero_level, ssi_strip_size.zero_k);
        }

        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;

            // Counts the drives under the controller whose ArrayId matches the current array. For
            // example, with 2 drives a level is kept only if its MinDrivesCount is at most 2 and
            // its MaxDrivesCount is at least 2.
            int numberOfDrivesInArray = DataModel.DrivesUnderCurrentController.
                Count(d => d.Model.ArrayId.Equals(DataModel.CurrentArray.Model.Id));

            var supportedRaidLevels = DataModel.CurrentController.SupportedRaidLevels.ToList();
            var availableRaidLevels = new List<RaidLevelViewModel>();
            foreach(RaidLevelViewModel avLevel in supportedRaidLevels.Where(raidLevel =>
                numberOfDrivesInArray >= raidLevel.RaidLevelDescriptor.MinDrivesCount &&
                numberOfDrivesInArray <= raidLevel.RaidLevelDescriptor.MaxDrivesCount))
            {
                // On a VMD controller in RAID SKU mode, when the first volume of the array is a
                // system volume, every level except 'volume' is skipped.
                if(avLevel.RaidLevel != ssi_raid_level.volume &&
                    DataModel.CurrentController.Model.Type == ssi_controller_type.sctrl_type_vmd &&
                    DataModel.VolumesUnderCurrentArray.First().Model.SystemVolume &&
                    ((VmdController) DataModel.CurrentController.Model).SkuMode == ssi_sku_mode.skum_raid)
                {
                    continue;
                }
                
                // Clears any earlier selection so that only the first kept level ends up marked.
                avLevel.IsSelected = false;
                availableRaidLevels.Add(avLevel);
            }
            // If no level fits, selectedRaidLevel and the strip sizes stay unchanged, and an empty
            // list is bound.
            if(availableRaidLevels.Count > 0)
            {
                var first = availableRaidLevels.First();
                selectedRaidLevel = first.RaidLevel;
                first.IsSelected = true;
                UpdateStripSizes(first);
            }
            AvailableRaidLevels = availableRaidLevels;
            
            // The proposed name goes through the indexer validation like a typed one.
            VolumeName = DataModel.GetNextName();
        }

        private void SelectRaidLevel(object sender, RoutedEventArgs e)
        {
            // Each radio button carries its RaidLevelViewModel in Tag; the event source is cast to
            // RadioButton.
            var selectedLevel = (RaidLevelViewModel) ((RadioButton) e.Source).Tag;
            selectedRaidLevel = selectedLevel.RaidLevel;
            UpdateStripSizes(selectedLevel);
        }

        private void SetPositiveResult()
        {
            // With no strip size selected, for example while the list is empty, zero_k is
            // returned.
            SetResult(Tuple.Create(VolumeName, selectedRaidLevel, SelectedStripSize?.StripSize ?? ssi_strip_size.zero_k));
        }

        private void UpdateActionAvailability()
        {
            // Returning here skips the checks below that dereference CurrentArray.
            if(!DataModel.IsCurrentArrayValid)
            {
                CloseDialog();
                return;
            }

            // The dialog closes with an error when the first available volume is no longer
            // available or the array's free size is below 33554432. There is no return, so the
            // binding refresh below still runs.
            if(DataModel.CurrentArray.AvailableVolumesForArray[0].Model.State != ssi_volume_state.available ||
               DataModel.CurrentArray.Model.FreeSize < 33554432.0)
            {
                CloseDialogWithError();
            }

            // On the model's dispatcher, pushes the text box's current text back through its
            // binding so the name is evaluated again against the changed data.
            DataModel.CurrentDispatcher.Invoke(() => { NewVolumeNameTextBox?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource(); });
        }

        private void UpdateStripSizes(RaidLevelViewModel newRaidLevelViewModel)
        {
            // Reads the field, not the argument: the strip size is hidden only for raid1.
            DataStripSizeVisibility = (selectedRaidLevel != ssi_raid_level.raid1);
            DataStripSizes = newRaidLevelViewModel.SupportedStripSizes.ToList();
            // The default strip size depends on the number of drives in the current array, counted
            // the same way as in OnLoaded, and on the controller.
            SelectedStripSize = newRaidLevelViewModel.GetDefaultStripSize(
                DataModel.DrivesUnderCurrentController.Count(drive=> drive.Model.ArrayId.Equals(DataModel.CurrentArray.Model.Id)), DataModel.CurrentController);
        }
    }
}
