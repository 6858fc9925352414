/*
 * Merges a create-view resource dictionary into the given element, picking the server or client
 * template set from App.IsServerPlatform. Wizard page constructors call it before
 * InitializeComponent so their XAML can find these resources.
 */
using System;
using System.Windows;

namespace IAStorUI.Pages.Dialogs.CreateWizardTool
{
    static class CreateWizardHelper
    {
        public static bool LoadResources(FrameworkElement element)
        {
            try
            {
                // A new dictionary is created on each call and added to this element only.
                ResourceDictionary dic = new ResourceDictionary();
                Uri url;

                if (App.IsServerPlatform)
                {
                    url = new Uri("/IAStorUI;component/Templates/Server/CreateViewResources.xaml", UriKind.Relative);

                    if (url != null)
                    {
                        dic.Source = url;
                        element.Resources.MergedDictionaries.Add(dic);
                    }
                    else { return false; }
                }
                else
                {
                    url = new Uri("/IAStorUI;component/Templates/Client/CreateViewResources.xaml", UriKind.Relative);

                    if (url != null)
                    {
                        dic.Source = url;
                        element.Resources.MergedDictionaries.Add(dic);
                    }
                    else { return false; }

                }
            }
            catch (Exception)
            {
                // Rethrown as it is, with its type, inner exception and stack trace.
                throw;
            }
            // Reached only after a dictionary was merged; load errors propagate as exceptions
            // instead of a false result.
            return true;
        }
    }
}
