using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IAStorViewModel.DataViewModels;

namespace IAStorViewModel.PageViewModels
{
    /// <summary>
    /// The server's home page: its volumes and the disks they sit on. Choosing a volume marks the
    /// disks of its array related, and choosing a disk of an array marks the array's volumes; then
    /// every volume and disk announces <see cref="BaseDataViewModel.AllRelatedItemsHaveBeenSet"/>,
    /// on which the views lay out the related items and show the way to those out of sight.
    /// </summary>
    public class HomePageViewModel : BasePageViewModel
    {
        private BaseDataViewModel mChosenItem;

        public HomePageViewModel()
        {
            if (SystemData != null)
            {
                SystemData.PropertyChanged += systemData_PropertyChanged;
            }
        }

        /// <summary>Makes an item the chosen one and marks the items related to it; null chooses none.</summary>
        public void ChooseItem(BaseDataViewModel item)
        {
            mChosenItem = item;
            List<BaseDataViewModel> items = allItems().ToList();
            List<BaseDataViewModel> volumesAndDisks = items.Where(i => i is VolumeViewModel || i is DiskViewModel).ToList();

            // the views drop what they laid out for the last choice
            foreach (BaseDataViewModel each in volumesAndDisks)
            {
                each.AllRelatedItemsHaveBeenSet = false;
            }
            foreach (BaseDataViewModel each in items)
            {
                each.IsCurrent = each == item;
                each.IsRelated = false;
            }

            var volume = item as VolumeViewModel;
            var disk = item as ArrayDiskViewModel;
            if (volume != null && volume.ParentArray != null)
            {
                foreach (ArrayDiskViewModel member in volume.ParentArray.ArrayDisks)
                {
                    member.IsRelated = true;
                }
            }
            else if (disk != null && disk.ParentArray != null)
            {
                foreach (VolumeViewModel onDisk in disk.ParentArray.ArrayVolumes)
                {
                    onDisk.IsRelated = true;
                }
            }

            foreach (BaseDataViewModel each in volumesAndDisks)
            {
                each.AllRelatedItemsHaveBeenSet = true;
            }
        }

        /// <summary>The controllers, arrays, volumes and disks of the system.</summary>
        private IEnumerable<BaseDataViewModel> allItems()
        {
            foreach (ControllerViewModel controller in SystemData.Controllers)
            {
                yield return controller;
                foreach (ArrayViewModel array in controller.Arrays)
                {
                    yield return array;
                    foreach (VolumeViewModel volume in array.ArrayVolumes)
                    {
                        yield return volume;
                    }
                }
                foreach (DiskViewModel disk in controller.Disks)
                {
                    yield return disk;
                }
            }
        }

        /// <summary>A new snapshot: the marks follow the system, and a chosen item that is gone leaves nothing chosen.</summary>
        private void systemData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SystemData" && mChosenItem != null)
            {
                ChooseItem(allItems().Contains(mChosenItem) ? mChosenItem : null);
            }
        }
    }
}
