using System.Linq;
using System.Windows;
using IAStorUIHelper.CreateVolume;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>Asks whether the data on the disks of a volume being made may be deleted.</summary>
    public partial class CreateVolumeConfirm : BasePopup
    {
        private CreateVolumeConfirm(CreateVolumeData data)
        {
            InitializeComponent();
            DataDiskList.ItemsSource = data.SelectedDisks.Where(d => d.Disk.HasData && d != data.KeepDataDisk).ToList();
        }

        /// <summary>True when the user agreed to lose the data.</summary>
        public static bool ShowDialog(CreateVolumeData data)
        {
            return new CreateVolumeConfirm(data).ShowDialog();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
