/*
 * Code-behind for the preferences page; each event is handed to Model.SystemData.Preferences.
 * Activating the page initializes the settings, the apply button saves them, and the page's load
 * and unload events are passed on to matching handlers. Deactivate does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

/// <summary>
/// Preferences.xaml 的交互逻辑
/// </summary>
public partial class Preferences : IPageViewModel
{
    public Preferences(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    Page IPageViewModel.Name => Page.Preferences;

    #region IPageViewModel Methods

    public void Activate()
    {
        // Runs each time the page is activated, so the values shown are set up again on every
        // visit.
        Model.SystemData.Preferences.Initialize();
    }

    public void Deactivate()
    {
        // No-op
    }
    #endregion

    #region Private Methods
    private void ApplySettingsButton_OnClick(object sender, RoutedEventArgs e)
    {
        Model.SystemData.Preferences.SaveSettings();
    }

    private void Preferences_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The DataContext is set before the preferences handler runs, so the bindings are in place
        // first.
        DataContext = Model;
        Model.SystemData.Preferences.HandleLoadedEvent();
    }

    private void Preferences_OnUnloaded(object sender, RoutedEventArgs e)
    {
        Model.SystemData.Preferences.HandleUnloadedEvent();
    }
    #endregion
}
