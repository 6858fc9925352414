namespace IAStorUI.Templates
{
    using System.Windows;
    using System.Windows.Controls;
    using IAStorUIHelper;

    /// <summary>
    /// A template selector for the alignment and display of a much simpler volume on the Home page overview
    /// </summary>
    public class StatusVolumeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// selects the appropriate datatemplate for the items in the list
        /// </summary>
        /// <param name="item">the item to match to the data template</param>
        /// <param name="container">The container that is returned as parent dependency object</param>
        /// <returns>Data template</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // assume normal volume
            string templateSelected = "VolumeTemplate";

            //If RecoveryVolume
            if ((item != null) && (item is UIRecoveryVolumeTable))
            {
                // Any other item, including null, falls back to the normal volume template.
                templateSelected = "RecoveryVolumeTemplate";
            }

            // Throws if the key is not found in the resources visible from the container.
            return (DataTemplate)((FrameworkElement)container).FindResource(templateSelected);
        }
    }
}
