/*
 * Code-behind for a page in the volume-creation flow, with global navigation turned off. On load
 * it binds the shared window model and refreshes the breadcrumb. It clears the helper model's
 * selected items both from a routed event and when the page is deactivated.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

public partial class ConfirmVolumeCreation : IPageViewModel
{
    public ConfirmVolumeCreation(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    public bool SupportsGlobalNavigation => false;

    Page IPageViewModel.Name => Page.ConfirmVolumeCreation;

    public void Activate()
    {
    }

    public void Deactivate()
    {
        // Dispatcher.Invoke runs the clear on the UI thread and waits for it, so the selections
        // are gone before Deactivate returns.
        Application.Current.Dispatcher.Invoke(() => Model.SystemData.HelperViewModel.CleanAllSelectedItems());
    }

    private void CleanAllSelectedItems(object sender, RoutedEventArgs e)
    {
        Model.SystemData.HelperViewModel.CleanAllSelectedItems();
    }

    private void ConfirmVolumeCreation_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
        Application.Current.Dispatcher.Invoke(() => Model.SystemData.UpdateBreadCrumb());
    }
}
