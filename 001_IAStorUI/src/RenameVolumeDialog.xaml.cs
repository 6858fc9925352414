/*
 * Asks for a new name for the current volume and yields the typed string, or string.Empty on
 * Cancel. The text is validated through IDataErrorInfo: the indexer sends Input to
 * HelperViewModel.IsVolumeNameCorrect and turns the outcome into a message with VolumeValidation.
 * One subscription watches volume validity, name, state and the number of available volumes. On
 * each change it either closes the dialog when renaming no longer applies, or forces the text box
 * to push its text again so validation reruns.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IAStorUI.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for RenameVolumeDialog.xaml
    /// </summary>
    public partial class RenameVolumeDialog : InputDialog<string>, IDataErrorInfo
    {
        internal RenameVolumeDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
            if (!UxConfiguration.IsTestConfiguration)
            {
                InitializeComponent();
            }

            // WhenAnyValue emits once on subscribe, so the checks run as soon as the dialog is
            // built. Watching AvailableVolumes.Count reruns them whenever volumes appear or
            // disappear.
            this.CleanUp.Add(this
                .WhenAnyValue(
                    property => property.DataModel.IsCurrentVolumeValid,
                    property => property.DataModel.CurrentVolume.Model.Name,
                    property => property.DataModel.CurrentVolume.Model.State,
                    property => property.DataModel.AvailableVolumes.Count)
                .Subscribe(_ => this.UpdateActionAvailability()));
        }

        public static readonly DependencyProperty AffirmativeButtonTextProperty =
            DependencyProperty.Register("AffirmativeButtonText",
                                        typeof(string),
                                        typeof(RenameVolumeDialog),
                                        new PropertyMetadata("OK"));

        /// <summary>
        /// Starts null, so pressing OK before anything is typed passes no result.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register("Input",
                                        typeof(string),
                                        typeof(RenameVolumeDialog),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message",
                                        typeof(string),
                                        typeof(RenameVolumeDialog),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty NegativeButtonTextProperty =
            DependencyProperty.Register("NegativeButtonText",
                                        typeof(string),
                                        typeof(RenameVolumeDialog),
                                        new PropertyMetadata("Cancel"));

        public string AffirmativeButtonText
        {
            get { return (string)GetValue(AffirmativeButtonTextProperty); }
            set { SetValue(AffirmativeButtonTextProperty, value); }
        }

        /// <summary>
        /// An empty Error means no object-level error; all validation is done per property through
        /// the indexer.
        /// </summary>
        public string Error => string.Empty;

        public string Input
        {
            get { return (string)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public string NegativeButtonText
        {
            get { return (string)GetValue(NegativeButtonTextProperty); }
            set { SetValue(NegativeButtonTextProperty, value); }
        }

        /// <summary>
        /// WPF calls this indexer with the name of the bound property. Only Input is checked; any
        /// other name gets an empty string, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Input":
                        return VolumeValidation.VolumeNameValidationToString(this.DataModel.HelperViewModel.IsVolumeNameCorrect(this.Input));
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Passes any non-null Input to SetResult. Handled stops the Click from bubbling further.
        /// </summary>
        protected void AffirmativeHandler(object sender, RoutedEventArgs e)
        {
            if (this.Input != null)
            {
                this.SetResult(this.Input);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Enter acts only when IsVolumeNameCorrect reports CORRECT; other keys and names that fail
        /// validation are ignored. CleanUpHandlers runs before the result is set.
        /// </summary>
        protected override void AffirmativeKeyHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && this.DataModel.HelperViewModel.IsVolumeNameCorrect(this.Input) == VolumeNameValidation.CORRECT)
            {
                this.CleanUpHandlers();
                if (this.Input != null)
                {
                    this.SetResult(this.Input);
                }
            }
        }

        /// <summary>
        /// string.Empty marks Cancel, distinct from the null that Input holds before anything is
        /// typed.
        /// </summary>
        protected override string CreateNegativeResult()
        {
            return string.Empty;
        }

        protected override void OnLoaded()
        {
            this.AffirmativeButtonText = this.DialogSettings.AffirmativeButtonText;
            this.NegativeButtonText = this.DialogSettings.NegativeButtonText;
        }

        /// <summary>
        /// Invoked on subscribe and on each watched change. An invalid volume closes plainly and
        /// returns before CurrentVolume is read, and a volume that is not Normal closes with an
        /// error. The final step goes through CurrentDispatcher because the text box belongs to the
        /// UI thread. It pushes the box's text into Input again so the indexer revalidates it
        /// against the changed volume data; the null-conditional skips this when there is no Text
        /// binding.
        /// </summary>
        private void UpdateActionAvailability()
        {
            // if anything changes about the selected drives (including the hotkey source), close the dialog since action is invalid
            // this includes any change where the ctlr, volume, or drive become stale or disconnectected
            // and when the volume state changes to anything else than "Normal" since the action becomes invalid

            if (!this.DataModel.IsCurrentVolumeValid)
            {
                this.CloseDialog();
                return;
            }

            // Any state other than Normal closes with an error.
            if (!this.DataModel.CurrentVolume.IsNormal())
            {
                this.CloseDialogWithError();
            }

            // force update of entered text
            this.DataModel.CurrentDispatcher.Invoke(() => this.NewVolumeNameTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource());
        }

    }
}
