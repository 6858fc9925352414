namespace IAStorUI.Templates
{
    using System.Windows;
    using System.Windows.Controls;
    using IAStorUIHelper;
    using IntelVisualDesign;

    /// <summary>
    /// Create the DataTemplateSelector required for the Details panel
    /// </summary>
    public class ManageDetailsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Function that returns data template based on the type of view/view item in the navigation tree
        /// </summary>
        /// <param name="item">Selected view item</param>
        /// <param name="container">The container that is returned as parent dependency object</param>
        /// <returns>A selected Data template for the DetailsPresenter</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items of any other type, and null, get no template.
            string templateKey = null;
            if (item != null)
            {
                if (item is UIArrayTable)
                {
                    templateKey = "ArrayDetailsTemplate";
                }
                else if (item is UIPortTable)
                {
                    templateKey = "PortDetailsTemplate";
                }
                else if (item is UIAtapiDeviceTable)
                {
                    templateKey = "ATAPIDetailsTemplate";
                }
                else if (item is UIDiskTable)
                {
                    templateKey = "DiskDetailsTemplate";
                }
                else if (item is UIRecoveryVolumeTable)
                {
                    // Checked before UIVolumeTable, so a recovery volume that also matches
                    // UIVolumeTable still gets its own template.
                    templateKey = "RecoveryVolumeDetailsTemplate";
                }
                else if (item is UIVolumeTable)
                {
                    templateKey = @"VolumeDetailsTemplate";
                }

                if (!string.IsNullOrEmpty(templateKey))
                {
                    // Throws if the key is missing from the resources visible from the container.
                    return (DataTemplate)((FrameworkElement)container).FindResource(templateKey);
                }
            }

            return null;
        }
    }
}
