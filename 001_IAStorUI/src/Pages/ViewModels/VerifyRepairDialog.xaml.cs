/*
 * Implements the dialog that confirms a verify run on the current volume, with a repair option for
 * volumes other than RAID 1. Its result is a pair: the first value is true when confirmed, the
 * second carries the repair choice. The constructor watches the volume's validity, state and RAID
 * level and closes the dialog whenever verification can no longer go ahead.
 */
using IAStorUI.Helpers;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

namespace IAStorUI.Pages.ViewModels
{
    public partial class VerifyRepairDialog : VerifyRepairConcreteInputDialog
    {
        #region Constructors

        internal VerifyRepairDialog(
            SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            InitializeComponent();

            // WhenAnyValue emits at once, so a volume that is already invalid or not normal closes
            // the dialog during construction.
            CleanUp.Add(this.WhenAnyValue(
                property => property.DataModel.IsCurrentVolumeValid,
                property => property.DataModel.CurrentVolume.Model.State,
                property => property.DataModel.CurrentVolume.Model.RaidLevel)
                .Subscribe(_ => UpdateActionAvailability()));
        }

        #endregion

        #region Event-related methods

        /// <summary>
        /// The base handler is not called here; setting the result and marking the event handled is
        /// all this does.
        /// </summary>
        protected override void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            SetPositiveResult();
            e.Handled = true;
        }

        /// <summary>
        /// SetPositiveResult runs for every key before the base handler gets the event.
        /// </summary>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            SetPositiveResult();
            base.AffirmativeKeyHandler(sender, e);
        }

        /// <summary>
        /// Cancel reports (false, false): not confirmed, no repair.
        /// </summary>
        protected override Tuple<bool, bool> CreateNegativeResult() => Tuple.Create(false, false);

        /// <summary>
        /// For RAID 1 the repair checkbox stays hidden and AutomaticallyRepairErrors keeps its
        /// false default. For any other level the checkbox is shown and repair is preselected.
        /// </summary>
        protected override void OnLoaded()
        {
            if (DataModel.CurrentVolume.Model.RaidLevel != ssi_raid_level.raid1)
            {
                CheckboxVisible = true;
                AutomaticallyRepairErrors = true;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Pairs the confirmation with the checkbox value, for example (true, false) when a user
        /// clears repair or the volume is RAID 1.
        /// </summary>
        private void SetPositiveResult()
        {
            SetResult(Tuple.Create(true, AutomaticallyRepairErrors));
        }

        /// <summary>
        /// An invalid volume closes the dialog, and any state other than normal closes it with an
        /// error.
        /// </summary>
        private void UpdateActionAvailability()
        {
            if (!DataModel.IsCurrentVolumeValid)
            {
                CloseDialog();
                return;
            }

            if (DataModel.CurrentVolume.Model.State != ssi_volume_state.normal)
            {
                CloseDialogWithError();
            }
        }

        #endregion

        #region Dependency Properties + Fields

        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register(
                "AffirmativeButtonText", typeof(string), typeof(VerifyRepairDialog), new PropertyMetadata("OK"));

        public static readonly DependencyProperty AutomaticallyRepairErrorsProperty =
            DependencyProperty.Register(
                "AutomaticallyRepairErrors",
                typeof(bool),
                typeof(VerifyRepairDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty CheckboxVisibleProperty =
            DependencyProperty.Register(
                "CheckboxVisible", typeof(bool), typeof(VerifyRepairDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register(
                "NegativeButtonText", typeof(string), typeof(VerifyRepairDialog), new PropertyMetadata("Cancel"));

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

        #endregion
    }
}
