/*
 * Offers a default name, the levels the array's disks allow and a size up to the array's free
 * space. It then sends one create action, closes, and reports a refusal.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using IAStorUI.Actions;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>Creates another volume in the free space of an array.</summary>
    public partial class CreateAnotherVolume : BasePopup
    {
        private readonly UIArrayTable mArray;

        public CreateAnotherVolume(UIArrayTable array)
        {
            mArray = array;
            InitializeComponent();
            NameInput.Text = DataHelper.NewVolumeName(Helper.SysData);
            int disks = array.ArrayDisks.Count;
            // Recovery is excluded, as are levels that don't fit the array's current disk count.
            LevelChoice.ItemsSource = Helper.SysData.RaidLevels.Where(r => r.RaidLevel != RaidType.Recovery && r.FitsDiskCount(disks))
                                                               .Select(r => r.RaidLevel).ToList();
            LevelChoice.SelectedIndex = 0;
            // The maximum stays at least 1 when the free size divided by 1024 is below 1, and the
            // size starts at that maximum.
            SizeInput.Maximum = System.Math.Max(1, array.Array.FreeSize / 1024);
            SizeInput.Value = SizeInput.Maximum;
            SizeInput.ValueChanged += (sender, e) => showSize();
            showSize();
        }

        private void showSize()
        {
            SizeText.Text = string.Format(CultureInfo.CurrentCulture, L10N.IAStorUI.VOLUME_SIZE_GB, SizeInput.Value);
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // With no level offered nothing is selected, so the button does nothing.
            if (LevelChoice.SelectedItem == null)
            {
                return;
            }
            // The size is cut to a whole number before it is multiplied by 1024, so 10.7 becomes
            // 10240 MB.
            BaseAction action = new VolumeCreate
            {
                Name = NameInput.Text,
                RaidType = (RaidType)LevelChoice.SelectedItem,
                ArrayId = mArray.Id,
                SizeMB = (long)SizeInput.Value * 1024
            };
            bool done = Helper.ApplyAction(ref action);
            Close();
            if (!done)
            {
                FailedAction.FailedActionMessage(sender);
            }
        }
    }
}
