/*
 * Sets up a page whose metadata (source path, localized title and tip, key name) lives in
 * base-page properties. It merges two shared template dictionaries into the page's resources
 * before the XAML is built. When the status graphic loads, it clears the current-selection flags
 * left on its items by StatusGraphicHelpers.
 */
using IAStorUI.Pages.Common;
using IAStorUI.Templates.Common;
using IAStorUtil.DebugLogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI.Pages
{
    /// <summary>
    /// Interaction logic for AccelerateCache.xaml
    /// </summary>
    public partial class AccelerateCache : Common.BasePage
    {
        public AccelerateCache()
        {
            PageSource = "../Pages/Client/AccelerateCache.xaml";
            Title = L10N.IAStorUI.U_1_0_5;
            InfoTipString = L10N.IAStorUI.U_1_0_170;
            KeyName = "Accelerate";
            // The dictionaries are merged before InitializeComponent so that resource lookups made
            // while the XAML loads can already find the shared templates.
            LoadResources();
            InitializeComponent();
        }

        private void StatusGraphic_Loaded(object sender, RoutedEventArgs e)
        {
            // Items selected while the proposal model was built would otherwise still show as
            // current when the graphic first appears.
            StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphic);
        }

        private void LoadResources()
        {
            ResourceDictionary systemViewResources = new ResourceDictionary();
            ResourceDictionary pageResources = new ResourceDictionary();

            Uri systemViewResourcesUri = new Uri("/IAStorUI;component/Templates/Client/SystemViewResources.xaml", UriKind.Relative);
            Uri pageResourcesUri = new Uri("/IAStorUI;component/Templates/Client/PageTemplateResources.xaml", UriKind.Relative);

            systemViewResources.Source = systemViewResourcesUri;
            // Merged dictionaries are searched last-added first, so a key defined in both files
            // resolves to the page template version.
            Resources.MergedDictionaries.Add(systemViewResources);

            pageResources.Source = pageResourcesUri;
            Resources.MergedDictionaries.Add(pageResources);
        }
    }
}
