/*
 * A confirmation dialog whose result pairs "confirmed" with the state of an optional auto-repair
 * checkbox. The constructor watches the current volume's validity, state and RAID level, and
 * closes the dialog as soon as the volume turns invalid or not normal. OnLoaded copies the button
 * captions from the dialog settings and shows the checkbox, pre-ticked, only for volumes with a
 * RAID level. The button or key path returns (true, checkbox); the negative path returns (false,
 * false).
 */
using IAStorUI.Model;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using ReactiveUI;

using System;
using System.Windows;
using System.Windows.Input;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for VerifyRepairDialog.xaml
    /// </summary>
    public partial class VerifyRepairDialog : VerifyRepairConcreteInputDialog
    {
        /// <summary>
        /// The "OK" default holds only until OnLoaded overwrites it with
        /// DialogSettings.AffirmativeButtonText.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty
            = DependencyProperty.Register(
                nameof(AffirmativeButtonText),
                typeof(string),
                typeof(VerifyRepairDialog),
                new PropertyMetadata("OK"));

        /// <summary>
        /// This starts false and becomes true only in OnLoaded for RAID volumes, so a non-RAID
        /// confirmation always carries false.
        /// </summary>
        public static readonly DependencyProperty AutomaticallyRepairErrorsProperty
            = DependencyProperty.Register(
                nameof(AutomaticallyRepairErrors),
                typeof(bool),
                typeof(VerifyRepairDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CheckboxVisibleProperty
            = DependencyProperty.Register(
                nameof(CheckboxVisible),
                typeof(bool),
                typeof(VerifyRepairDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty
            = DependencyProperty.Register(
                nameof(NegativeButtonText),
                typeof(string),
                typeof(VerifyRepairDialog),
                new PropertyMetadata("Cancel"));

        internal VerifyRepairDialog(
            SystemDataViewModel dataModel,
            MetroWindow parentWindow,
            MetroDialogSettings settings)
            : base(dataModel,
                   parentWindow,
                   settings)
        {
            // Under the test configuration the XAML is not loaded, so the dialog logic runs
            // without its visual tree.
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // WhenAnyValue also emits the current values when it subscribes, so an already invalid
            // or abnormal volume closes the dialog at once. The subscription handle goes into
            // CleanUp rather than being discarded.
            _ = CleanUp.Add(
                this.WhenAnyValue(
                        property => property.DataModel.IsCurrentVolumeValid,
                        property => property.DataModel.CurrentVolume.Model.State,
                        property => property.DataModel.CurrentVolume.Model.RaidLevel)
                    .Subscribe(
                        _ =>
                            UpdateActionAvailability()));
        }

        public string AffirmativeButtonText
        {
            get => (string)GetValue(AffirmativeButtonTextProperty);
            set => SetValue(AffirmativeButtonTextProperty, value);
        }

        public bool AutomaticallyRepairErrors
        {
            get => (bool)GetValue(AutomaticallyRepairErrorsProperty);
            set => SetValue(AutomaticallyRepairErrorsProperty, value);
        }

        public bool CheckboxVisible
        {
            get => (bool)GetValue(CheckboxVisibleProperty);
            set => SetValue(CheckboxVisibleProperty, value);
        }

        public string NegativeButtonText
        {
            get => (string)GetValue(NegativeButtonTextProperty);
            set => SetValue(NegativeButtonTextProperty, value);
        }

        /// <summary>
        /// Lets callers run the load setup directly instead of waiting for the dialog's own load.
        /// </summary>
        public void Load()
            => OnLoaded();

        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            SetPositiveResult();
            e.Handled = true;
        }

        /// <summary>
        /// The result is set before the base handler runs, so it is already in place when the base
        /// reacts to the key.
        /// </summary>
        protected override void AffirmativeKeyHandler(
            object sender,
            KeyEventArgs e)
        {
            SetPositiveResult();

            base.AffirmativeKeyHandler(
                sender,
                e);
        }

        /// <summary>
        /// Cancelling reports neither confirmation nor repair.
        /// </summary>
        protected override Tuple<bool, bool> CreateNegativeResult()
            => Tuple.Create(false, false);

        protected override void OnLoaded()
        {
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;

            // When there is no RAID level, the method returns early, so the checkbox stays hidden
            // and repair stays false.
            if (DataModel.CurrentVolume.Model.RaidLevel == SSI_Managed.ssi_raid_level.NONE)
            {
                return;
            }

            CheckboxVisible = true;
            AutomaticallyRepairErrors = true;
        }

        /// <summary>
        /// For example, a RAID volume with the checkbox left ticked gives (true, true), and an
        /// unticked one gives (true, false).
        /// </summary>
        private void SetPositiveResult()
            => SetResult(Tuple.Create(true, AutomaticallyRepairErrors));

        /// <summary>
        /// A volume that is no longer valid closes the dialog, and one that is not normal closes it
        /// with an error.
        /// </summary>
        private void UpdateActionAvailability()
        {
            // The validity check comes first and returns, so an invalid volume closes the dialog
            // plainly and never reaches the error close or the IsNormal call on CurrentVolume.
            if (!DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            if (!DataModel.CurrentVolume.IsNormal())
            {
                CloseDialogWithError();
            }
        }
    }
}
