namespace IAStorUI.Pages.Client
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using L10N;
    using Pages.Common;
    using Templates.Common;

    /// <summary>
    /// Interaction logic for NgsaPage.xaml
    /// </summary>
    public partial class NgsaPage : BasePage
    {
        /// <summary>
        /// Sets page metadata and merges template dictionaries before InitializeComponent so the
        /// XAML can resolve resources from them.
        /// </summary>
        public NgsaPage()
        {
            PageSource = @"../Pages/Client/NgsaPage.xaml";
            Title = IAStorUI.U_14_0_09;
            InfoTipString = IAStorUI.U_14_0_01;
            KeyName = "NGSA";

            // Must run before InitializeComponent, otherwise template and style lookups in the
            // XAML would not find the merged dictionaries.
            LoadResources();
            InitializeComponent();
        }

        /// <summary>
        /// A local property handler for interesting changes from our data source
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">change details</param>
        public void PropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only the menu-visibility property is handled; any other change notification is
            // ignored.
            if (eventArgs.PropertyName == "ShowNgsaOptionInMenu")
            {
                MenuVisible = SystemDataViewModel.ShowNgsaOptionInMenu;
            }
        }

        /// <summary>
        /// Clear out the 'selectedness' of the status icons so they look correct.
        /// </summary>
        /// <param name="sender">Ignored sender</param>
        /// <param name="e">Ignored event args</param>
        private void StatusGraphic_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on load so no status icon starts out shown as selected.
            StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphic);
        }

        /// <summary>
        /// Load templates.
        /// </summary>
        private void LoadResources()
        {
            // Two separate dictionaries are merged; the template dictionary is added second, so on
            // a duplicate key its entry takes precedence over the view dictionary.
            ResourceDictionary viewResources = new ResourceDictionary();
            ResourceDictionary pageTemplateResources = new ResourceDictionary();
            Uri viewUri = new Uri(@"/IAStorUI;component/Templates/Client/SystemViewResources.xaml", UriKind.Relative);
            Uri templateUri = new Uri(@"/IAStorUI;component/Templates/Client/PageTemplateResources.xaml", UriKind.Relative);

            viewResources.Source = viewUri;
            Resources.MergedDictionaries.Add(viewResources);
            pageTemplateResources.Source = templateUri;
            Resources.MergedDictionaries.Add(pageTemplateResources);
        }
    }
}
