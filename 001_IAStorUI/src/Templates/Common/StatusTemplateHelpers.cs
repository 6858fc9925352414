using IAStorViewModel.DataViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IAStorUI.Templates.Common
{
    /// <summary>
    /// Common tasks for updating Status page or Performance page graphics 
    /// </summary>
    public static class StatusGraphicHelpers
    {
        public static void UnselectAllProposedItems(ItemsControl list)
        {
            // A null list is ignored so callers can pass controls before they exist.
            if (null == list)
                return;

            // Unselect any items that we selected while building the proposal model
            CompositeCollection mainCollection = list.ItemsSource as CompositeCollection;
            if (null != mainCollection)
            {
                // The cast inside foreach throws if the collection holds anything that is not a
                // BaseDataViewModel.
                foreach (BaseDataViewModel item in mainCollection)
                {
                    if (null != item)
                        item.IsCurrent = false;

                    // If item is null, this yields null, so the later loops are skipped.
                    ArrayViewModel array = item as ArrayViewModel;
                    if (null != array)
                    {
                        // Volumes and disks are cleared as well, since their selection state is
                        // separate from the array's.
                        foreach (VolumeViewModel volume in array.ArrayVolumes)
                            volume.IsCurrent = false;
                        foreach (ArrayDiskViewModel disk in array.ArrayDisks)
                            disk.IsCurrent = false;
                    }
                }
            }
        }
    }

    public class StatusVolumeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Supporting ControlType-based Data Templating
        /// </summary>
        /// <param name="item">The associated ViewModel Item</param>
        /// <param name="container">The visual tree holding the resources</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string key = "VolumeTemplate";
            // RecoveryVolumeViewModel is the only type that gets its own template; everything
            // else, including null, uses VolumeTemplate. FindResource throws if the key is
            // missing.
            if ((null != item) && (item is RecoveryVolumeViewModel))
                key = "RecoveryVolumeTemplate";

            return (DataTemplate)((FrameworkElement)container).FindResource(key);
        }
    }
}
