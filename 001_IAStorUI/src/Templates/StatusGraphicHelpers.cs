using System.Collections;
using System.Windows.Controls;
using IAStorUIHelper;

namespace IAStorUI.Templates
{
    /// <summary>Clears the marks of a status graphic whose items are rows of <see cref="UIHelper"/>.</summary>
    public static class StatusGraphicHelpers
    {
        /// <summary>Unmarks every item of the graphic, and the volumes and disks of its arrays.</summary>
        public static void UnselectAllItems(ItemsControl list)
        {
            var selector = list as ListBox;
            if (selector != null)
            {
                selector.UnselectAll();
            }
            UnselectAllProposedItems(list);
        }

        /// <summary>Clears the current mark of every item of the graphic, and of the volumes and disks of its arrays.</summary>
        public static void UnselectAllProposedItems(ItemsControl list)
        {
            IEnumerable items = list == null ? null : list.ItemsSource;
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                var row = item as BaseUITable;
                if (row != null)
                {
                    row.IsCurrent = false;
                }
                var array = item as UIArrayTable;
                if (array != null)
                {
                    foreach (UIVolumeTable volume in array.ArrayVolumes)
                    {
                        volume.IsCurrent = false;
                    }
                    foreach (UIArrayDiskTable disk in array.ArrayDisks)
                    {
                        disk.IsCurrent = false;
                    }
                }
            }
        }
    }
}
