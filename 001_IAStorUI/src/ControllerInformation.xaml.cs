/*
 * Code-behind for a controller details page. On load it binds the window model, drops the current
 * volume and array, and rebuilds the breadcrumb from the current controller. Tile clicks make the
 * tile's Tag the current array or volume and refresh that item's available actions.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

public partial class ControllerInformation : IPageViewModel
{
    public ControllerInformation(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }

    Page IPageViewModel.Name => Page.ControllerInformation;

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    private void ControllerInformation_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
        Application.Current.Dispatcher.Invoke(() =>
        {
            // These are cleared before the breadcrumb is rebuilt, so an array or volume chosen
            // earlier does not stay current while the controller is shown.
            Model.SystemData.CurrentVolume = null;
            Model.SystemData.CurrentArray = null;

            Model.SystemData.BreadCrumbItems.Clear();
            Model.SystemData.UpdateBreadCrumb(Model.SystemData.CurrentController,
                Model.SystemData.CurrentController, Model.ControllerInformation);
        });
    }

    private void SelectArray(object sender, RoutedEventArgs e)
    {
        // The cast expects the clicked tile's Tag to hold an ArrayViewModel; any other value
        // throws InvalidCastException.
        Model.SystemData.CurrentArray = (ArrayViewModel)((Tile)e.Source).Tag;
        Model.SystemData.CurrentArray.UpdateArrayAvailableActions();
    }

    private void SelectVolume(object sender, RoutedEventArgs e)
    {
        Model.SystemData.CurrentVolume = (VolumeViewModel)((Tile)e.Source).Tag;
        Model.SystemData.CurrentVolume.UpdateVolumeAvailableActions();
    }
}
