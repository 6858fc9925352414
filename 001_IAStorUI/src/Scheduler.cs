/*
 * Code-behind for the scheduler page. Activating it calls InitializeSettings on
 * Model.SystemData.Scheduler, and the DataContext is set when the page loads. Deactivate does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

/// <summary>
/// Scheduler.xaml 的交互逻辑
/// </summary>
public partial class Scheduler : IPageViewModel
{
    public Scheduler(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    Page IPageViewModel.Name => Page.Scheduler;

    #region IPageViewModel Methods

    public void Activate()
    {
        // Called on every activation, not only the first, so the settings are set up again each
        // time.
        Model.SystemData.Scheduler.InitializeSettings();
    }

    public void Deactivate()
    {
        // No-op
    }
    #endregion

    #region Private Methods
    private void Scheduler_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
    }
    #endregion
}
