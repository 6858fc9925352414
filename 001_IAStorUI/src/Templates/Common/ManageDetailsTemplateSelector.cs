/*
 * Chooses the details template for the Manage page from the runtime type of the bound view model.
 * Each known type maps to a fixed resource key, and the template is looked up from the container
 * element's resources. Unknown types and null items get null, which leaves the choice to WPF.
 */
using IAStorViewModel.DataViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI.Templates.Common
{
    /// <summary>
    /// Supporting ControlType-based Data Templating within the Manage Page
    /// </summary>
    public class ManageDetailsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Supporting ControlType-based Data Templating
        /// </summary>
        /// <param name="item">The associated ViewModel Item</param>
        /// <param name="container">The visual tree holding the resources</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string key = "";

            if (null != item)
            {
                // The tests run top to bottom and the first match wins. A type that passes more
                // than one test, such as a subclass of a later type, gets the earlier key.
                if (item is ArrayViewModel)
                    key = "ArrayDetailsTemplate";
                else if (item is PortViewModel)
                    key = "PortDetailsTemplate";
                else if (item is AtapiDeviceViewModel)
                    key = "ATAPIDetailsTemplate";
                else if (item is DiskViewModel)
                    key = "DiskDetailsTemplate";
                else if (item is RecoveryVolumeViewModel)
                    key = "RecoveryVolumeDetailsTemplate";
                else if (item is VolumeViewModel)
                    key = "VolumeDetailsTemplate";
                else if (item is ControllerViewModel)
                    key = "ControllerDetailsTemplate";

                // FindResource searches up from the container and throws if the key is not defined
                // there. The cast also requires the container to be a FrameworkElement.
                if (false == string.IsNullOrEmpty(key))                    
                    return (DataTemplate)((FrameworkElement)container).FindResource(key);
            }

            return null;
        }
    }
}
