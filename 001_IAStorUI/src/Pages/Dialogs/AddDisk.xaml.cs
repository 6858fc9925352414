/*
 * Lists the disks that may join the array and lets the user pick some. It sends one add-disk
 * action with all their ids, then the dialog closes and a refused action is reported.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Actions;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>Adds disks in no array to an array; their data is lost.</summary>
    public partial class AddDisk : BasePopup
    {
        private readonly UIArrayTable mArray;

        public AddDisk(UIArrayTable array)
        {
            mArray = array;
            InitializeComponent();
            // A joining disk must be as big as the array's smallest member, so members of 476940
            // and 500000 MB admit disks of 476940 MB or more. An array with no disks gives 0.
            long smallest = array.ArrayDisks.Select(d => d.Disk.TotalMB).DefaultIfEmpty(0).Min();
            DiskList.ItemsSource = Helper.AvailableDisks.Where(d => d.Disk.Usage == DiskUsage.Available &&
                                                                    d.Disk.State == DiskState.Normal &&
                                                                    !d.Disk.SystemDisk && d.Disk.TotalMB >= smallest &&
                                                                    d.Port != null && d.Port.Port.ControllerId == array.Array.ControllerId).ToList();
        }

        private void DiskList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AddButton.IsEnabled = DiskList.SelectedItems.Count > 0;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            BaseAction action = new ArrayAddDisk
            {
                ArrayId = mArray.Id,
                DiskIds = DiskList.SelectedItems.Cast<UIDiskTable>().Select(d => d.Id).ToArray()
            };
            // The dialog closes whether or not the action worked, and only then is a failure
            // shown.
            bool done = Helper.ApplyAction(ref action);
            Close();
            if (!done)
            {
                FailedAction.FailedActionMessage(sender);
            }
        }
    }
}
