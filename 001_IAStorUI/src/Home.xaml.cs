/*
 * Code-behind for the home page. Loading binds the window model and refreshes the status label.
 * Activation clears the breadcrumb unless the parent page is Drives, and clicking a controller
 * tile makes its Tag the current controller.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

public partial class Home : IPageViewModel
{
    public Home(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }

    Page IPageViewModel.Name => Page.Home;

    public void Activate()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (Model.ParentPage != Model.Drives)
                Model.SystemData.BreadCrumbItems.Clear();
        });
    }

    public void Deactivate()
    {
    }

    private void Home_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
        Model.SystemData.UpdateStatusLabel();
    }

    private void SelectController(object sender, RoutedEventArgs e)
    {
        // The exact type check ignores sources that are not exactly Tile, so those clicks leave
        // the current controller unchanged.
        if (e.Source.GetType() == typeof(Tile))
            Model.SystemData.CurrentController = (ControllerViewModel)((Tile)e.Source).Tag;
    }
}
