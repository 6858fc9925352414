/*
 * Code-behind for the drive-selection step of volume creation, backed by
 * Model.SystemData.CreateVolume. On load, every available drive is put into the volume-creation
 * checkbox mode. When the drive grid loads, the breadcrumb, drive availability, grid rows and
 * columns are updated in that order. Activation recomputes the values that depend on how many
 * drives are selected, and the keep-data radio buttons either clear or select the keep-data
 * option.
 */
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

/// <summary>
/// SelectDrivesToCreateVolume.xaml 的交互逻辑
/// </summary>
public partial class SelectDrivesToCreateVolume : IPageViewModel
{
    public SelectDrivesToCreateVolume(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    /// <summary>
    /// This page reports false here.
    /// </summary>
    public bool SupportsGlobalNavigation => false;
    Page IPageViewModel.Name => Page.CreateVolume_Select;

    #region IPageViewModel Methods

    public void Activate()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // calculate volume capacity in case a suitable drive was deselected
            Model.SystemData.CreateVolume.RefreshPropertiesDependentOnSelectedDriveCount();
        });
    }

    public void Deactivate()
    {
        // No-op
    }
    #endregion

    #region Private Methods
    private void CleanAllSelectedItems(object sender, RoutedEventArgs e)
    {
        Model.SystemData.HelperViewModel.CleanAllSelectedItems();
    }

    private void DrivesDataGrid_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The breadcrumb update goes through the dispatcher. The availability update runs next,
        // before the grid refresh, so the refreshed rows show it.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Model.SystemData.UpdateBreadCrumb();
        });
        Model.SystemData.CreateVolume.UpdateDrivesAvailability();
        DrivesDataGrid.RefreshDataGrid();
        DrivesDataGrid.UpdateColumnsSelectionForVolumeCreation();
    }

    private void KeepData_Clicked(object sender, RoutedEventArgs e)
    {
        // The buttons are told apart by their XAML Name. Any radio button not named
        // "KeepDataNoButton" selects the keep-data option, so renaming that button changes the
        // behavior.
        if (((RadioButton)sender).Name == "KeepDataNoButton")
        {
            Model.SystemData.CreateVolume.ClearKeepDataOptions();
            return;
        }
        
        Model.SystemData.CreateVolume.SelectKeepDataOption();
    }

    private void SelectDrivesToCreateVolume_OnLoaded(object sender, RoutedEventArgs e)
    {
        DataContext = Model;
        
        // by default, all selected drives are checked and included in the list of eligible drives
        // used to update drive availibility in volume creation
        foreach (DriveViewModel drive in Model.SystemData.AvailableDrives)
        {
            // Sets the checkbox mode on every drive in AvailableDrives, not only on the drives
            // already selected.
            drive.CurrentCheckBox = CheckBoxType.UseToCreateVolume;
        }
    }
    #endregion
}
