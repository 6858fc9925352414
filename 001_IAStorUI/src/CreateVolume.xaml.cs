/*
 * Code-behind for the first volume-creation step, acting as the view for the shared
 * CreateVolumeViewModel. Activate resets drive checkboxes, selections and RAID levels, and loads
 * defaults before starting the view model's activator; Deactivate stops the activator and hides
 * drive checkboxes. Picking a RAID level sets a default strip size. Continuing settles the
 * write-hole mode and moves on to the array or drive selection step.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using ReactiveUI;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

public partial class CreateVolume : IPageViewFor<CreateVolumeViewModel>, IPageViewModel, IViewFor<CreateVolumeViewModel>
{
    public CreateVolume(WindowViewModel model)
    {
        Model = model;
        ViewModel = Model.SystemData.CreateVolume;
        InitializeComponent();
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    public bool SupportsGlobalNavigation => false;
    public CreateVolumeViewModel ViewModel { get; set; }

    Page IPageViewModel.Name => Page.CreateVolume;

    /// <summary>
    /// This is the non-generic IViewFor member; assigning a value of any other type throws
    /// InvalidCastException.
    /// </summary>
    object IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (CreateVolumeViewModel)value;
    }

    public void Activate()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Drive checkboxes move from the Hidden state set in Deactivate to Unchecked for this
            // flow.
            foreach (var drive in Model.SystemData.AvailableDrives)
                drive.CurrentCheckBox = CheckBoxType.Unchecked;

            Model.SystemData.HelperViewModel.CleanAllSelectedItems();
            UnselectAllRaidLevels();
            Model.SystemData.CreateVolume.InitializeDefaults();
        });
        // The activator starts only after the synchronous Invoke, so it sees defaults that are
        // already reset.
        ViewModel.Activator.Activate();
    }

    public void ChangeCreateViewModel(object sender, RoutedEventArgs routedEventArgs)
    {
        var selectedRaidLevel = Model.SystemData.CreateVolume.SelectedRaidLevel;
        // A level without write-hole modes gets none. If it has modes but none is selected, the
        // first is selected so a mode is set before moving on.
        if (selectedRaidLevel.SupportedRwhModes.Count == 0)
            Model.SystemData.CreateVolume.SelectedRaidWriteHoleMode = null;
        else if (selectedRaidLevel.SupportedRwhModes.All(rwhMode => !rwhMode.IsSelected))
        {
            selectedRaidLevel.SupportedRwhModes[0].IsSelected = true;
            Model.SystemData.CreateVolume.SelectedRaidWriteHoleMode = selectedRaidLevel.SupportedRwhModes[0];
        }

        if (Model.SystemData.CreateVolume.DisplayArraySelection &&
            Model.SystemData.CreateVolume.AddVolumeToExistingArray)
        {
            // Page index 2 shows Advanced when the volume goes onto an existing array; otherwise
            // it shows drive selection.
            Model.ChangeHamburgerPageIndex(2, Model.Advanced, false, false);
            return;
        }

        Model.ChangeHamburgerPageIndex(2, Model.SelectDrivesToCreateVolume, false, false);
    }

    public void Deactivate()
    {
        // The IsActivated guard means the activator is deactivated only after it was activated.
        if (IsActivated) ViewModel.Activator.Deactivate();
        foreach (var drive in Model.SystemData.AvailableDrives)
            drive.CurrentCheckBox = CheckBoxType.Hidden;
    }

    private void CleanAllSelectedItems(object sender, RoutedEventArgs e)
    {
        Model.SystemData.HelperViewModel.CleanAllSelectedItems();
    }

    private void CreateVolume_OnLoaded(object sender, RoutedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() => Model.SystemData.UpdateBreadCrumb());
        DataContext = Model;
    }

    private void SelectRaidLevel(object sender, RoutedEventArgs e)
    {
        var selectedRaidLevel = Model.SystemData.CreateVolume.SelectedRaidLevel ??
                                throw new NullReferenceException("selectedRaidLevel");
        selectedRaidLevel?.ClearRwhOptions();
        // The default strip size depends on the level, the number of drives already selected and
        // the controller, so it is recomputed on each level change.
        Model.SystemData.CreateVolume.SelectedStripSize =
            StorageHelpers.GetDefaultStripSize(selectedRaidLevel, Model.SystemData.SelectedDrivesToCreateVolume.Count,
                Model.SystemData.CurrentController);
        Model.SystemData.CreateVolume.RefreshPropertiesDependentOnSelectedRaidLevel();
    }

    private void UnselectAllRaidLevels()
    {
        foreach (var controller in Model.SystemData.AvailableControllers)
        {
            // Raid level support is refreshed for each controller before its levels are cleared.
            // Array selection visibility is updated once, after all levels are reset.
            controller.UpdateRaidLevelSupport();
            foreach (var raidLevel in controller.SupportedRaidLevels)
            {
                raidLevel.IsSelected = false;
                raidLevel.ClearRwhOptions();
            }
        }

        Model.SystemData.CreateVolume.UpdateArraySelectionVisibility();
    }
}
