/*
 * Code-behind for the drives list page. Activation unticks the show-selected toggle and clears
 * selections. When arriving from a volume-creation page it also clears the breadcrumb.
 * Deactivation empties the search text, and unloading unselects drives. On load the grid's context
 * menu is built from its columns; each item toggles its column's visibility and saves the grid
 * settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

public partial class Drives : IPageViewModel
{
    public Drives(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }

    Page IPageViewModel.Name => Page.Drives;

    public void Activate()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            ShowSelectedToggleButton.IsChecked = false;
            Model.SystemData.HelperViewModel.CleanAllSelectedItems();
            // The breadcrumb is cleared only when the parent is a volume-creation page; other
            // parents keep their trail.
            if (Model.ParentPage == Model.CreateVolume ||
                Model.ParentPage == Model.SelectDrivesToCreateVolume ||
                Model.ParentPage == Model.Advanced || Model.ParentPage == Model.ConfirmVolumeCreation)
                Model.SystemData.BreadCrumbItems.Clear();
        });
    }

    public void Deactivate()
    {
        Model.SystemData.DrivesSearcher.SearchText = string.Empty;
    }

    private void ControllerFriendlyNameComboBox_OnSelectionChanged(object sender,
        SelectionChangedEventArgs selectionChangedEventArgs)
    {
        // A selection that is not a controller, including no selection, sets the filter to the
        // empty string.
        Model.SystemData.DrivesSearcher.ControllerType = ControllerFriendlyNameComboBox.SelectedItem is ControllerViewModel controller
            ? controller.ControllerFriendlyName
            : string.Empty;
    }

    private void DataGridUpdated(object sender, RoutedEventArgs e)
    {
        var menuItem = (MenuItem)e.Source;
        // The checked state is flipped by hand, and the result drives both the column's order and
        // its visibility.
        menuItem.IsChecked = !menuItem.IsChecked;
        if (menuItem.IsChecked)
        {
            // A column being shown moves just after the rightmost visible column. For example,
            // with visible display indexes 0, 1 and 3 in a six-column grid, it gets index 4. Max
            // throws if no column is visible.
            var highestIndex = DrivesDataGrid.Columns.Where(column => column.Visibility == Visibility.Visible)
                .Max(column => column.DisplayIndex);

            if (highestIndex < DrivesDataGrid.Columns.Count - 1)
                DrivesDataGrid.Columns.First(column => column.Header.Equals(menuItem.Header))
                    .DisplayIndex = highestIndex + 1;
        }

        DrivesDataGrid.Columns.First(column => column.Header.Equals(menuItem.Header))
            .Visibility = menuItem.IsChecked ? Visibility.Visible : Visibility.Collapsed;
        DrivesDataGrid.SaveDataGridSettings();
    }

    private void Drives_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
    }

    private void Drives_OnUnloaded(object sender, RoutedEventArgs e)
    {
        Model.SystemData.UnselectAllDrives();
    }

    private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
    {
        DrivesDataGrid.UpdateColumnsSelection();

        // Items are cleared first because Loaded can fire more than once, which would duplicate
        // entries. The details and select-checkbox columns get no menu item, so they cannot be
        // hidden.
        DrivesDataGrid.ContextMenu.Items.Clear();
        foreach (var column in DrivesDataGrid.Columns
                     .Where(column => !column.Header.Equals("ManageDriveShowDetails"))
                     .Where(column => !column.Header.Equals("ManageDriveSelectCheckBox")))
        {
            var newMenuItem = new MenuItem
            {
                Header = column.Header,
                IsChecked = column.Visibility == Visibility.Visible
            };
            newMenuItem.Click += DataGridUpdated;
            DrivesDataGrid.ContextMenu.Items.Add(newMenuItem);
        }
    }

    private void ExportToCsv_OnClick(object sender, RoutedEventArgs e)
    {
        // Task.Run keeps the export off the UI thread; its result is not awaited.
        Task.Run(() => Model.SystemData.DriveActions.ExportToCsv());
    }

    private void OpenFlyout(object sender, RoutedEventArgs e)
    {
        DrivesActionFlyout.IsOpen = true;
    }
}
