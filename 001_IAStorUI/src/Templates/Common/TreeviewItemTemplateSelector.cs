using System;
using System.Windows;
using System.Windows.Controls;

using IAStorViewModel.DataViewModels;

namespace IAStorUI.Templates.Common
{
    public class TreeViewItemTemplateSelector : DataTemplateSelector
    {
        //-----------------------------------------------------------------------
        // Function Name: SelectTemplate
        // Arguments:
        //
        //	item : Data item to be interrogated to check the type to determine
        //         which template to return
        //	container : intial dependancy to identify visual tree for resource hookup
        //
        // Return Val : DataTemplate reference
        //
        // Description: Simple template selector for applications use of the legacy
        //              system. 
        //-----------------------------------------------------------------------
        public override DataTemplate SelectTemplate(
            object item,
            DependencyObject container)
        {
            // Used for any item that matches none of the types below.
            string resourceName = "TreeItemTemplate";
            DataTemplate template = null;

            // default to RAID items
            if (item != null)
            {
                // Client specific...  
                if (item is ControllerViewModel)
                {
                    resourceName = "TreeItemControllerTemplate";
                }
                // These are separate ifs, not else-if, so an item matching several types gets the
                // last match.
                if (item is DiskViewModel)
                {
                    resourceName = "TreeItemDiskTemplate";
                }
                if (item is PortViewModel)
                {
                    resourceName = "TreeItemPortTemplate";
                }
                if (item is AtapiDeviceViewModel)
                {
                    resourceName = "TreeItemATAPITemplate";
                }
            }

            try 
            {
            
                // FindResource searches upward from the container. A missing key, or a container
                // that is not a FrameworkElement, lands in the catch, and null is returned.
                template = (DataTemplate)(container as FrameworkElement).FindResource(resourceName);
                
            }
            catch (Exception Excp)
            {
                IAStorUtil.DebugLogs.DebugLog.LogEvent("TemplateSelector.cs. SelectTemplate:" + Excp.Message);
            }
            return template;
        }
    }
}
