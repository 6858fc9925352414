using IAStorViewModel.DataViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI.Templates.Common
{
    /// <summary>
    /// Supporting ControlType-based Data Templating within the Performance Page
    /// </summary>
    public class PerformanceDetailsTemplateSelector : DataTemplateSelector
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
                if (item is ArrayViewModel)
                    key = "ArrayPerformanceDetailsTemplate";
                else if ((item is VolumeViewModel) || (item is RecoveryVolumeViewModel))
                    key = "VolumePerformanceDetailsTemplate";

                if (false == string.IsNullOrEmpty(key))
                    return (DataTemplate)((FrameworkElement)container).FindResource(key);
            }

            return null;
        }
    }
}
