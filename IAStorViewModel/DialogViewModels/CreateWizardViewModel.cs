using System.Collections.ObjectModel;
using IAStorViewModel.ControlViewModels;
using IAStorViewModel.CreateVolume;

namespace IAStorViewModel.DialogViewModels
{
    /// <summary>What the Create wizard proposes: the controller, the array and the volume.</summary>
    public class CreateVolumeDataViewModel : BaseViewModel
    {
        public CreateVolumeDataViewModel()
        {
            Controllers = new ObservableCollection<RadioButtonView>();
        }

        public ProposedArrayViewModel ProposedArray { get; set; }
        public ProposedVolumeViewModel ProposedVolume { get; set; }

        /// <summary>The controllers that can take the volume, as choices.</summary>
        public ObservableCollection<RadioButtonView> Controllers { get; private set; }
    }

    /// <summary>The Create wizard's view model.</summary>
    public class CreateWizardViewModel : BaseViewModel
    {
        public CreateVolumeDataViewModel CreateVolumeData { get; private set; }
    }
}
