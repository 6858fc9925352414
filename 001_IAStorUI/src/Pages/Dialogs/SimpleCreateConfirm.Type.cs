using System.Windows;
using IAStorUI.Actions;
using IAStorUtil;
using IAStorViewModel.CreateVolume;

namespace IAStorUI.Pages.Dialogs
{
    public partial class SimpleCreateConfirm
    {
        /// <summary>Proposes a volume of this level made of the disks in no array, for the user to confirm.</summary>
        public SimpleCreateConfirm(RaidType raidType) : this()
        {
            RaidType = raidType;
            var proposal = new ProposedNewArrayViewModel(raidType);
            DataContext = proposal;
            if (proposal.ProposedVolume == null)
            {
                // the disks changed since the Status page offered the volume
                CreateButton.IsEnabled = false;
                ProposalText.Visibility = Visibility.Collapsed;
                NoVolumeText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>The level of the volume proposed.</summary>
        public RaidType RaidType { get; private set; }

        /// <summary>Creates the volume; the dialog closes, and the user is told how it went.</summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            var proposal = (ProposedNewArrayViewModel)DataContext;
            bool done = proposal.Create();
            Close();
            CreateActions.ShowResult(done, proposal);
        }
    }
}
