using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IAStorUI.Model;
using IAStorUI.Model.Helpers;
using IAStorUI.Validation;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;

namespace IAStorUI.Pages.ViewModels {
    /// <summary>
    /// Interaction logic for RenameVolumeDialog.xaml.
    /// </summary>
    public partial class RenameVolumeDialog : InputDialog<string>, IDataErrorInfo {
        #region Dependency Properties

        /// <summary>
        /// The affirmative button text property.
        /// </summary>
        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register(nameof(AffirmativeButtonText), typeof(string), typeof(RenameVolumeDialog), new PropertyMetadata("OK"));

        /// <summary>
        /// The input property.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register(nameof(Input), typeof(string), typeof(RenameVolumeDialog), new PropertyMetadata(null));

        /// <summary>
        /// The message property.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(RenameVolumeDialog), new PropertyMetadata(null));

        /// <summary>
        /// The negative button text property.
        /// </summary>
        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register(nameof(NegativeButtonText), typeof(string), typeof(RenameVolumeDialog), new PropertyMetadata("Cancel"));

        #endregion

        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameVolumeDialog" /> class.
        /// </summary>
        internal RenameVolumeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings) {
            // In the test configuration the XAML is not loaded, so NewVolumeNameTextBox stays
            // null.
            if (!UxConfiguration.IsTestConfiguration) {
                InitializeComponent();
            }

            // Name and AvailableVolumes.Count are watched so the typed name is revalidated when
            // this or another volume is renamed, added or removed. The first emission happens on
            // subscribe.
            _ = CleanUp.Add(this.WhenAnyValue(
                property => property.DataModel.IsCurrentVolumeValid,
                property => property.DataModel.CurrentVolume.Model.Name,
                property => property.DataModel.CurrentVolume.Model.State,
                property => property.DataModel.AvailableVolumes.Count)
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
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// Gets or sets the input property.
        /// </summary>
        /// <value>
        /// The input string.
        /// </value>
        public string Input {
            get => (string)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }

        /// <summary>
        /// Gets or sets the message property.
        /// </summary>
        /// <value>
        /// The message to display.
        /// </value>
        public string Message {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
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
        /// Checks if the input volume name is valid.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns></returns>
        public string this[string columnName] => columnName == nameof(Input)
                    ? VolumeValidation.VolumeNameValidationToString(DataModel.HelperViewModel.IsVolumeNameCorrect(Input))
                    : string.Empty;

        #endregion

        public override System.Threading.Tasks.Task<string> WaitForButtonPressAsync() => WaitForButtonPressAsync(new FrameworkElement[] { NewVolumeNameTextBox });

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
            // The base handler runs first. A null Input sets no result from this handler.
            base.AffirmativeHandler(sender, e);

            if (Input != null) {
                SetResult(Input);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Executes the affirmative key action.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="KeyEventArgs" /> instance containing the event data.
        /// </param>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e) {
            // Enter does nothing while the name is rejected, so the dialog stays open with the
            // validation error shown.
            if (e.Key != Key.Enter || DataModel.HelperViewModel.IsVolumeNameCorrect(Input) != ssi_validation_volume_name.ssi_valid_volume_name) _ = 0; //do nothing unless Enter is pressed with a valid name
            else {
                CleanUpHandlers();

                if (Input != null) {
                    SetResult(Input);
                }
            }
        }

        /// <summary>
        /// Creates the negative result.
        /// </summary>
        /// <returns></returns>
        protected override string CreateNegativeResult() => string.Empty;

        /// <summary>
        /// Called when the dialog is loaded.
        /// </summary>
        protected override void OnLoaded() {
            // Replaces the OK and Cancel defaults of the dependency properties with the texts from
            // the dialog settings.
            AffirmativeButtonText = DialogSettings.AffirmativeButtonText;
            NegativeButtonText = DialogSettings.NegativeButtonText;
        }

        #endregion

        private void UpdateActionAvailability() {
            // Rename applies only to healthy volumes. An invalid volume closes the dialog quietly,
            // and any other non-healthy state closes it with an error.
            if (!DataModel.IsCurrentVolumeValid) {
                CloseDialog();
                return;
            }

            if (DataModel.CurrentVolume.Model.State != ssi_volume_state.ssi_volume_state_healthy) {
                CloseDialogWithError();
            }

            // Pushes the current text back into Input so the IDataErrorInfo indexer runs again
            // against the changed volume names. This goes through the dispatcher because the
            // change may be raised off the UI thread, while the binding belongs to the text box.
            DataModel.CurrentDispatcher.Invoke(() => NewVolumeNameTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource());
        }
    }
}
